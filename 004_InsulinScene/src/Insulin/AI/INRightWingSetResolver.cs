/*
 * Handles fuzzy set definitions whose second ';'-field is "right-wing". The third field is split
 * on ':' into a float, a vector and a float for the right-shoulder set builder, and the set is
 * added under the name in the first field. Other kinds return false.
 */
using System;

using SyveVel.Util;
using SyveVel.Util.Content;
using SyveVel.AI.FuzzyLogic.FuzzySets;
using SyveVel.AI.FuzzyLogic;

namespace Insulin.AI
{
    public class INRightWingSetResolver : INSetResolver
    {
        public static INRightWingSetResolver instance = new INRightWingSetResolver();

        private INRightWingSetResolver() { }

        public override bool resolveSet(BCFuzzyVariable variable, string[] parsed)
        {
            // The definition needs at least two fields, or this index throws. The comparison is
            // exact and case-sensitive.
            if (parsed[1].Equals("right-wing"))
            {
                // Argument order is float, vector, float, which differs from the left-wing order.
                // A third field with fewer than three parts throws.
                string[] args = parsed[2].Split(':');

                variable.addSet(parsed[0],
                                BCFuzzySetBuilder.createRightShoulderSet(
                                    BCParseUtil.getFloat(args[0]),
                                    BCParseUtil.getVector2(args[1]),
                                    BCParseUtil.getFloat(args[2])));

                return true;
            }

            return false;
        }
    }
}
