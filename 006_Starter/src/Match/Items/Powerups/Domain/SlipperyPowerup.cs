/*
 * Slippery powerup: execute takes a homing projectile from the shared slippery factory and starts
 * it at the executer's blob position and current path nodes, aimed at the victim. It registers the
 * projectile with the executer's maze and plays the blob's "evilHappy" animation.
 */
using SyveVel.Util.FileSystem;
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Items.Homing;
using Starter.Match.Players;


namespace Starter.Match.Items.Powerups.Domain
{
    public class SlipperyPowerup : Powerup
    {
        private const float SPEED = 20f;
        private const float ALIVE_TIME = 4f;

        public SlipperyPowerup()
            :
            base("Content/gameAssets/Items/Icons/slippery")
        {
        }

        public override void execute(Player executer, Player victim, int power)
        {
            // Power is raised by one for the speed and lifetime math, while reset gets power - 1,
            // the value passed in. For example, power 2 becomes 3, which gives speed 20 + 15 = 35
            // and alive time 12.
            power++;

            HomingPowerup powerup = HomingPowerupRepository.instance.slipperyFactory.getPowerup();

            powerup.reset(executer.getMaze(), executer.getBlob().getCurrentStartNode(),
                    executer.getBlob().getCurrentEndNode(), executer.getBlob().getPosition(),
                                            executer, victim, power - 1, SPEED + 5f * power, ALIVE_TIME * power);
            executer.getMaze().homingPowerupManager.addHomingPowerup(powerup);

            executer.getBlob().setBlobAnimation("evilHappy", 0f);
        }
    }
}
