/*
 * Holds a homing powerup's sounds: a shared pool of two move-sound instances and one explosion
 * effect played on demand. Callers borrow instances with popSound and return them with pushSound,
 * and both run under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Util;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using SyveVel.Audio.SoundEffectImpl;
using SyveVel.Util.FileSystem;

namespace Starter.Match.Items.Homing {
    public class HomingPowerupSounds {
        private BCSound_SE explosion;
        
        private object moveSoundsFlag = new object();
        private BCPooledLinkedList<SoundEffectInstance> moveSounds = new BCPooledLinkedList<SoundEffectInstance>();

        public HomingPowerupSounds(string explosionSound) {
            SoundEffect moveSound = BCFileSystem.instance.Load<SoundEffect>("Content/gameAssets/Items/Powerups/powerup_move");
            // Only two instances are created, so at most two move sounds can be out at once.
            for(int i = 0; i < 2; i++) {
                moveSounds.AddLast(moveSound.CreateInstance());
            }

            explosion = new BCSound_SE(0, new BCSoundEffectWrapper(explosionSound), 2, false);
        }

        /// <summary>
        /// Takes the first pooled instance and returns null when the pool is empty. Callers must
        /// handle null and push each instance back when done with it.
        /// </summary>
        public SoundEffectInstance popSound() {
            SoundEffectInstance ans = null;
            lock(moveSoundsFlag) {
                if(moveSounds.Count() > 0) {
                    LinkedListNode<SoundEffectInstance> node = moveSounds.First();
                    ans = node.Value;
                    moveSounds.Remove(node);
                }
            }
            return ans;
        }

        public void pushSound(SoundEffectInstance instance) {
            lock(moveSoundsFlag) {
                moveSounds.AddLast(instance);
            }
        }
        
        public void playExplosionSound(GameTime gameTime) {
            explosion.play(gameTime);
        }
    }
}
