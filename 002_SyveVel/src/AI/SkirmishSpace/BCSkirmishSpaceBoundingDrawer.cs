using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.AI.SkirmishSpace
{
    /// <summary>
    /// Responsible for drawing the bounding of the BCSkirmishSecen.
    /// 
    /// Drawing is an abstract method for the game; the game is responsible in the Draw() method of invoking
    /// this.draw()
    /// </summary>
    public interface BCSkirmishSpaceBoundingDrawer
    {
        /// <summary>
        /// Called from the game's Draw, not by the space itself.
        /// </summary>
        void draw(GraphicsDevice device, GameTime gameTime, Color color);
    }
}
