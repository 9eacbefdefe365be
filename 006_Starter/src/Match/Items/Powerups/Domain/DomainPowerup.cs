/*
 * Launches a domain projectile: a homing powerup from the repository's domain factory is reset at
 * the executer blob's position and current path nodes to chase the victim. It is then added to the
 * maze's homing manager while the executer plays "evilHappy".
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using Starter.Match.Maze;
using SyveVel.Environment;
using SyveVel.Environment.Animation;
using Starter.Match.Items.Homing;
using Starter.Match.Players;

namespace Starter.Match.Items.Powerups.Domain
{
    public class DomainPowerup : Powerup
    {
        private const float SPEED = 20.0f;
        private const float ALIVE_TIME = 4.0f;

        public DomainPowerup()
            : base("Content/gameAssets/Items/Icons/domain")
        {
        }

        public override void execute(Player executer, Player victim, int power)
        {
            power++;
            HomingPowerup homing = HomingPowerupRepository.instance.domainFactory.getPowerup();

            // The increment feeds only speed and lifetime, and the projectile receives power - 1,
            // the caller's value. A power of 0 gives speed 25 and 4 seconds of life.
            homing.reset(executer.getMaze(), executer.getBlob().getCurrentStartNode(), executer.getBlob().getCurrentEndNode(), executer.getBlob().getPosition(), executer, victim, power - 1, (SPEED + 5.0f * (float)power), ((float)power * ALIVE_TIME));
            executer.getMaze().homingPowerupManager.addHomingPowerup(homing);            
            executer.getBlob().setBlobAnimation("evilHappy", 0.0f);
        }
    }
}
