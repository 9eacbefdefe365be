/*
 * Wraps another term and reports the square root of its getDOM value; for inputs between 0 and 1
 * this never lowers the value, so 0.25 becomes 0.5.
 */
using System;

namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
    public class BCFairlyFuzzyTerm : BCFuzzyTerm
    {

        public static BCFairlyFuzzyTermResolver resolver = new BCFairlyFuzzyTermResolver();

        private BCFuzzyTerm term;

        public BCFairlyFuzzyTerm(BCFuzzyTerm term)
        {
            this.term = term;
        }

        public override float getDOM()
        {
            return (float)Math.Sqrt(term.getDOM());
        }
    }
}
