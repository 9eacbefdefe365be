/*
 * Adds one depth-store effect to group 600, using a feeder given at construction. The script value
 * read under the configured parameter name selects the feeder's function. Every effect built by
 * one builder shares a single locator.
 */
using System.Collections.Generic;

using SyveVel.Script;
using SyveVel.Environment.Light.Shadows.Coords.Projection;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INDepthStoreBuilder<D> : INEffectBuilder<D>
    {
        public const string NAME = "depthStore";

        private BCDepthStoreFeeder depthStoreFeeder;
        private INDepthStoreLocator<D> depthStoreLocator;
        private string functionParameterName;

        public INDepthStoreBuilder(BCDepthStoreFeeder depthStoreFeeder,
                                   string functionParameterName)
        {
            this.depthStoreFeeder = depthStoreFeeder;
            this.depthStoreLocator = new INDepthStoreLocator<D>(depthStoreFeeder);
            this.functionParameterName = functionParameterName;
        }

        public void addConcreteEffects(BCPropertyScript script, int group,
            List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            // Other groups add nothing.
            if (600 == group)
            {
                // functionParameterName is the script key to read, not the function name. The
                // string stored under that key picks the function.
                INConcreteEffect<D> concreteEffect = new INConcreteEffect<D>(
                    depthStoreFeeder.getFunction(script.getString(functionParameterName)),
                    depthStoreLocator);

                concreteEffects.Add(concreteEffect);
            }
        }
    }
}
