/*
 * Builds slippery homing powerups from the Slippery asset paths and owns their object pool. The
 * pool receives this factory as its BCInstantiator. createInstance then makes each
 * SlipperyHomingPowerup with the drawer from getDrawer. getPowerupPool hands callers the pool
 * built around this factory, so the base class works with slippery instances.
 */
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using SyveVel.Environment.Particles;
using SyveVel.Environment.Particles.Initializers;
using Starter.Match.Items.Homing;
using Starter.Match.Items.Powerups.Rewind;
using Starter.Match.Items.Powerups.Speed;
using Starter.Match.Maze;
using Starter.Match.Players;

namespace Starter.Match.Items.Homing.Rewind
{
    public class SlipperyHomingPowerupFactory : HomingPowerupFactory, BCInstantiator<HomingPowerup>
    {
        private BCObjectPool<HomingPowerup> powerupPool;

        public SlipperyHomingPowerupFactory(Game1 game, GraphicsDevice device) :
            base(game, device, "Content/gameAssets/Items/Powerups/Slippery/slippery", "Content/gameAssets/Items/Powerups/Slippery/slipperyTexture",
            "Content/gameAssets/Items/Powerups/Slippery/slipperyParticle", "Content/gameAssets/Items/Powerups/Slippery/powerup_slippery") {
            powerupPool = new BCObjectPool<HomingPowerup>(this);
        }

        public HomingPowerup createInstance() {
            return new SlipperyHomingPowerup(getDrawer());
        }

        public override BCObjectPool<HomingPowerup> getPowerupPool() {
            return powerupPool;
        }
    }
}
