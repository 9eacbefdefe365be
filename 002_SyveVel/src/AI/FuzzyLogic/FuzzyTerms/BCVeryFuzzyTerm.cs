/*
 * Applies the VERY hedge by squaring the wrapped term's degree, so 0.5 becomes 0.25 while 0 and 1
 * stay the same.
 */
namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
	public class BCVeryFuzzyTerm : BCFuzzyTerm
	{
		public static BCVeryFuzzyTermResolver resolver = new BCVeryFuzzyTermResolver();
		private BCFuzzyTerm term;

		public BCVeryFuzzyTerm(BCFuzzyTerm term)
		{
			this.term = term;
		}

		public override float getDOM()
		{
			float dom = term.getDOM();
			return dom * dom;
		}
	}
}
