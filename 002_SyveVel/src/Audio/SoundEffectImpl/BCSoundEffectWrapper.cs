using Microsoft.Xna.Framework.Audio;
using SyveVel.Util.FileSystem;

namespace SyveVel.Audio.SoundEffectImpl {
    /// <summary>
    /// Holds a SoundEffect loaded through the file system; the effect is named after its file, as
    /// the sounds built on it are keyed by that name.
    /// </summary>
    public class BCSoundEffectWrapper {
        private SoundEffect soundEffect;

        public BCSoundEffectWrapper(string fileName) {
            soundEffect = BCFileSystem.instance.Load<SoundEffect>(fileName);
            soundEffect.Name = fileName;
        }

        public SoundEffect getSoundEffect() {
            return soundEffect;
        }
    }
}
