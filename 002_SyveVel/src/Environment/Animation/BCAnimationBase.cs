/*
 * Picks the stored bone pose whose time is nearest to a requested time, using a recursive binary
 * search over poses, which has to be sorted by ascending time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Common;

namespace SyveVel.Environment.Animation
{
    public class BCAnimationBase
    {
        public BCAnimationSetBase animationSet;
        public string name;
        public double duration;

        public List<BCBonePose> poses = new List<BCBonePose>();

        public BCAnimationBase()
        {}

        public BCBonePose getMatchingPose(double time)
        {
            // Wraps the time into one cycle. A negative input stays negative under %, and an empty
            // poses list throws at poses[0].
            time = time % duration;

            return getMatchingPose(time, 0, poses.Count);
        }

        private BCBonePose getMatchingPose(double time, int start, int end)
        {
            if (time < 0.0)
            {
                //-1/30 represents just after the "end" of the first animation frame
                //(because we assume a fps of 30)
                //so if we find this time, we can assume the correct index of this frame is 0
                return poses[0];
            }
            else if (start >= end - 1)
            {
                return poses[start];
            }
            // Example with poses at 0, 1/30, 2/30 and 3/30 and a time of 0.04: middle is 2, and
            // pair 2..3 does not bracket the time but pair 1..2 does. Pose 1 is 0.0067 away
            // against 0.0267, so pose 1 wins. Equal distances pick the later pose.
            int middle = (start + end) / 2;

            if (between(time, poses, middle, middle + 1))
            {
                double diffTime1 = Math.Abs(poses[middle].getTime() - time);
                double diffTime2 = Math.Abs(poses[middle + 1].getTime() - time);

                if (diffTime1 < diffTime2)
                {
                    return poses[middle];
                }
                else
                {
                    return poses[middle + 1];
                }
            }
            else if (between(time, poses, middle - 1, middle))
            {
                double diffTime1 = Math.Abs(poses[middle - 1].getTime() - time);
                double diffTime2 = Math.Abs(poses[middle].getTime() - time);

                if (diffTime1 < diffTime2)
                {
                    return poses[middle - 1];
                }
                else
                {
                    return poses[middle];
                }
            }
            else
            {
                // Neither neighbouring pair brackets the time, so the search goes on in the half
                // that can hold it, keeping middle in the upper half.
                if (poses[middle].getTime() < time)
                {
                    return getMatchingPose(time, middle, end);
                }
                else
                {
                    return getMatchingPose(time, start, middle);
                }
            }
        }

        /// <summary>
        /// An out-of-range pair counts as not bracketing. The times are compared as floats.
        /// </summary>
        private static bool between(double time, List<BCBonePose> poses, int start, int end)
        {
            if (start < 0 || end > (poses.Count - 1))
            {
                return false;
            }

            if (BCMathUtil.gte((float)time, (float)poses[start].getTime()) && BCMathUtil.lwe((float)time, (float)poses[end].getTime()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
