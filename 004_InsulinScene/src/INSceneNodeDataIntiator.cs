/*
 * Initializes a scene node; the parameter named data is the whole node, not its D data field.
 */
using SyveVel.Script;
using SyveVel.Util;
using SyveVel.Environment;
using SyveVel.Environment.Light;
using SyveVel.Environment.Light.Shadows;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Environment.Terrain;
using Insulin.Scene.Object;

namespace Insulin.Scene {
    public interface INSceneNodeDataIntiator<D> {
        void initNode(INSceneNode<D> data);
    }
}
