/*
 * Reports VERY as its keyword and builds the hedge around the term parsed from the second
 * expression range; the first range is ignored.
 */
namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
	public class BCVeryFuzzyTermResolver : BCFuzzyTermResolver
	{
		private char[] word = { 'V', 'E', 'R', 'Y' };

		public override char[] getWord()
		{
			return word;
		}

		public override BCFuzzyTerm createTerm(char[] term, int exp_1_start, int exp_1_end, int exp_2_start, int exp_2_end, BCFuzzyModule module)
		{
			return new BCVeryFuzzyTerm(getTerm(term, exp_2_start, exp_2_end, module));
		}
	}
}
