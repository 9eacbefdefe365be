/*
 * Holds one fixed volume level for a volume group.
 */
namespace SyveVel.Audio
{
    public class BCConstantVolumeGroup : BCVolumeGroup
    {
        private float volume;
        public BCConstantVolumeGroup(float volume)
        {
            this.volume = volume;
        }

        /// <summary>
        /// Clamps to 0..1, so 1.5 becomes 1 and -0.2 becomes 0; the constructor stores its value
        /// unclamped.
        /// </summary>
        public void setVolume(float volume)
        {
            if (volume > 1)
            {
                volume = 1;
            }
            if (volume < 0)
            {
                volume = 0;
            }
            this.volume = volume;
        }

        public float getVolume()
        {
            return volume;
        }
    }
}
