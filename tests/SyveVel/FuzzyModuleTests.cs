/*
 * Builds a fuzzy module with two goal variables and two crisp inputs, then checks that the goal
 * with the higher centroid follows the rules. The test constructor registers goals first, then
 * inputs, then rule strings that name sets by variable and set name. choose runs fuzzify once,
 * then evaluate and deFuzzify for each goal on the same module.
 */
using Microsoft.Xna.Framework;
using SyveVel.AI.FuzzyLogic;
using SyveVel.AI.FuzzyLogic.Defuzzification;
using SyveVel.AI.FuzzyLogic.FuzzySets;
using Xunit;

namespace SyveVelTests
{
    public class FuzzyModuleTests
    {
        /// <summary>
        /// Input whose crisp value is a settable field, so a test can place it anywhere on its sets
        /// before fuzzify reads it.
        /// </summary>
        class Crisp : BCFuzzyVariable
        {
            public float value;
            public Crisp(string name) : base(name) { }
            public override float getValue() { return value; }
        }

        Crisp health = new Crisp("health"), enemy = new Crisp("enemy");
        BCFuzzyModule module = new BCFuzzyModule();

        public FuzzyModuleTests()
        {
            // As INGoal_FuzzyChooser builds it: goal variables with base confidence 0, then inputs, then rules.
            foreach (string goal in new[] { "attack", "flee" })
            {
                Crisp g = new Crisp(goal);
                g.addSet("undesirable", BCFuzzySetBuilder.createLeftShoulderSet(new Vector2(0, 1), 25, 50));
                g.addSet("desirable", BCFuzzySetBuilder.createTriangularSet(25, new Vector2(50, 1), 75));
                g.addSet("veryDesirable", BCFuzzySetBuilder.createRightShoulderSet(50, new Vector2(75, 1), 100));
                g.setBaseConfidence(0f);
                module.addVariable(g);
            }
            health.addSet("low", BCFuzzySetBuilder.createLeftShoulderSet(new Vector2(0, 1), 30, 60));
            health.addSet("high", BCFuzzySetBuilder.createRightShoulderSet(40, new Vector2(70, 1), 100));
            enemy.addSet("near", BCFuzzySetBuilder.createLeftShoulderSet(new Vector2(0, 1), 10, 30));
            enemy.addSet("far", BCFuzzySetBuilder.createRightShoulderSet(10, new Vector2(30, 1), 100));
            module.addVariable(health);
            module.addVariable(enemy);
            module.addRule("((SET health high) AND (SET enemy near)) THEN attack veryDesirable");
            module.addRule("((SET health low) AND (SET enemy near)) THEN flee veryDesirable");
            module.addRule("((SET health high) OR (SET enemy far)) THEN flee undesirable");
            module.addRule("(NOT (SET enemy near)) THEN attack undesirable");
        }

        /// <summary>
        /// Ties go to flee, since attack must be strictly larger to win.
        /// </summary>
        string choose()
        {
            module.fuzzify();
            module.evaluate("attack");
            float attack = module.deFuzzify("attack", BCCentroidDefuzzification.instance);
            module.evaluate("flee");
            float flee = module.deFuzzify("flee", BCCentroidDefuzzification.instance);
            return attack > flee ? "attack" : "flee";
        }

        [Fact]
        public void ModuleChoosesTheGoalItsRulesFavour()
        {
            // With health 90 and enemy 5 both inputs sit fully in high and near, so the first rule
            // gives attack full veryDesirable while flee only gets undesirable from the third. At
            // health 10 the second rule fires for flee, and no rule gives attack any weight.
            health.value = 90; enemy.value = 5;
            Assert.Equal("attack", choose());
            health.value = 10;
            Assert.Equal("flee", choose());
        }
    }
}
