/*
 * Plays one animation from the first time a pose is requested. The first getCurrentPose call fixes
 * the start time and sets the end time to the animation's duration minus startOffset after it.
 * Later calls return the pose at the elapsed time plus startOffset, or null once the end time has
 * passed. A fixedTime other than -1 freezes playback at that offset for fixedTimeUseCount calls,
 * after which null is returned.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Environment.Animation.Control{
	public  class BCControledAnimation{
		
		public BCAnimationBase mainAnimation = null;
		public double fixedTime = -1;
		public double endTime = -1;
		public BCAnimationListener onRemoval = null;
	
		/// <summary>
		/// -2 means playback has not started; the first getCurrentPose call replaces it with the
		/// game time.
		/// </summary>
		private double beginTime = -2;
		public double startOffset = 0;

		public int fixedTimeUseCount = -1;

		public void reset(){
			mainAnimation = null;
			onRemoval = null;

			beginTime = -2;
			startOffset = 0;

			fixedTime = -1;
			endTime = -1;
		}

		public BCBonePose getCurrentPose(double gameTime){
			if(beginTime == -2){
				beginTime = gameTime;
				// For example, beginTime 10, duration 5 and startOffset 1 give an endTime of 14,
				// so poses run from offset 1 to 5.
				endTime = beginTime + mainAnimation.duration - startOffset;
			}
			
			if(fixedTime != -1){
				if(fixedTimeUseCount <= 0){
					return null;
				}

				gameTime = beginTime + fixedTime;

				fixedTimeUseCount--;
			}

			double runningTime = gameTime - beginTime;

			if(endTime != -1 && gameTime > endTime){
				return null;
			}else{
				BCBonePose pose = mainAnimation.getMatchingPose(runningTime+startOffset);

				return pose;
			}
		}

		private void printPoseData(string animation, BCBonePose pose){
			SyveVel.Debug.BCLogger.instance.debug.printlnd("animation: "+animation);

			SyveVel.Util.BCFetchedArray<float> deviations = pose.getDeviations();

			printLine(deviations,0,10);
			printLine(deviations,10,10);
			printLine(deviations,20,10);
		}

		private void printLine(SyveVel.Util.BCFetchedArray<float> deviations, int start, int count){
			string toPrint = "[";

			for(int i = start; i < start+count; i++){
				if(i < deviations.Length-1){
					toPrint += ", "+deviations[i];
				}else if(i < deviations.Length){
					toPrint += ", "+deviations[i]+"]";
				}
			}

			SyveVel.Debug.BCLogger.instance.debug.printlnd("{"+start+" -> "+(start+count)+"} "+toPrint);
		}
	}
}
