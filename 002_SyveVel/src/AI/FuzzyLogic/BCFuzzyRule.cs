/*
 * Evaluates one rule: calculate reads the antecedent term's getDOM value and passes it, together
 * with consequentName, to consequentVariable.orWithValue, so the rule's whole effect lands in that
 * variable.
 */
using SyveVel.AI.FuzzyLogic.FuzzyTerms;

namespace SyveVel.AI.FuzzyLogic
{
    public class BCFuzzyRule
    {

        private BCFuzzyTerm antecedent;
        private BCFuzzyVariable consequentVariable;
        private string consequentName;

        public BCFuzzyRule(BCFuzzyTerm antecedent, BCFuzzyVariable consequentVariable, string consequentName)
        {
            this.antecedent = antecedent;
            this.consequentVariable = consequentVariable;
            this.consequentName = consequentName;
        }

        public void calculate()
        {
            this.consequentVariable.orWithValue(consequentName, antecedent.getDOM());
        }
    }
}
