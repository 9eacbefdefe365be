/*
 * Supplies the domain-themed homing powerup. The base factory is given four domain asset paths.
 * This class owns a pool that calls back into createInstance to build new DomainHomingPowerup
 * objects, each given the factory's drawer.
 */
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;

namespace Starter.Match.Items.Homing.Rewind
{
    public class DomainHomingPowerupFactory : HomingPowerupFactory, BCInstantiator<HomingPowerup>
    {
        private BCObjectPool<HomingPowerup> powerupPool;
        public DomainHomingPowerupFactory(Game1 game, GraphicsDevice device)
            : base(game, device, "Content/gameAssets/Items/Powerups/Domain/domain", 
            "Content/gameAssets/Items/Powerups/Domain/domainTexture", 
            "Content/gameAssets/Items/Powerups/Domain/domainParticle",
            "Content/gameAssets/Items/Powerups/Domain/powerup_domain")
        {
            // The pool receives this factory as its instantiator, so every object the pool creates
            // comes from createInstance below, which relies on the base class's getDrawer.
            powerupPool = new BCObjectPool<HomingPowerup>(this);
        }

        public HomingPowerup createInstance()
        {
            return new DomainHomingPowerup(getDrawer());
        }

        public override BCObjectPool<HomingPowerup> getPowerupPool()
        {
            return powerupPool;
        }
    }
}
