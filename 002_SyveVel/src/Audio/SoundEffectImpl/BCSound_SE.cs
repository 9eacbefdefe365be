/*
 * BCSound backed by a SoundEffect. Each looping sound owns a BCLoopSound, while non-looping sounds
 * share one BCEffectSound per sound-effect name through a static cache, so many objects reuse one
 * instance pool. Play passes the combined volume times the decimator, along with pitch, pan and 3D
 * data, to whichever backend is in use; pause, resume and stop only reach looping sounds.
 */
using Microsoft.Xna.Framework.Audio;
using SyveVel.Audio.SoundEffectImpl;
using System.Collections.Generic;
using SyveVel.Util;

namespace SyveVel.Audio.SoundEffectImpl {
    public class BCSound_SE : BCSound {
        private static Dictionary<string, BCEffectSound> loadedEffects = new Dictionary<string, BCEffectSound>();

        /// <summary>
        /// Disposes and drops every cached effect and clears both static instance pools; a later
        /// constructor for a cleared name builds a new BCEffectSound.
        /// </summary>
        public static void clearLoadedEffects() {
            foreach(var effect in loadedEffects.Values) {
                effect.dispose();
            }
            loadedEffects.Clear();
            BCSoundEffectInstance.clearSoundInstances();
            BCLoopSound.clearLoopInstances();
        }

        private BCSoundEffectWrapper sound;
        private BCEffectSound effectSound;
        private BCLoopSound loopSound;

        public BCSound_SE(float minRepeatTime, BCSoundEffectWrapper sound, int instanceCount, bool loop) : base(minRepeatTime, loop) {
            this.sound = sound;
            if(loop) {
                this.loopSound = new BCLoopSound(sound);
            } else {
                // The first sound created for a name fixes its instance count; instanceCount
                // values passed later for that name are ignored.
                if(!loadedEffects.ContainsKey(sound.getSoundEffect().Name)) {
                    loadedEffects.Add(sound.getSoundEffect().Name, new BCEffectSound(sound, instanceCount));
                }
                this.effectSound = BCGeneralUtil.getValues(loadedEffects, sound.getSoundEffect().Name);
            }
        }

        protected override void enableAdvance() {
            // is a noop action on sound effects
        }

        protected override bool playImpl(float volumeDecimator) {
            if(loop) {
                return loopSound.play(getVolume() * volumeDecimator, pitch, pan, emitter, listener);
            } else {
                return effectSound.play(getVolume() * volumeDecimator, pitch, pan, emitter, listener);
            }
        }

        protected override void pauseImpl() {
            if(loop) {
                loopSound.pause();
            }
            //else effect sounds lifecycle ends independent from the object owner
        }

        protected override void resumeImpl() {
            if(loop) {
                loopSound.resume();
            }
            //else effect sounds lifecycle ends independent from the object owner
        }

        protected override void stopImpl() {
            if(loop) {
                loopSound.stop();
            }
            //else effect sounds lifecycle ends independent from the object owner
        }
    }
}
