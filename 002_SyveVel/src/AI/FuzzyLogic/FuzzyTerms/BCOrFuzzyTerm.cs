/*
 * A fuzzy OR term whose degree of membership is the larger of its two sub-terms' degrees.
 */
namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
	using System;
	
	using SyveVel.AI.FuzzyLogic;
	
	/// <summary>
	/// La representación OR de fuzzy terms
	/// </summary>
	public class BCOrFuzzyTerm : BCFuzzyTerm
	{
		public BCFuzzyTerm termA;
		public BCFuzzyTerm termB;
		
		public BCOrFuzzyTerm(BCFuzzyTerm termA, BCFuzzyTerm termB)
		{
			this.termA = termA;
			this.termB = termB;
		}
		
        public static BCOrFuzzyTermResolver resolver = new BCOrFuzzyTermResolver();
		
		public override float getDOM()
		{
			float und = termA.getDOM();
			// A degree of 1 or more returns 1 without evaluating termB at all.
			if(und >= 1)
				return 1;
			else
				return Math.Max(und, termB.getDOM());
		}
	}
}
