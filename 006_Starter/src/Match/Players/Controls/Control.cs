/*
 * Abstract input source for a player: it reports maze-steering deltas, the index of a player to
 * attack, and whether to pause.
 */
using Microsoft.Xna.Framework;
namespace Starter.Match.Players.Controls
{
    public abstract class Control
    {
        public abstract void getMazeData(GameTime gameTime, Vector3 front, Vector3 side, out float lookRadiusDelta, out float backOffsetDelta, out Vector3 rotationAxis, out float rotationAmmount);
        public abstract int getAttackedPlayer();
        public abstract bool getPaused();
    }
}
