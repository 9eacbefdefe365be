/*
 * Concrete factory for the bomb homing powerup. It passes fixed bomb asset paths for mesh,
 * texture, particles and explosion sound to the base. It also acts as its own pool instantiator,
 * so the pool builds new BombHomingPowerup objects on demand, all sharing the one drawer.
 */
using SyveVel.Environment.Animation;
using SyveVel.Environment.Light;
using SyveVel.Environment.Mesh;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Blob;

namespace Starter.Match.Items.Homing.Rewind
{
    public class BombHomingPowerupFactory : HomingPowerupFactory, BCInstantiator<HomingPowerup>
    {
        private BCObjectPool<HomingPowerup> powerupPool;

        public BombHomingPowerupFactory(Game1 game, GraphicsDevice device)
            : base(game, device, "Content/gameAssets/Items/Powerups/Bomb/bomb", 
                      "Content/gameAssets/Items/Powerups/Bomb/bombTexture", 
                      "Content/gameAssets/Items/Powerups/Bomb/bombParticle",
                      "Content/gameAssets/Items/Powerups/Bomb/powerup_bomb")
        {
            // Created after the base constructor has built the drawer, which createInstance relies
            // on.
            powerupPool = new BCObjectPool<HomingPowerup>(this);
        }

        public HomingPowerup createInstance()
        {
            return new BombHomingPowerup(getDrawer().game, getDrawer());
        }

        public override BCObjectPool<HomingPowerup> getPowerupPool()
        {
            return powerupPool;
        }
    }
}
