using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Mesh.Visitors;

namespace SyveVel.Environment.Mesh
{
    /// <summary>
    /// Helpers that make a mesh built in memory (procedural meshes, debug shapes) drawable.
    /// </summary>
    public class BCMeshGraphicUtil
    {
        /// <summary>
        /// Builds every part's device buffers and gives each part its own empty dynamic effect, to
        /// which functions such as the color of setColorEffect are plugged in later.
        /// </summary>
        public static void init(BCMesh mesh, GraphicsDevice device)
        {
            for (int i = 0; i < mesh.getPartCount(); i++)
            {
                BCMeshPart part = mesh.getPart(i);
                part.resetDevice(device);
                part.effect = new BCDynamicEffect(device, new BCFunction[0]);
            }
        }

        /// <summary>
        /// Plugs a solid color into every part's dynamic effect; parts with another kind of effect
        /// are left alone. Call init first.
        /// </summary>
        public static void setColorEffect(BCMesh mesh, Color color, GraphicsDevice device)
        {
            BCColorSet colorSet = new BCColorSet(color);
            mesh.visit(new BCDynamicEffectVisitor(colorSet.getFunction(BCColorSet.NAME), colorSet, 0));
        }

        /// <summary>
        /// Rebuilds every part's device buffers, keeping their effects.
        /// </summary>
        public static void resetDevice(BCMesh mesh, GraphicsDevice device)
        {
            mesh.visit(new BCDeviceResetterVisitor(device));
        }
    }
}
