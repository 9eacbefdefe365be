/*
 * Base class for AI behaviours bound to one Player. update gives a destination and a success flag
 * each frame, and two callbacks report arrival or a forced release; reset does nothing unless a
 * subclass overrides it.
 */
using SyveVel.Util;
using SyveVel.Util.Sort.Graph;
using Microsoft.Xna.Framework;

namespace Starter.Match.Players.AI
{
    public abstract class AIState
    {
        protected Player player;

        public abstract void update(GameTime gameTime, out int destination, out bool success);
        public abstract void onDestinationReached();
        public abstract void onAutomaticRelease();

        public AIState(Player player)
        {
            this.player = player;
        }

        public virtual void reset()
        {

        }
    }
}
