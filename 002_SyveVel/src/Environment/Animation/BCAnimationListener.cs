/*
 * Callback invoked with the animation controller that raised an animation event.
 */
using System;

namespace SyveVel.Environment.Animation
{
    public interface BCAnimationListener
    {
        void onAnimationEvent(BCAnimationController controller);
    }
}
