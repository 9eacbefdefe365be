
/*
 * Fuzzy NOT: the resolver matches the word NOT and wraps the operand parsed from the second
 * expression span. The resulting term's DOM is one minus the operand's DOM.
 */
namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
    public class BCNotFuzzyTermResolver : BCFuzzyTermResolver
    {
        private char[] word = {'N','O','T'};

        public override char[] getWord()
        {
            return word;
        }

        public override BCFuzzyTerm createTerm(char[] term, int exp_1_start, int exp_1_end,int exp_2_start, int exp_2_end, BCFuzzyModule module)
        {
 	        // Only the second span is parsed, because NOT takes one operand.
 	        return new BCNotFuzzyTerm(getTerm(term, exp_2_start, exp_2_end,module));
        }
    }

    public class BCNotFuzzyTerm : BCFuzzyTerm
    {
        public static BCNotFuzzyTermResolver resolver = new BCNotFuzzyTermResolver();

        private BCFuzzyTerm term;
        public BCNotFuzzyTerm(BCFuzzyTerm term)
        {
            this.term = term;
        }

        public override float getDOM()
        {
            // For example, an operand DOM of 0.3 gives 0.7.
            return 1-term.getDOM();
        }
    }
}
