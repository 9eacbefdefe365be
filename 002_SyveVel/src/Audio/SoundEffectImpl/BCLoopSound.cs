/*
 * Wraps one looping SoundEffectInstance, with a static cap of 30 live instances shared by all loop
 * sounds. When the cap is reached the object starts out disposed, so play returns false and pause,
 * resume and stop do nothing. Every created instance is also kept in a static list, so
 * clearLoopInstances can stop and dispose all of them and reset the count.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using SyveVel.Util;

namespace SyveVel.Audio.SoundEffectImpl {
    public class BCLoopSound {
        private static object instantiationFlag = new Object();
        private static int MAX_LOOP_INSTANCES = 30;
        private static int loopInstances = 0;
        private static BCPooledLinkedList<SoundEffectInstance> instantiatedSounds = new BCPooledLinkedList<SoundEffectInstance>();

        private SoundEffectInstance soundInstance;
        private bool isDisposed;

        public BCLoopSound(BCSoundEffectWrapper sound) {
            // The cap check and the increment run under one static lock, so two constructors
            // cannot both take the last slot.
            lock(instantiationFlag) {
                if(loopInstances < MAX_LOOP_INSTANCES) {
                    soundInstance = sound.getSoundEffect().CreateInstance();
                    instantiatedSounds.AddLast(soundInstance);
                    soundInstance.IsLooped = true;
                    loopInstances++;
                } else {
                    isDisposed = true;
                }
            }
        }

        public static void clearLoopInstances() {
            for(var node = instantiatedSounds.First(); node!=null; node = node.Next) {
                node.Value.Stop();
                node.Value.Dispose();
            }
            lock(instantiationFlag) {
                loopInstances = 0;
            }
        }

        public bool isSoundDisposed() {
            return isDisposed;
        }

        /// <summary>
        /// Only the first call disposes the instance and frees a slot under the cap; later calls
        /// return at once.
        /// </summary>
        public void Dispose() {
            lock(this) {
                if(isDisposed) {
                    return;
                }
                isDisposed = true;
                soundInstance.Dispose();
                loopInstances--;
            }
        }

        public bool play(float volume, float pitch, float pan, AudioEmitter emitter, AudioListener listener) {
            if(isDisposed) {
                return false;
            }
            soundInstance.Volume = volume;
            soundInstance.Pitch = pitch;
            // 3D positioning is used only when both emitter and listener are given, otherwise
            // plain pan applies; volume and pitch are set again on every call.
            if(listener != null && emitter != null) {
                soundInstance.Apply3D(listener, emitter);
            } else {
                soundInstance.Pan = pan;
            }
            soundInstance.Play();
            return true;
        }

        public void pause() {
            if(!isDisposed){
                soundInstance.Pause();
            }
        }

        public void resume() {
            if(!isDisposed) {
                soundInstance.Resume();
            }
        }

        public void stop() {
            if(!isDisposed) {
                soundInstance.Stop();
            }
        }
    }
}
