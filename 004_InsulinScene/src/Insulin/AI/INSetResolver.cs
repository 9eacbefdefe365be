/*
 * Turns one ';'-separated fuzzy set definition into a set on a variable. It offers the parsed
 * fields to the left-wing, triangle and right-wing resolvers in that order. The first resolver
 * that claims the kind adds the set and createSet returns true; if none claims it, nothing is
 * added and the result is false.
 */
using System;

using SyveVel.Util;
using SyveVel.Util.Content;
using SyveVel.AI.FuzzyLogic.FuzzySets;
using SyveVel.AI.FuzzyLogic;
using SyveVel.Environment.Texture.Feeder;

namespace Insulin.AI
{
    public abstract class INSetResolver
    {
        /// <summary>
        /// Order matters only as the try order, because each resolver claims a different kind
        /// string.
        /// </summary>
        private static INSetResolver[] resolvers = new INSetResolver[] {
               INLeftWingSetResolver.instance,
               INTriangleSetResolver.instance,
               INRightWingSetResolver.instance
        };

        public abstract bool resolveSet(BCFuzzyVariable variable, string[] parsed);

        public static bool createSet(BCFuzzyVariable variable, string unparsed)
        {
            // Fields are passed unchanged, so spaces around ';' stay part of the name or kind, and
            // a kind such as " triangle" is claimed by no resolver.
            string[] parsed = unparsed.Split(';');

            for (int i = 0; i < resolvers.Length; ++i)
            {
                if (resolvers[i].resolveSet(variable, parsed))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
