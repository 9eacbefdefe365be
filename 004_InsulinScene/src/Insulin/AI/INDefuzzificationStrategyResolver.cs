/*
 * Maps a defuzzification name to the matching strategy singleton: "mean-of-maximum", "centroid" or
 * "average-of-maxima"; any other name gives null. The method is virtual, so subclasses can add
 * names.
 */
using System;

using SyveVel.AI.FuzzyLogic.Defuzzification;

namespace Insulin.AI
{
    public class INDefuzzificationStrategyResolver
    {
        public virtual BCDefuzzificationStrategy getStrategy(String name)
        {
            if (name.Equals("mean-of-maximum")) {
                return BCMeanOfMaximumDefuzzification.instance;
            }
            if (name.Equals("centroid")) {
                return BCCentroidDefuzzification.instance;
            }
            if (name.Equals("average-of-maxima")) {
                return BCAverageOfMaximaDefuzzification.instance;
            }
            return null;
        }
    }
}
