using Microsoft.Xna.Framework.Audio;
using SyveVel.Util;

namespace SyveVel.Audio.SoundEffectImpl {
    /// <summary>
    /// One non-looping SoundEffectInstance; every instance created here is remembered so that
    /// clearSoundInstances can release them all.
    /// </summary>
    public class BCSoundEffectInstance {
        private static BCPooledLinkedList<SoundEffectInstance> instantiatedSounds = new BCPooledLinkedList<SoundEffectInstance>();

        private SoundEffectInstance soundInstance;
        private bool isDisposed;

        public BCSoundEffectInstance(BCSoundEffectWrapper sound) {
            soundInstance = sound.getSoundEffect().CreateInstance();
            instantiatedSounds.AddLast(soundInstance);
        }

        /// <summary>
        /// Stops and disposes every instance created here and forgets them.
        /// </summary>
        public static void clearSoundInstances() {
            for(var node = instantiatedSounds.First(); node != null; node = node.Next) {
                node.Value.Stop();
                node.Value.Dispose();
            }
            instantiatedSounds.clear();
        }

        /// <summary>
        /// Free once it has finished (or never started) playing.
        /// </summary>
        public bool isFree() {
            return !isDisposed && soundInstance.State == SoundState.Stopped;
        }

        public void play(float volume, float pitch, float pan, AudioEmitter emitter, AudioListener listener) {
            soundInstance.Volume = volume;
            soundInstance.Pitch = pitch;
            // As for loops: 3D positioning only with both emitter and listener, plain pan otherwise.
            if(listener != null && emitter != null) {
                soundInstance.Apply3D(listener, emitter);
            } else {
                soundInstance.Pan = pan;
            }
            soundInstance.Play();
        }

        public void dispose() {
            if(isDisposed) {
                return;
            }
            isDisposed = true;
            soundInstance.Dispose();
        }
    }
}
