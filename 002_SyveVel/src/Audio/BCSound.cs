/*
 * Abstract base for game sounds that stores volume, pan, pitch, a loop flag and an optional 3D
 * emitter and listener, and leaves the real playback to subclass hooks. Non-looping sounds are
 * throttled, so play reaches playImpl at most once per minRepeatWait seconds; looping sounds play
 * on every call. The first call to set3DData, pause, resume or stop runs enableAdvance once before
 * going on, so a subclass can set up its controllable form lazily.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace SyveVel.Audio {
    public abstract class BCSound {
        private float volume = 1f;
        /// <summary>
        /// A constant group of 1 makes getVolume equal to the sound's own volume until another
        /// group is set.
        /// </summary>
        private BCVolumeGroup volumeGroup = new BCConstantVolumeGroup(1f);

        private double minRepeatWait;
        private double replayWaitRemain;

        protected bool advanced = false;
        protected float pan;
        protected float pitch;
        protected AudioEmitter emitter;
        protected AudioListener listener;
        protected bool loop;

        public BCSound(float minRepeatWait, bool loop) {
            this.minRepeatWait = minRepeatWait;
            // Starting below zero lets the first play call go through at once.
            this.replayWaitRemain = -1;
            this.loop = loop;
        }

        public void setVolumeGroup(BCVolumeGroup volumeGroup) {
            this.volumeGroup = volumeGroup;
        }

        public bool play(GameTime gametime) {
            return play(gametime, 1f);
        }

        public bool play(GameTime gameTime, float volumeDecimator) {
            if(loop) {
                return playImpl(volumeDecimator);
            } else {
                // The countdown only moves on play calls, by each call's frame time. Example: with
                // minRepeatWait 0.5 at 60 frames per second, the next play goes out once more than
                // 0.5 s has been subtracted, about 31 calls later.
                this.replayWaitRemain -= gameTime.ElapsedGameTime.TotalSeconds;
                if(replayWaitRemain < 0) {
                    replayWaitRemain = minRepeatWait;
                    return playImpl(volumeDecimator);
                }
                return false;
            }
        }

        public void setVolume(float volume) {
            this.volume = volume;
        }

        /// <summary>
        /// Example: volume 0.8 in a group of 0.5 gives 0.4; the SoundEffect subclass then scales
        /// this by volumeDecimator.
        /// </summary>
        public float getVolume() {
            return volume * volumeGroup.getVolume();
        }

        public void setPan(float pan) {
            this.pan = pan;
        }

        public float getPan() {
            return pan;
        }

        public void setPitch(float pitch) {
            this.pitch = pitch;
        }

        public float getPitch() {
            return pitch;
        }

        public void set3DData(AudioEmitter emitter, AudioListener listener) {
            if(!advanced) {
                enableAdvance();
                advanced = true;
            }
            this.emitter = emitter;
            this.listener = listener;
        }

        public bool isLooping() {
            return loop;
        }

        public void pause() {
            if(!advanced) {
                enableAdvance();
                advanced = true;
            }
            pauseImpl();
        }

        public void resume() {
            if(!advanced) {
                enableAdvance();
                advanced = true;
            }
            resumeImpl();
        }

        public void stop() {
            if(!advanced) {
                enableAdvance();
                advanced = true;
            }
            stopImpl();
        }

        protected abstract void enableAdvance();
        protected abstract bool playImpl(float volumeDecimator);
        protected abstract void pauseImpl();
        protected abstract void resumeImpl();
        protected abstract void stopImpl();
    }
}
