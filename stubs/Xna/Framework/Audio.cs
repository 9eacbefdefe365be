// Stand-in for XNA Framework 3.1: silent audio and media. Sounds and songs keep their state, volume and looping;
// one that does not loop is Stopped again once its duration has passed (wall clock).
using System;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing, Paused, Stopped }

    /// <summary>The silent play head shared by sound effect instances and the media player.</summary>
    internal class Playback
    {
        private readonly Stopwatch played = new Stopwatch();
        private SoundState state = SoundState.Stopped;

        internal SoundState State(TimeSpan duration, bool looped)
        {
            lock (played)
            {
                if (state == SoundState.Playing && !looped && played.Elapsed >= duration) Stop();
                return state;
            }
        }

        internal void Play() { lock (played) { played.Restart(); state = SoundState.Playing; } }
        internal void Pause() { lock (played) if (state == SoundState.Playing) { played.Stop(); state = SoundState.Paused; } }
        internal void Resume() { lock (played) if (state == SoundState.Paused) { played.Start(); state = SoundState.Playing; } }
        internal void Stop() { lock (played) { played.Reset(); state = SoundState.Stopped; } }
    }

    public sealed class SoundEffect : IDisposable
    {
        // The content reader makes sounds from "SoundEffect <seconds>".
        internal SoundEffect(TimeSpan duration) { Duration = duration; Name = ""; }

        public TimeSpan Duration { get; private set; }
        public string Name { get; set; }
        public bool IsDisposed { get; private set; }

        public bool Play() { return Play(1, 0, 0); }

        public bool Play(float volume, float pitch, float pan)
        {
            SoundEffectInstance instance = CreateInstance();
            instance.Volume = volume; instance.Pitch = pitch; instance.Pan = pan;
            instance.Play();
            // Always reports true, unlike XNA, which returns false when no further sound can be
            // played.
            return true;
        }

        public SoundEffectInstance CreateInstance()
        {
            if (IsDisposed) throw new ObjectDisposedException(Name);
            return new SoundEffectInstance(this);
        }

        public void Dispose() { IsDisposed = true; }
    }

    public sealed class SoundEffectInstance : IDisposable
    {
        private readonly SoundEffect effect;
        private readonly Playback playback = new Playback();

        internal SoundEffectInstance(SoundEffect effect) { this.effect = effect; Volume = 1; }

        public SoundState State { get { return playback.State(effect.Duration, IsLooped); } }
        public float Volume { get; set; }
        public float Pitch { get; set; }
        public float Pan { get; set; }
        public bool IsLooped { get; set; }
        public bool IsDisposed { get; private set; }

        public void Play()
        {
            if (State == SoundState.Paused) playback.Resume();
            else if (State == SoundState.Stopped) playback.Play();
        }

        public void Pause() { playback.Pause(); }
        public void Resume() { playback.Resume(); }
        public void Stop() { playback.Stop(); }
        /// <summary>
        /// immediate is ignored, so the instance stops at once; in XNA, false lets the sound play
        /// out its release phase.
        /// </summary>
        public void Stop(bool immediate) { playback.Stop(); }
        /// <summary>
        /// Does nothing in this stub; XNA uses the listener and emitter to place the sound in 3D.
        /// </summary>
        public void Apply3D(AudioListener listener, AudioEmitter emitter) { }
        public void Dispose() { playback.Stop(); IsDisposed = true; }
    }

    public class AudioListener
    {
        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Velocity { get; set; }
    }

    public class AudioEmitter
    {
        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Velocity { get; set; }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    using Microsoft.Xna.Framework.Audio;

    public enum MediaState { Stopped, Playing, Paused }

    public sealed class Song : IDisposable
    {
        // The content reader makes songs from "Song <seconds>".
        internal Song(TimeSpan duration) { Duration = duration; Name = ""; }
        public TimeSpan Duration { get; private set; }
        public string Name { get; internal set; }
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }

    public static class MediaPlayer
    {
        private static readonly Playback playback = new Playback();
        private static Song song;
        private static float volume = 1;

        public static MediaState State
        {
            get
            {
                switch (playback.State(song == null ? TimeSpan.Zero : song.Duration, IsRepeating))
                {
                    case SoundState.Playing: return MediaState.Playing;
                    case SoundState.Paused: return MediaState.Paused;
                    default: return MediaState.Stopped;
                }
            }
        }

        public static float Volume
        {
            get { return volume; }
            set { volume = Math.Max(0, Math.Min(1, value)); }
        }

        public static bool IsRepeating { get; set; }

        public static void Play(Song song)
        {
            MediaPlayer.song = song;
            playback.Play();
        }

        public static void Stop() { playback.Stop(); }
        public static void Pause() { playback.Pause(); }
        public static void Resume() { playback.Resume(); }
    }
}
