/*
 * Runs setup against the engine instance passed to it.
 */
using SyveVel.AI;
using Insulin;

namespace Insulin {
    public interface INInitializer {
        void initialize(INEngine engine);
    }
}
