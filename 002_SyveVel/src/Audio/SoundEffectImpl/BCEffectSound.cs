using Microsoft.Xna.Framework.Audio;

namespace SyveVel.Audio.SoundEffectImpl {
    /// <summary>
    /// A non-looping sound that can overlap itself up to instanceCount times.
    /// </summary>
    public class BCEffectSound {
        private BCSoundEffectInstance[] instances;
        private bool isDisposed;

        public BCEffectSound(BCSoundEffectWrapper sound, int instanceCount) {
            instances = new BCSoundEffectInstance[instanceCount];
            for(int i = 0; i < instanceCount; i++) {
                instances[i] = new BCSoundEffectInstance(sound);
            }
        }

        /// <summary>
        /// Plays on the first instance that is free; when all are still playing (or the sound is
        /// disposed) nothing plays and false is returned.
        /// </summary>
        public bool play(float volume, float pitch, float pan, AudioEmitter emitter, AudioListener listener) {
            if(isDisposed) {
                return false;
            }
            for(int i = 0; i < instances.Length; i++) {
                if(instances[i].isFree()) {
                    instances[i].play(volume, pitch, pan, emitter, listener);
                    return true;
                }
            }
            return false;
        }

        public void dispose() {
            isDisposed = true;
            for(int i = 0; i < instances.Length; i++) {
                instances[i].dispose();
            }
        }
    }
}
