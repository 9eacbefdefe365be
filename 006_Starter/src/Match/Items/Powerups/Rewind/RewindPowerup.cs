/*
 * Rewind powerup, built like the slippery one but drawing from the rewind factory. Execute readies
 * a pooled homing projectile at the executer's blob, aimed at the victim, hands it to the maze's
 * homing manager and sets the blob to its "evilHappy" animation.
 */
using SyveVel.Util.FileSystem;
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Items.Homing;
using Starter.Match.Players;


namespace Starter.Match.Items.Powerups.Rewind
{
    public class RewindPowerup : Powerup
    {
        private const float SPEED = 20f;
        private const float ALIVE_TIME = 4f;

        public RewindPowerup()
            :
            base("Content/gameAssets/Items/Icons/sendBack")
        {
        }

        public override void execute(Player executer, Player victim, int power)
        {
            // Speed and lifetime use power plus one, while reset still receives the unchanged
            // power. For example, power 0 gives speed 25 and alive time 4.
            power++;

            HomingPowerup powerup = HomingPowerupRepository.instance.rewindFactory.getPowerup();

            powerup.reset(executer.getMaze(), executer.getBlob().getCurrentStartNode(),
                    executer.getBlob().getCurrentEndNode(), executer.getBlob().getPosition(),
                                            executer, victim, power - 1, SPEED + 5f * power, ALIVE_TIME * power);
            executer.getMaze().homingPowerupManager.addHomingPowerup(powerup);
            
            executer.getBlob().setBlobAnimation("evilHappy", 0f);
        }
    }
}
