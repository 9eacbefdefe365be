/*
 * Abstracts where an XNA AudioListener comes from, returning it on demand.
 */
using Microsoft.Xna.Framework.Audio;

namespace SyveVel.Audio
{
    public interface BCListenerResolver
    {
        AudioListener getListener();
    }

}
