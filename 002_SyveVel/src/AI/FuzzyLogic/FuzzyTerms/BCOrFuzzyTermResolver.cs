/*
 * Recognises the keyword OR and builds a BCOrFuzzyTerm from the two sub-expression ranges of the
 * character array, turning each range into a term through getTerm.
 */
namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
	/// <summary>
	/// El procesador de OR fuzzy terms
	/// </summary>
	public class BCOrFuzzyTermResolver : BCFuzzyTermResolver
	{
		private char[] word = new char[]{ 'O','R'};
		
		public override char[] getWord()
		{ return word; }
		
		public override BCFuzzyTerm createTerm(char[] term, int exp_1_start, int exp_1_end, 
			int exp_2_start, int exp_2_end, BCFuzzyModule module)
		{ return new BCOrFuzzyTerm(getTerm(term, exp_1_start, exp_1_end, module), getTerm(term, exp_2_start, exp_2_end, module)); }
	}
}
