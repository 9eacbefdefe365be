/*
 * Queues a one-off transition animation followed by a recurrent one on a controller.
 * setNextAnimation accepts a new pair only when no request is pending. Each later animation event
 * first adds the transition, then the recurrent animation, which reopens the listener for
 * requests. Both methods lock on the instance.
 */
using System;

namespace SyveVel.Environment.Animation
{
	public class BCAddSequenceListener : BCAnimationListener
	{
		bool onTransition = false;
		BCAnimationBase transition = null, recurrent = null;
		
		public BCAddSequenceListener()
		{
		}
		
		public bool setNextAnimation(BCAnimationBase transition, BCAnimationBase recurrent)
		{
			lock(this) {
				if (!onTransition) {
					onTransition = true;
					this.transition = transition;
					this.recurrent = recurrent;
					return true;
				}
				return false;
			}
		}
		
		public void onAnimationEvent(BCAnimationController controller)
		{
			lock(this) {
				if (transition!=null) {
					controller.addSingle(transition, this, 0);
					transition = null;
				} else {
					// recurrent is not cleared, so every later event re-adds it until a new pair
					// is set.
					controller.addSingle(recurrent, this, 0);
					onTransition = false;
				}
			}
		}
	}
}
