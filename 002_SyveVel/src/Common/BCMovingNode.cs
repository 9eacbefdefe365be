/*
 * Scene node whose transform can be set and whose future transform is computed from GameTime.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Common
{
    public interface BCMovingNode : BCNode
    {
       void setTransform(Matrix transform);
       Matrix calculateFutureTransform(GameTime gameTime);
    }
}
