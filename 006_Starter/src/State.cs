/*
 * Base for the game's screens. Each state keeps its Game1, receives the graphics device in init,
 * and gets lifecycle hooks plus per-frame update and draw. It can supply a song and has an
 * optional end-of-frame hook.
 */
using SyveVel.Util.Menu;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;

namespace Starter
{
    public abstract class State
    {
        public Game1 game;

        public State(Game1 game)
        {
            this.game = game;
        }

        public abstract void init(GraphicsDevice device);

        public abstract void onActivated();
        public abstract void enterState();
        public abstract void exitState();

        public abstract void update(GameTime gameTime);
        public abstract void draw(GameTime gameTime);

        /// <summary>
        /// Returns no song unless a state overrides it, as LogicMatch does.
        /// </summary>
        public virtual Song getSong()
        {
            return null;
        }

        /// <summary>
        /// Actions to be taken at frame end.
        /// </summary>
        public virtual void atFrameEnd()
        {
        }
    }
}
