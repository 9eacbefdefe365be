/*
 * A single action run through execute, with no arguments and no result.
 */
using SyveVel.Environment;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Script;
using SyveVel.Util;

namespace Insulin.Scene {
    public interface INDynamicCommand {
        void execute();
    }
}
