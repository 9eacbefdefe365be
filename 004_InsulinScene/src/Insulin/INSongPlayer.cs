/*
 * Singleton that plays songs through MediaPlayer in repeat mode from a queue of requested songs
 * and their volumes. update must run every frame. While more than one song is queued, it counts
 * down the transition and then drops the oldest entry. During that countdown the front song's
 * volume fades with the time left, and a null or missing front song stops playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

using SyveVel.Util;

namespace Insulin
{
    //Class used to play songs
    public class INSongPlayer
    {
        public static INSongPlayer instance = new INSongPlayer();

        //Song request to be played
        private Song playRequest = null;
        /// <summary>
        /// Both times are in seconds. The time left starts equal to the full transition time, so
        /// the first song plays at full volume.
        /// </summary>
        private float transitionTime = 0.5f;
        private float transitionTimeLeft = 0.5f;

        /// <summary>
        /// Songs and volumes are two parallel queues: the same index in each describes one request,
        /// and every add or remove touches both.
        /// </summary>
        private BCPooledLinkedList<Song> songQueue =
            new BCPooledLinkedList<Song>();
        private BCPooledLinkedList<float> volumeQueue =
            new BCPooledLinkedList<float>();

        //--------------------------------------------------------
        private INSongPlayer()
        {
            MediaPlayer.IsRepeating = true;
        }

        //--------------------------------------------------------
        //Sets the song to be played
        public void setSong(Song song, float volume)
        {
            // Only a song that differs by reference from the last queued one is added, so
            // repeating the current request is ignored. A pattern such as A, B, A still queues
            // three entries.
            if (songQueue.Count() == 0 || songQueue.Last().Value != song)
            {
                songQueue.AddLast(song);
                volumeQueue.AddLast(volume);
            }
        }

        //--------------------------------------------------------
        //Processes song transitions
        public void update(GameTime gameTime)
        {
            //Transition
            if (songQueue.Count() > 1)
            {
                // The countdown runs only while a newer song waits. The time left is reset
                // whenever an entry is dropped, so with one song queued it always equals the full
                // time.
                transitionTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                // The strict comparison drops the entry only after the time left goes below zero.
                // The timer is reset before the next front song starts, so that song begins at
                // full volume.
                if (transitionTimeLeft < 0)
                {
                    transitionTimeLeft = transitionTime;

                    songQueue.Remove(songQueue.First());
                    volumeQueue.Remove(volumeQueue.First());
                }
            }

            LinkedListNode<Song> songNode = songQueue.First();
            LinkedListNode<float> volumeNode = volumeQueue.First();

            // Queuing a null song acts as a request for silence. Stop is called only when
            // MediaPlayer is not already stopped.
            if (songNode == null || songNode.Value == null)
            {
                if (MediaPlayer.State != MediaState.Stopped)
                {
                    playRequest = null;
                    MediaPlayer.Stop();
                }
            }
            else
            {
                // With volume 0.8 and 0.2 s of a 0.5 s transition gone, 0.3 s remain, giving 0.8 ×
                // 0.3 / 0.5 = 0.48. With one song queued the factor is 1.
                MediaPlayer.Volume = volumeNode.Value *
                    transitionTimeLeft / transitionTime;

                // Play is called only when the front song changes by reference; otherwise the
                // repeat setting keeps the current song looping.
                if (playRequest != songNode.Value)
                {
                    playRequest = songNode.Value;
                    MediaPlayer.Play(songNode.Value);
                }
            }
        }
    }
}
