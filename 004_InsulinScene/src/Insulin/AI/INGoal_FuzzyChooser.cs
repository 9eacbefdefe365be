/*
 * Goal composite that picks one subgoal by fuzzy logic. The constructor reads everything from a
 * property script keyed by the chooser's name: the goals, the goals to evaluate, the variables and
 * the rules. It builds a fuzzy module and a goal table once from that data. Each activation
 * fuzzifies the module and defuzzifies one consequent variable per evaluated goal. It then pushes
 * the highest-scoring goal, or the default goal, as a subgoal. process re-runs this whenever the
 * subgoal has become inactive, failed or completed.
 */
using System; 

using System.Collections.Generic;

using Microsoft.Xna.Framework;

using SyveVel.AI.FuzzyLogic;
using SyveVel.AI.FuzzyLogic.Defuzzification;
using SyveVel.AI.Goal;
using SyveVel.Script;
using SyveVel.AI.FSM;

using SyveVel.Common;
using SyveVel.Util;

namespace Insulin.AI
{
    public class INGoal_FuzzyChooser : BCGoalComposite
    {
        private String name;
        private Object owner;

        private BCDefuzzificationStrategy defuzzificationStrategy;

        private BCGoal defaultGoal;

        private Dictionary<String, BCGoal> allGoals = new Dictionary<String, BCGoal>();

        private List<BCPair<String, BCGoal>> goalsToEvaluate = new List<BCPair<String, BCGoal>>();
        
        private BCFuzzyModule module = new BCFuzzyModule();

        public INGoal_FuzzyChooser(String name, Object owner, INGoalResolver goalResolver, INVariableResolver variableResolver, INDefuzzificationStrategyResolver defuzzificationResolver, BCPropertyScript script, int expectedGoalCount) : base(owner, expectedGoalCount)
        {
            this.name = name;
            this.owner = owner;

            /*
             * all structures are static -> build it
             */

            this.defuzzificationStrategy = defuzzificationResolver.getStrategy(script.getString(name + "-defuzzification-strategy"));

            // Both lists are '|'-separated goal names. Each name also keys its own "-type" and
            // "-script" entries.
            String[] allGoalNames = script.getString(name + "-goals").Split('|');
            String[] goalsTaggedToEvaluate = script.getString(name + "-goals-to-evaluate").Split('|');

            // The order matters: goals must exist before consequent variables are made for them.
            // Variables must exist before the rules that refer to them are added.
            resolveGoals(allGoalNames, goalResolver, script, false);
            resolveGoals(goalsTaggedToEvaluate, goalResolver, script, true);
            createGoalVariables(goalsTaggedToEvaluate, variableResolver, script);
            resolveVariables(variableResolver, script);
            resolveRules(script);
        }

        /// <summary>
        /// Each name becomes a goal and is added to allGoals. Since Dictionary.Add throws on a
        /// duplicate key, no name may appear twice across the two lists. If evaluate is true, the
        /// goal is also queued for scoring.
        /// </summary>
        private void resolveGoals(String[] goalNames, INGoalResolver goalResolver, BCPropertyScript script, bool evaluate)
        {
            String defaultGoalName = script.getString(name + "-default-goal");

            for (int i = 0; i < goalNames.Length; i++)
            {
                BCGoal goal = goalResolver.createGoal(owner, script.getString(goalNames[i] + "-type"), new BCPropertyScript(script.getString(goalNames[i] + "-script")));

                // The default goal is taken from whichever list holds the name. If the name
                // matches nowhere, defaultGoal stays null.
                if (goalNames[i].Equals(defaultGoalName))
                {
                    defaultGoal = goal;
                }

                allGoals.Add(goalNames[i], goal);

                if (evaluate)
                {
                    goalsToEvaluate.Add(new BCPair<String, BCGoal>(goalNames[i], goal));
                }
            }
        }

        /// <summary>
        /// Each evaluated goal gets a consequent fuzzy variable named after it, so deFuzzify can be
        /// called by goal name. All these variables share one type and one set of parameters.
        /// </summary>
        private void createGoalVariables(String[] goalNames, INVariableResolver variableResolver, BCPropertyScript script)
        {

            String goalConsequentVariableType = script.getString(name + "-goals-consequent-variable-type");
            String goalConsequentVariableParameters = script.getString(name + "-goals-consequent-variable-parameters");

            for (int i = 0; i < goalNames.Length; i++)
            {
                BCFuzzyVariable var = variableResolver.createVariable(goalConsequentVariableType, goalNames[i], goalConsequentVariableParameters);
                // Confidence starts at zero, so a goal that no rule fires for defuzzifies from a
                // zero base.
                var.setBaseConfidence(0f);
                module.addVariable(var);
            }
        }

        private void resolveVariables(INVariableResolver variableResolver, BCPropertyScript script)
        {
            String[] allVariableNames = script.getString(name + "-variables").Split('|');

            for (int i = 0; i < allVariableNames.Length; i++)
            {
                module.addVariable(variableResolver.createVariable(
                    script.getString(allVariableNames[i] + "-type"),
                    allVariableNames[i],
                    script.getString(allVariableNames[i] + "-parameters")
                ));
            }
        }

        /// <summary>
        /// Each rule name is a script key whose value is the rule text itself.
        /// </summary>
        private void resolveRules(BCPropertyScript script)
        {
            String[] allRuleNames = script.getString(name + "-rules").Split('|');

            for (int i = 0; i < allRuleNames.Length; i++)
            {
                module.addRule(script.getString(allRuleNames[i]));
            }
        }

        /// <summary>
        /// The winner is picked with a strict greater-than, so a tie keeps the earlier goal. Scores
        /// 0.2, 0.7, 0.7 select the second goal. If no score is above zero, bestGoalValue stays 0
        /// and the default goal is used.
        /// </summary>
        public override void activate(GameTime time)
        {
            module.fuzzify();

            BCGoal bestGoal = null;
            float bestGoalValue = 0f;
            float goalValue;

            for (int i = 0; i < goalsToEvaluate.Count; i++)
            {
                // evaluate runs before deFuzzify for each goal, so the goal's consequent holds
                // fresh rule output.
                module.evaluate(goalsToEvaluate[i].a);
                goalValue = module.deFuzzify(goalsToEvaluate[i].a, defuzzificationStrategy);

                if (goalValue > bestGoalValue)
                {
                    bestGoalValue = goalValue;
                    bestGoal = goalsToEvaluate[i].b;
                }
            }

            if(bestGoalValue == 0)
            {
                addSubgoalBottom(defaultGoal, time);
            }
            else
            {
                addSubgoalBottom(bestGoal, time);
            }

            status = BCGoalStatus.ACTIVE;
        }

        /// <summary>
        /// Invalid goals are pruned first. The three reactivation checks then run before any
        /// subgoal is processed.
        /// </summary>
        public override int process(GameTime time)
        {
            removeInvalidGoals(time);

            activateIfInactive(time);
            reactivateIfFailed(time);
            reactivateIfCompleted(time);

            status = processAllSubgoals(time);
            return status;
        }

        public override void terminate(GameTime time)
        {
        }

        public override bool handleMessage(GameTime time, BCTelegram telegram)
        {
            return false;
        }

        /// <summary>
        /// Clears every subgoal and picks again from scratch.
        /// </summary>
        public override void reset(GameTime time)
        {
            removeAllSubgoals(time);
            activate(time);
        }

        /// <summary>
        /// Looks up any resolved goal by name, whether or not it is evaluated.
        /// </summary>
        public BCGoal getGoal(String name)
        {
            return BCGeneralUtil.getValues(allGoals, name);
        }
    }
}
