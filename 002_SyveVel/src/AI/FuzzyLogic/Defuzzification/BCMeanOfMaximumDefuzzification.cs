/*
 * Turns a fuzzy variable into a crisp value by returning the representative value of whichever set
 * scores the highest degree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.AI.FuzzyLogic.FuzzySets;
using SyveVel.Util;

namespace SyveVel.AI.FuzzyLogic.Defuzzification
{
	public class BCMeanOfMaximumDefuzzification : BCDefuzzificationStrategy
	{
		public static BCMeanOfMaximumDefuzzification instance = new BCMeanOfMaximumDefuzzification();

		private BCMeanOfMaximumDefuzzification() {}

		public float defuzzify(BCFuzzyVariable variable, List<string> setKeys, Dictionary<string, BCFuzzySet> variableSets)
		{
			// Returns 0 when setKeys is empty.
			float bestValue = 0;
			float highestDOM = Single.NegativeInfinity;
			foreach (string key in setKeys)
			{
				//use the mom
				float center = BCGeneralUtil.getValues(variableSets, key).representativeValue;
				// The score is the lower of the variable's membership in the set and the set's own
				// membership at its centre. On a tie, the earlier key keeps its place.
				float dom = Math.Min(variable.getDOM(key), BCGeneralUtil.getValues(variableSets, key).getDOM(center));
				if (dom > highestDOM)
				{
					bestValue = center;
					highestDOM = dom;
				}
			}
			return bestValue;
		}
	}
}
