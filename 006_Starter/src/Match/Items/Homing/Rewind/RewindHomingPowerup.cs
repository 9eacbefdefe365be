/*
 * A homing powerup that, once within 5 units of its victim, makes the victim's blob go back by the
 * given power, shows a surprised face and a sad wife face, and spawns an explosion at the blob.
 */
using SyveVel.Environment.Animation;
using SyveVel.Environment.Light;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Blob;
using Starter.Match.Items.Powerups.Rewind;
using Starter.Match.Maze;
using Starter.Match.Players;

namespace Starter.Match.Items.Homing.Rewind
{
    public class RewindHomingPowerup : HomingPowerup
    {
        private const float REWIND_COLLISION_DISTANCE = 5.0f;

        public RewindHomingPowerup(HomingPowerupDrawer drawer)
            : base(REWIND_COLLISION_DISTANCE, drawer)
        {
        }

        public override void onCollision(Player executer, Player victim, int power)
        {
            // The time returned by setGoingBack is used for both animations, so they last as long
            // as the going-back effect.
            float time = victim.getBlob().setGoingBack(power);
            victim.getBlob().setBlobAnimation("surprise", time);
            victim.getBlob().setWifeAnimation("wife_sad", time);

            addExplosion(victim.getBlob().getPosition());
        }
    }
}
