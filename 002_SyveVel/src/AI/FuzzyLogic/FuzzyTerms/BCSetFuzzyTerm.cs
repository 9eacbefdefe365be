using System;

namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
    /// <summary>
    /// Resolves "(SET variable set)" into the term for one set of a variable of the module.
    /// </summary>
    public class BCSetFuzzyTermResolver : BCFuzzyTermResolver
    {
        private char[] word = { 'S', 'E', 'T' };

        public override char[] getWord()
        {
            return word;
        }

        /// <summary>
        /// The second expression holds the variable name and the set name, separated by spaces.
        /// </summary>
        public override BCFuzzyTerm createTerm(char[] term, int exp_1_start, int exp_1_end, int exp_2_start, int exp_2_end, BCFuzzyModule module)
        {
            string[] names = new string(term, exp_2_start, exp_2_end - exp_2_start + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length != 2)
            {
                throw new Exception("expression '" + new string(term) + "' has a SET term without a variable and a set name");
            }
            return new BCSetFuzzyTerm(module.getVariable(names[0]), names[1]);
        }
    }

    /// <summary>
    /// The degree of membership of a variable in one of its sets.
    /// </summary>
    public class BCSetFuzzyTerm : BCFuzzyTerm
    {
        public static BCSetFuzzyTermResolver resolver = new BCSetFuzzyTermResolver();

        private BCFuzzyVariable variable;
        private string setName;

        public BCSetFuzzyTerm(BCFuzzyVariable variable, string setName)
        {
            this.variable = variable;
            this.setName = setName;
        }

        public override float getDOM()
        {
            return variable.getDOM(setName);
        }
    }
}
