/*
 * A homing powerup that, on collision, passes the executer's commander to the victim's
 * setCommanderReplacement with strength power + 1. For the returned time, the victim's blob shows
 * "angry" and its wife shows "wife_sad". An explosion is also added at the victim's blob position.
 */
using Microsoft.Xna.Framework;
using Starter.Match.Players;
using SyveVel.Environment.Particles;
using SyveVel.Util;
using SyveVel.Environment.Particles.Initializers; 
using Starter.Match.Blob;

namespace Starter.Match.Items.Homing.Rewind
{
    public class DomainHomingPowerup : HomingPowerup
    {
        private const float DOMAIN_COLLISION_DISTANCE = 5;

        public DomainHomingPowerup(HomingPowerupDrawer drawer) :
            base(DOMAIN_COLLISION_DISTANCE, drawer) { }

        public override void onCollision(Player executer, Player victim, int power) {
            float time = victim.setCommanderReplacement(executer.getCommander(), power + 1);
            victim.getBlob().setBlobAnimation("angry", time);
            victim.getBlob().setWifeAnimation("wife_sad", time);
            addExplosion(victim.getBlob().getPosition());
        }
    }
}
