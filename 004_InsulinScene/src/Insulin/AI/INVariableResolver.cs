/*
 * Creates a fuzzy variable from a type, a name and a parameter string.
 */
using SyveVel.AI.FuzzyLogic;

namespace Insulin.AI {
    public interface INVariableResolver {
        BCFuzzyVariable createVariable(string type, string name, string parameters);
    }
}
