using System;

namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
//  An AND operator that returns the minimum DOM of the sets it is operating on
//  (and that's operating correctly for overloaded sets)  
	public class BCAndFuzzyTermResolver : BCFuzzyTermResolver
	{
		private char[] word = new char[]{ 'A', 'N', 'D' };

		public override char[] getWord ()
		{
			return word;
		}

		public override BCFuzzyTerm createTerm (char[] term, int exp_1_start, int exp_1_end, int exp_2_start, int exp_2_end, BCFuzzyModule module)
		{
			return new BCAndFuzzyTerm (BCFuzzyTermResolver.getTerm (term, exp_1_start, exp_1_end, module),
                                       BCFuzzyTermResolver.getTerm (term, exp_2_start, exp_2_end, module));
		}
	}

	public class BCAndFuzzyTerm : BCFuzzyTerm
	{
		public BCFuzzyTerm termA;

		public BCFuzzyTerm termB;

		public static BCAndFuzzyTermResolver resolver = new BCAndFuzzyTermResolver ();

		public BCAndFuzzyTerm (BCFuzzyTerm termA, BCFuzzyTerm termB)
		{
			this.termA = termA;
			this.termB = termB;
		}

		/// <summary>
		/// Short-circuits: when the first term's DOM is zero or below, the second term is never
		/// evaluated.
		/// </summary>
		public override float getDOM ()
		{
			float domA = termA.getDOM ();
			if (domA <= 0)
				return 0;
			return Math.Min (domA, termB.getDOM ());
		}
	}
}
