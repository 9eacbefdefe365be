/*
 * Contract for turning a fuzzy variable's memberships over its named sets into one float.
 */
using SyveVel.AI.FuzzyLogic.FuzzySets;
using System.Collections.Generic;

namespace SyveVel.AI.FuzzyLogic.Defuzzification
{
    public interface BCDefuzzificationStrategy
    {
         float defuzzify(BCFuzzyVariable variable, List<string> setKeys, Dictionary<string, BCFuzzySet> variableSets);
    }
}
