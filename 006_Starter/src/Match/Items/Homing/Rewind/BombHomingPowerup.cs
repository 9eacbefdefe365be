/*
 * A homing powerup that, on hitting a player, bombs the victim's blob with the given power and
 * gets back a duration. It plays the blob's and wife's sad animations for that long and spawns an
 * explosion at the blob's position.
 */
using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Animation;
using Starter.Match.Players;

namespace Starter.Match.Items.Homing.Rewind
{
    public class BombHomingPowerup:HomingPowerup
    {
        const float BOMB_COLLISION_DISTANCE = 5;

        public BombHomingPowerup(Game1 game, HomingPowerupDrawer drawer):base(BOMB_COLLISION_DISTANCE, drawer)
        {
        }

        public override void onCollision(Player executer, Player victim, int power)
        {
            float unconcealedTime = victim.getBlob().setBombed(power);
            victim.getBlob().setBlobAnimation("unconceus", unconcealedTime);
            victim.getBlob().setWifeAnimation("wife_sad", unconcealedTime);
            addExplosion(victim.getBlob().getPosition());
        }
    }
}
