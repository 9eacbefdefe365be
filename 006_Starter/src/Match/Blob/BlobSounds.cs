/*
 * Loads the blob_move sound effect once, inside a singleton that is created lazily under a lock,
 * and exposes four separate playback instances of it. Callers reach the shared object through
 * getInstance. The first call does the file-system load, and every later call returns the same
 * object.
 */
using Microsoft.Xna.Framework.Audio;
using SyveVel.Util.FileSystem;

namespace Starter.Match.Blob
{
    public class BlobSounds
    {        
        private static BlobSounds instance;
        private static object soundsFlag = new object();

        private SoundEffect move;
        public SoundEffectInstance move1;
        public SoundEffectInstance move2;
        public SoundEffectInstance move3;
        public SoundEffectInstance move4;

        public static BlobSounds getInstance()
        {
            // The lock covers both the null check and the creation, so two threads calling at the
            // same moment cannot both construct the object and load the asset.
            lock (soundsFlag)
            {
                if (instance == null)
                {
                    instance = new BlobSounds();
                }

                return instance;
            }
        }

        /// <summary>
        /// The constructor is private, so getInstance is the only way to obtain the object. Each
        /// CreateInstance returns an independent playback instance of the same effect, so the four
        /// can play, stop or change volume separately.
        /// </summary>
        private BlobSounds()
        {
            this.move = BCFileSystem.instance.Load<SoundEffect>("Content/gameAssets/Sounds/blob_move");
            this.move1 = move.CreateInstance();
            this.move2 = move.CreateInstance();
            this.move3 = move.CreateInstance();
            this.move4 = move.CreateInstance();
        }
    }
}
