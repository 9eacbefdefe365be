/*
 * For group 203 only, treats the condition as a direct-light condition and takes its light
 * drawer's coordinate generator. It looks up that generator's function named by
 * "shadow-coords-direct-function" and adds an effect whose locator holds the same drawer.
 */
using Insulin.Scene.Conditions.ConcreteConditions.DirectLight;
using SyveVel.Effects;
using SyveVel.Script;
using System.Collections.Generic;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
    public class INDirectShadowCoordsBuilder<D> : INEffectBuilder<D> {

        public const string NAME = "directShadowCoords";

        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
            if (group == 203)  {
                // A condition of another type throws InvalidCastException here; a null condition
                // passes the cast and fails on the next line.
                INDirectLightCondition<D> lightCond = (INDirectLightCondition<D>) condition;
                INConcreteEffect<D> setter = new INConcreteEffect<D>(lightCond.getLightDrawer().getCoordsGenerator().getFunction(script.getString("shadow-coords-direct-function")), new INDirectShadowCoordsLocator<D>(lightCond.getLightDrawer()));
                concreteEffects.Add(setter);
            }
        }
    }
}
