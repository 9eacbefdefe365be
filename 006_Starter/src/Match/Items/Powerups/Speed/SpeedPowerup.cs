/*
 * Speed powerup: boosts the executing player's blob with a strength of power + 1 and plays happy
 * animations on the blob and the wife for as long as the boost call reports.
 */
using Starter.Match.Blob;
using Starter.Match.Maze;
using Starter.Match.Players;

namespace Starter.Match.Items.Powerups.Speed
{
    public class SpeedPowerup : Powerup
    {
        public SpeedPowerup()
            : base("Content/gameAssets/Items/Icons/speed")
        {

        }

        public override void execute(Player executer, Player victim, int power)
        {
            // Speed boost and animation
            float animationTimeLeft = executer.getBlob().activateSpeedBoost(power + 1);

            // Animate
            executer.getBlob().setBlobAnimation("happy", animationTimeLeft);
            executer.getBlob().setWifeAnimation("wife_happy", animationTimeLeft);
        }
    }
}
