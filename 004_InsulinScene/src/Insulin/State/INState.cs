/*
 * Base class for the game states that INEngine registers, looks up by id and drives. A state is
 * entered and exited on switches, updated and drawn each frame, and called on entry and on window
 * activation. endDraw is optional and does nothing unless overridden.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Insulin.State
{
    public abstract class INState
    {
        protected int id;
        protected INEngine engine;

        public abstract void enterState();
        public abstract void exitState();
        public abstract void update(GameTime time);
        public abstract void draw(GameTime time);
        public abstract void onActivated(object sender,EventArgs args);
        public INState(int id, INEngine engine)
        {
            this.id = id;
            this.engine = engine;
        }

        public int getId()
        {
            return id;
        }

        public virtual void endDraw()
        {

        }
    }
}
