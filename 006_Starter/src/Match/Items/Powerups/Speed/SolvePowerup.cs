/*
 * A powerup that acts only on its executer. It calls solve on the executer's blob with strength
 * power + 1, then shows the "happy" blob and "wife_happy" wife animations for the time solve
 * returns. The victim argument is not used.
 */
using SyveVel.Util;
using SyveVel.Util.FileSystem;
using SyveVel.Util.Sort.Graph;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Items.Homing;
using SyveVel.Environment.Camera;
using Starter.Match.Util;
using Starter.Match.Players;
using Starter.Match.Blob;

namespace Starter.Match.Items.Powerups.Speed
{
    public class SolvePowerup : Powerup
    {
        public SolvePowerup() : base("Content/gameAssets/Items/Icons/solve"){}

        public override void execute(Player executer, Player victim, int power) {
            float time = executer.getBlob().solve(power + 1);
            executer.getBlob().setBlobAnimation("happy", time);
            executer.getBlob().setWifeAnimation("wife_happy", time);
        }
    }
}
