/*
 * Exposes a group's volume as a single float through getVolume.
 */
namespace SyveVel.Audio
{
    public interface BCVolumeGroup
    {
        float getVolume();
    }
}
