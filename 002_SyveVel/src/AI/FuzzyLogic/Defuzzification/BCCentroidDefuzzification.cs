/*
 * Computes a crisp value as the weighted average of each listed set's center, weighting each
 * center by the second value that set's getCenterOfMass returns for the variable's degree of
 * membership in that key.
 */
namespace SyveVel.AI.FuzzyLogic.Defuzzification
{
	using System.Collections.Generic;
	
	using SyveVel.AI.FuzzyLogic;
	using SyveVel.AI.FuzzyLogic.FuzzySets;
	using SyveVel.Util;
	
	public class BCCentroidDefuzzification : BCDefuzzificationStrategy
	{
		private BCCentroidDefuzzification()
		{ }
		
		public static BCCentroidDefuzzification instance = new BCCentroidDefuzzification();
		
		public float defuzzify(BCFuzzyVariable variable, List<string> setKeys, Dictionary<string, BCFuzzySet> variableSets)
		{
			float sum = 0;
			float temp = 0;
			float center = 0;
				
			float result = 0;
				
			foreach(string key in setKeys)
			{
				BCFuzzySet set = BCGeneralUtil.getValues(variableSets, key);
				
				float dom = variable.getDOM(key);
				set.getCenterOfMass(dom, out center, out temp);
				
				sum += center * temp;
				result += temp;
			}
			
			// An empty setKeys or weights that are all zero make this 0/0, which yields NaN.
			sum /= result;
			
			return sum;
		}
	}
}
