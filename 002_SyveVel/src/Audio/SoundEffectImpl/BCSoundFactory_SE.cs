using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

using SyveVel.Util;
using SyveVel.Script;
using SyveVel.Audio;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Audio.SoundEffectImpl
{
    /// <summary>
    /// Singleton that loads each sound file once and shares it among the sounds that use it.
    /// </summary>
    public class BCSoundFactory_SE : BCSoundFactory
    {
        private static BCSoundFactory instance;
        public static BCSoundFactory getInstance()
        {
            if (instance == null)
            {
                instance = new BCSoundFactory_SE();
            }
            return instance;
        }
        private Dictionary<string, BCSoundEffectWrapper> loadedSounds = new Dictionary<string, BCSoundEffectWrapper>();
        private BCSoundFactory_SE()
        {
        }

        /// <summary>
        /// Clears the effect cache before disposing, and disposes each loaded effect only once.
        /// </summary>
        public void releaseAllSounds()
        {
            BCSound_SE.clearLoadedEffects();
            foreach (BCSoundEffectWrapper wrapper in loadedSounds.Values)
            {
                if (!wrapper.getSoundEffect().IsDisposed)
                {
                    wrapper.getSoundEffect().Dispose();
                }
            }
            loadedSounds.Clear();
        }

        public override BCSound getSound(string prefix, BCPropertyScript script)
        {
            // Any other sound-type returns null so the next factory is tried.
            String type = script.getString("sound-type");
            if (type.Equals("sound-effect"))
            {
                BCSoundEffectWrapper sound = null;
                string loadFileName = script.getString(prefix + "-file");
                // The first request for a file loads it; later requests reuse the cached wrapper.
                if (!loadedSounds.ContainsKey(loadFileName))
                {
                    sound = new BCSoundEffectWrapper(loadFileName);
                    sound.getSoundEffect().Name = loadFileName;
                    loadedSounds.Add(loadFileName, sound);
                }
                sound = BCGeneralUtil.getValues<BCSoundEffectWrapper>(loadedSounds, loadFileName);
                // Reads prefix-min-repeat-time, prefix-instance-count and prefix-loop; for a
                // prefix "shot", the keys are "shot-file", "shot-loop" and so on.
                BCSound_SE result = new BCSound_SE(script.getFloat(prefix + "-min-repeat-time"), BCGeneralUtil.getValues<BCSoundEffectWrapper>(loadedSounds, loadFileName), script.getInt(prefix + "-instance-count"), script.getBoolean(prefix + "-loop"));
                // The volume group is looked up by the sound-type string, so it applies to every
                // sound-effect sound.
                BCVolumeGroup gropu = BCGeneralUtil.getValues<BCVolumeGroup>(volumeGroups, type);
                if (gropu != null)
                {
                    result.setVolumeGroup(gropu);
                }
                // Volume, pitch and pan are optional keys.
                if (script.hasKey(prefix + "-volume"))
                {
                    result.setVolume(script.getFloat(prefix + "-volume"));
                }
                if (script.hasKey(prefix + "-pitch"))
                {
                    result.setPitch(script.getFloat(prefix + "-pitch"));
                }
                if (script.hasKey(prefix + "-pan"))
                {
                    result.setVolume(script.getFloat(prefix + "-pan"));
                }

                return result;
            }
            return null;
        }
    }
}
