/*
 * Makes the victim's blob slippery for a time set by power, plays scared and sad animations for
 * that same time, and spawns an explosion at the victim's position.
 */
using Microsoft.Xna.Framework;
using Starter.Match.Players;

namespace Starter.Match.Items.Homing.Rewind
{
    public class SlipperyHomingPowerup : HomingPowerup
    {
        private const float SLIPPERY_COLLISION_DISTANCE = 5.0f;

        public SlipperyHomingPowerup(HomingPowerupDrawer drawer)
            : base(SLIPPERY_COLLISION_DISTANCE, drawer)
        {
        }

        public override void onCollision(Player executer, Player victim, int power)
        {
            // setSlippery returns the duration, which both animations reuse so they end with the
            // effect.
            float slipperyTime = victim.getBlob().setSlippery(power);
            victim.getBlob().setBlobAnimation("scared", slipperyTime);
            victim.getBlob().setWifeAnimation("wife_sad", slipperyTime);

            addExplosion(victim.getBlob().getPosition());
        }
    }
}
