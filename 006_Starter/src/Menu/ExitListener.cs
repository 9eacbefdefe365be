/*
 * Gamepad listener that ends the program by calling Exit on the Game1 it was given.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Control.Input;
using Microsoft.Xna.Framework;

namespace Starter.Menu
{
    public class ExitListener : BCGamePadActivationListener
    {
        private Game1 game;

        public ExitListener(Game1 game)
        {
            this.game = game;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            game.Exit();
        }
    }
}
