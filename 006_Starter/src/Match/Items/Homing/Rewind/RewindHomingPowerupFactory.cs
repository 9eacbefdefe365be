/*
 * Builds rewind homing powerups by handing the rewind asset paths to the base factory. Instances
 * come from this factory's own object pool, which calls back into createInstance whenever it needs
 * a new object.
 */
using SyveVel.Util;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Particles.Initializers;
using SyveVel.Environment.Particles;
using SyveVel.Util.GlobalInfo;

namespace Starter.Match.Items.Homing.Rewind {
    public class RewindHomingPowerupFactory : HomingPowerupFactory, BCInstantiator<HomingPowerup> {
        private BCObjectPool<HomingPowerup> powerupPool;

        public RewindHomingPowerupFactory(Game1 game, GraphicsDevice device) : 
            base(game, device,
                "Content/gameAssets/Items/Powerups/Rewind/rewind",
                "Content/gameAssets/Items/Powerups/Rewind/rewindTexture",
                "Content/gameAssets/Items/Powerups/Rewind/rewindParticle",
                "Content/gameAssets/Items/Powerups/Rewind/powerup_send_back"
            ) {
            // Assigned only after the base constructor returns, so getPowerupPool yields null
            // before that point.
            powerupPool = new BCObjectPool<HomingPowerup>(this);
        }
        
        /// <summary>
        /// Each new powerup receives the drawer returned by the base factory's getDrawer.
        /// </summary>
        public HomingPowerup createInstance() {
            return new RewindHomingPowerup(getDrawer());
        }

        public override BCObjectPool<HomingPowerup> getPowerupPool() {
            return powerupPool;
        }
    }
}
