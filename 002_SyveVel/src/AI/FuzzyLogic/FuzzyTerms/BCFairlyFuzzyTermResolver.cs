/*
 * Adds the word FAIRLY to the expression parser: createTerm parses only the text after the word
 * and wraps the resulting term in a square-root term.
 */
namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
    public class BCFairlyFuzzyTermResolver : BCFuzzyTermResolver
    {
        private char[] word = new char[]{'F','A','I','R','L','Y'};

        public override char[] getWord()
        {
            return word;
        }

        public override BCFuzzyTerm createTerm(char[] term, int exp_1_start, int exp_1_end, int exp_2_start, int exp_2_end, BCFuzzyModule module)
        {
            return new BCFairlyFuzzyTerm(getTerm(term, exp_2_start, exp_2_end, module));
        }
    }
}
