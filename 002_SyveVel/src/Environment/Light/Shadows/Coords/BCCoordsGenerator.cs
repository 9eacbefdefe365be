/*
 * Effect feeder whose subclasses must also build a depth effect from a device and a function name.
 */
using SyveVel.Effects;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Light.Shadows.Coords
{
    public abstract class BCCoordsGenerator : BCEffectFeeder
    {
        public abstract BCDynamicEffect createDepthEffect(GraphicsDevice device, string functionName);
    }
}
