/*
 * Abstract base for menu input sources that subclasses advance once per game update.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Util.Menu.Control.Input
{
    public abstract class BCMenuInput
    {
        public abstract void update(GameTime gameTime);
    }
}
