using SyveVel.Script;
using System;
using Insulin.Scene.Util;
using Insulin.Scene.Conditions.EffectBuilding;

namespace Insulin.Scene.Conditions.ConcreteConditions.Neutral
{
    /// <summary>
    /// A "none" display condition, sort of a placeholder display condition.
    /// gives no conditioned effect builders and draws no shadows.
    /// </summary>
    /// <typeparam name="D"></typeparam>
    public class INNeutralDisplayCondition<D> : INDisplayCondition<D>
    {
        /// <summary>
        /// Conditions of the neutral kind give no ambient builder and draw no shadows, even when
        /// the script configures them.
        /// </summary>
        public const String NAME = "neutral"; 
        private INNeutralEffectBuilder<D> neutralBuilder = new INNeutralEffectBuilder<D>();

        public INNeutralDisplayCondition(INScene<D> scene, string name, 
            BCPropertyScript script)
            : base(scene, name, script)
        {
        }

        public override INEffectBuilder<D> getConditionedEffectBuilder(string name, BCPropertyScript builderScript)
        {
            // Overrides the base so that even a configured ambient builder is never returned.
            return null;
        }

        public override void syncInit()
        {
        }

        public override void drawShadows(INDataSet<D> dataSet)
        {

        }
    }
}
