/*
 * Defuzzifies a variable by averaging each listed set's representativeValue, weighted by the
 * variable's DOM for that key. For example, values 10 and 30 with DOMs 0.5 and 0.25 give (5 + 7.5)
 * / 0.75 ≈ 16.67.
 */
using SyveVel.AI.FuzzyLogic.FuzzySets;
using SyveVel.Util;
using System.Collections.Generic;

namespace SyveVel.AI.FuzzyLogic.Defuzzification
{
    public class BCAverageOfMaximaDefuzzification : BCDefuzzificationStrategy
    {
        /// <summary>
        /// The private constructor leaves this shared field as the only instance.
        /// </summary>
        public static BCAverageOfMaximaDefuzzification instance = new BCAverageOfMaximaDefuzzification();

        private BCAverageOfMaximaDefuzzification()
        {
        }

        /// <summary>
        /// Average of maxima. 
        /// http://en.wikipedia.org/wiki/Average_of_maxima
        /// </summary>
        public float defuzzify(BCFuzzyVariable variable, List<string> setKeys, Dictionary<string,BCFuzzySet> variableSets)
        {
            float den=0, num=0;
            foreach (string key in setKeys)
            {
                den += BCGeneralUtil.getValues(variableSets, key).representativeValue * variable.getDOM(key);
                num += variable.getDOM(key);
            }
            // An empty key list, or all DOMs being zero, makes this 0/0 and returns NaN.
            return den/num;
        }
    }
}
