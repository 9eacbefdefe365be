/*
 * Loads every animation frame sequence and sound listed in a property script once, then serves
 * them by name. init must run before instance is used, since instance stays null until then. The
 * private constructor splits the "animations" and "sounds" entries on '|'. It loads 30 frames for
 * each named animation and 15 frames for each of the blob and wife default animations, and wraps
 * each sound in a BCSound_SE. getAnimation and getSound look the entries up in those dictionaries
 * through BCGeneralUtil.getValues.
 */
using System;
using System.Collections.Generic;
using SyveVel.Script;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SyveVel.Util;
using SyveVel.Audio.SoundEffectImpl;
using SyveVel.Util.FileSystem;

namespace Starter.Match.Blob
{
    public class AnimationsManager
    {
        //fields
        public static AnimationsManager instance;

        /// <summary>
        /// Frame count read for every animation named in the "animations" list.
        /// </summary>
        public const int FULL_FACE_COUNT = 30;
        /// <summary>
        /// Frame count read for the blob and wife default animations.
        /// </summary>
        public const int SINGLE_FACE_COUNT = 15;
        public const int TRANSITION_FACE_COUNT = 15;
        /// <summary>
        /// Frame file names are zero-padded to this many digits, so frame 1 is "0001" and frame 12
        /// is "0012".
        /// </summary>
        private const int FILE_NAME_LENGTH = 4;
        
        private Dictionary<string, Texture2D[]> animations = new Dictionary<string, Texture2D[]>();
        private Dictionary<string, BCSound_SE> sounds = new Dictionary<string, BCSound_SE>();

        private Texture2D[] blobDefaultAnimation;
        private Texture2D[] wifeDefaultAnimation;

        #region constructors
        public static void init() {
            instance = new AnimationsManager();
        }

        private AnimationsManager()
        {
            BCPropertyScript properties = new BCPropertyScript("Content/gameAssets/animations/animations");

            //animations:
            String[] animationNames = properties.getString("animations").Split('|');
            Texture2D[] animationFrames;

            foreach (string animationName in animationNames) {
                animationFrames = readAnimation(animationName, FULL_FACE_COUNT);
                // Dictionary.Add throws on a repeated key, so a name listed twice in "animations"
                // aborts construction.
                animations.Add(animationName, animationFrames);
            }

            blobDefaultAnimation = readAnimation(properties.getString("blob-default-animation"), SINGLE_FACE_COUNT);
            wifeDefaultAnimation = readAnimation(properties.getString("wife-default-animation"), SINGLE_FACE_COUNT);

            //audios:
            String[] soundNames = properties.getString("sounds").Split('|');

            foreach (string soundName in soundNames) {
                // Each sound name is both the dictionary key and the file name under the sounds
                // folder, so it must be unique in the list.
                sounds.Add(soundName, new BCSound_SE(0, new BCSoundEffectWrapper("Content/gameAssets/animations/sounds/" + soundName), 2, false));
            }
        }

        /// <summary>
        /// Loads frames 1 through frameCount from the folder called name. For example, "angry" with
        /// 30 frames loads "Content/gameAssets/animations/angry/0001" through ".../0030" into slots
        /// 0 to 29.
        /// </summary>
        private Texture2D[] readAnimation(string name, int frameCount) {
            Texture2D[] animation = new Texture2D[frameCount];
            for (int i = 0; i < frameCount; ++i) {
                string frameName = (i + 1).ToString();
                while (frameName.Length < FILE_NAME_LENGTH) frameName = "0" + frameName;
                animation[i] = BCFileSystem.instance.Load<Texture2D>("Content/gameAssets/animations/" + name + "/" + frameName);
            }

            return animation;
        }
        #endregion

        #region selectionMethods
        public Texture2D[] getAnimation(string name) {
            return BCGeneralUtil.getValues<Texture2D[]>(animations, name);
        }

        public BCSound_SE getSound(string name) {
            return BCGeneralUtil.getValues<BCSound_SE>(sounds, name);
        }
        #endregion

        #region getMethods
        /// <summary>
        /// Returns the manager's own array rather than a copy, so every caller shares it.
        /// </summary>
        public Texture2D[] getBlobDefaultAnimation() {
            return blobDefaultAnimation;
        }

        public Texture2D[] getWifeDefaultAnimation() {
            return wifeDefaultAnimation;
        }
        #endregion
    }
}
