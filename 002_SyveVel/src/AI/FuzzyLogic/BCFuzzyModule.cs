using System;
using System.Collections.Generic;
using SyveVel.AI.FuzzyLogic.FuzzyTerms;
using SyveVel.AI.FuzzyLogic.Defuzzification;
using SyveVel.Util;

namespace SyveVel.AI.FuzzyLogic
{
    /// <summary>
    /// Holds named fuzzy variables and the rules that link them. A rule is written
    /// "antecedent THEN variable set", e.g. "((SET health low) AND (SET enemy near)) THEN flee desirable";
    /// the rules of one consequent variable are evaluated together.
    /// </summary>
    public class BCFuzzyModule
    {
        private const string THEN = " THEN ";

        private Dictionary<string, BCFuzzyVariable> variables = new Dictionary<string, BCFuzzyVariable>();
        private List<BCFuzzyVariable> variableList = new List<BCFuzzyVariable>();
        private Dictionary<string, List<BCFuzzyRule>> rules = new Dictionary<string, List<BCFuzzyRule>>();

        /// <summary>
        /// Variables are known by their name; adding a duplicate name throws from the dictionary.
        /// </summary>
        public void addVariable(BCFuzzyVariable variable)
        {
            variables.Add(variable.name, variable);
            variableList.Add(variable);
        }

        public BCFuzzyVariable getVariable(string name)
        {
            if (!variables.ContainsKey(name))
            {
                throw new Exception("Fuzzy module doesn't contain a fuzzy variable " + name);
            }
            return BCGeneralUtil.getValues<BCFuzzyVariable>(variables, name);
        }

        /// <summary>
        /// Parses the rule; every variable it names must already be added.
        /// </summary>
        public void addRule(string rule)
        {
            int thenIndex = rule.LastIndexOf(THEN);
            if (thenIndex < 0)
            {
                throw new Exception("fuzzy rule '" + rule + "' has no" + THEN + "part");
            }
            string[] consequent = rule.Substring(thenIndex + THEN.Length).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (consequent.Length != 2)
            {
                throw new Exception("fuzzy rule '" + rule + "' must end with a variable and one of its sets");
            }
            BCFuzzyTerm antecedent = BCFuzzyTermResolver.getTerm(rule.Substring(0, thenIndex), this);

            List<BCFuzzyRule> variableRules = BCGeneralUtil.getValues<List<BCFuzzyRule>>(rules, consequent[0]);
            if (variableRules == null)
            {
                variableRules = new List<BCFuzzyRule>();
                rules.Add(consequent[0], variableRules);
            }
            variableRules.Add(new BCFuzzyRule(antecedent, getVariable(consequent[0]), consequent[1]));
        }

        /// <summary>
        /// Fuzzifies every variable from its current value (or its base confidence).
        /// </summary>
        public void fuzzify()
        {
            for (int i = 0; i < variableList.Count; i++)
            {
                variableList[i].fuzzify();
            }
        }

        /// <summary>
        /// Zeroes the variable's sets and then ORs into them the rules that have it as consequent.
        /// </summary>
        public void evaluate(string variableName)
        {
            BCFuzzyVariable variable = getVariable(variableName);
            variable.reset();
            List<BCFuzzyRule> variableRules = BCGeneralUtil.getValues<List<BCFuzzyRule>>(rules, variableName);
            if (variableRules != null)
            {
                for (int i = 0; i < variableRules.Count; i++)
                {
                    variableRules[i].calculate();
                }
            }
        }

        public float deFuzzify(string variableName, BCDefuzzificationStrategy strategy)
        {
            return getVariable(variableName).defuzzify(strategy);
        }
    }
}
