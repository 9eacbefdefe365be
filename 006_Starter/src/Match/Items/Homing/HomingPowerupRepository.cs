/*
 * Holds one shared set of four homing powerup factories and passes each lifecycle call on to all
 * of them, always in the same order: domain, rewind, bomb, slippery. The constructor is private
 * and instance stays null until init runs, so init must be called before anything reads instance.
 * onActivated and drawPowerups go to each factory's drawer, while recycle goes to the factories
 * themselves.
 */
using Microsoft.Xna.Framework;
using Starter.Match.Items.Homing.Rewind;
using Microsoft.Xna.Framework.Graphics;

namespace Starter.Match.Items.Homing
{
    public class HomingPowerupRepository
    {
        public static HomingPowerupRepository instance;

        /*
         * Items variables
         */
        public HomingPowerupFactory domainFactory;
        public HomingPowerupFactory rewindFactory;
        public HomingPowerupFactory bombFactory;
        public HomingPowerupFactory slipperyFactory;

        /// <summary>
        /// Replaces any earlier instance, so factories built by a previous call can no longer be
        /// reached through instance.
        /// </summary>
        public static void init(Game1 game, GraphicsDevice device)
        {
            instance = new HomingPowerupRepository(game, device);
        }

        private HomingPowerupRepository(Game1 game, GraphicsDevice device)
        {
            this.domainFactory = new DomainHomingPowerupFactory(game, device);
            this.rewindFactory = new RewindHomingPowerupFactory(game, device);
            this.bombFactory = new BombHomingPowerupFactory(game, device);
            this.slipperyFactory = new SlipperyHomingPowerupFactory(game, device);
        }

        /// <summary>
        /// Passes the viewport on to each of the four drawers, in the same order they are drawn.
        /// </summary>
        public void onActivated(Viewport viewport)
        {
            domainFactory.getDrawer().onActivated(viewport);
            rewindFactory.getDrawer().onActivated(viewport);
            bombFactory.getDrawer().onActivated(viewport);
            slipperyFactory.getDrawer().onActivated(viewport);
        }

        public void drawPowerups(GameTime gameTime, Matrix mazeTransform)
        {
            domainFactory.getDrawer().draw(gameTime, mazeTransform);
            rewindFactory.getDrawer().draw(gameTime, mazeTransform);
            bombFactory.getDrawer().draw(gameTime, mazeTransform);
            slipperyFactory.getDrawer().draw(gameTime, mazeTransform);
        }

        public void recycle()
        {
            domainFactory.recycle();
            rewindFactory.recycle();
            bombFactory.recycle();
            slipperyFactory.recycle();
        }
    }
}
