/*
 * Base for factories that hand out pooled homing powerups sharing one drawer. getPowerup pops an
 * object from the subclass's pool, tells it where to return, and remembers it. recycle later sends
 * every object handed out since the last recycle back to that pool in one pass.
 */
using SyveVel.Environment.Animation;
using SyveVel.Environment.Camera;
using SyveVel.Environment.Light;
using SyveVel.Environment.Mesh;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Items.Homing.Rewind;
using System.Collections.Generic;

namespace Starter.Match.Items.Homing
{
    public abstract class HomingPowerupFactory
    {
        private HomingPowerupDrawer drawer;
        public abstract BCObjectPool<HomingPowerup> getPowerupPool();

        public HomingPowerupFactory(Game1 game, GraphicsDevice device, string meshFile, string textureFile, 
            string particlesTextureFile, string explosionSound)
        {
            // createDrawer is virtual and runs inside this constructor, so an override executes
            // before the subclass constructor body and cannot rely on fields that body sets.
            drawer = createDrawer(game, device, meshFile, textureFile, particlesTextureFile, explosionSound);
        }

        protected virtual HomingPowerupDrawer createDrawer(Game1 game, GraphicsDevice device, string meshFile, string textureFile, string particlesTextureFile, string explosionSound)
        {
            return new HomingPowerupDrawer(game, device, meshFile, textureFile, particlesTextureFile, explosionSound);
        }

        public HomingPowerupDrawer getDrawer()
        {
            return drawer;
        }

        /// <summary>
        /// recycle empties the list, so each object returns to the pool once.
        /// </summary>
        private BCPooledLinkedList<HomingPowerup> toRecycle = new BCPooledLinkedList<HomingPowerup>();

        public HomingPowerup getPowerup()
        {
            // Both calls must yield the same pool so the object goes back where it came from.
            HomingPowerup powerup = getPowerupPool().pop();
            powerup.setRecyclePool(getPowerupPool());
            toRecycle.AddLast(powerup);
            return powerup;
        }

        public void recycle()
        {
            // Each remembered object returns itself through its own recycle, using the pool set in
            // getPowerup.
            for (LinkedListNode<HomingPowerup> node = toRecycle.First(); node != null; node = node.Next)
            {
                node.Value.recycle();
            }
            toRecycle.clear();
        }
    }
}
