/*
 * Handles fuzzy set definitions whose second ';'-field is "left-wing". The third field is split on
 * ':' into a vector and two floats for the left-shoulder set builder, and the set is added to the
 * variable under the name in the first field. Any other kind returns false so the next resolver
 * can try.
 */
using System;

using SyveVel.Util;
using SyveVel.Util.Content;
using SyveVel.AI.FuzzyLogic.FuzzySets;
using SyveVel.AI.FuzzyLogic;

namespace Insulin.AI
{
    public class INLeftWingSetResolver : INSetResolver
    {
        public static INLeftWingSetResolver instance = new INLeftWingSetResolver();

        private INLeftWingSetResolver() { }

        public override bool resolveSet(BCFuzzyVariable variable, string[] parsed)
        {
            // The definition needs at least two fields, or this index throws. The comparison is
            // exact and case-sensitive.
            if (parsed[1].Equals("left-wing"))
            {
                // Argument order is vector, float, float. A third field with fewer than three
                // ':'-parts throws when indexed.
                string[] args = parsed[2].Split(':');

                variable.addSet(parsed[0],
                                BCFuzzySetBuilder.createLeftShoulderSet(
                                    BCParseUtil.getVector2(args[0]),
                                    BCParseUtil.getFloat(args[1]),
                                    BCParseUtil.getFloat(args[2])));

                return true;
            }

            return false;
        }
    }
}
