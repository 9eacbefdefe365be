/*
 * Sets up point-light shadow coordinates for effects in group 203. The builder reads the light
 * counts, a shadow mask texture and a sampler from the condition script once. addConcreteEffects
 * then picks a shader function from each effect's script and pairs it with a locator. Each
 * locateFeederData call creates a fresh point projection generator with those counts and that
 * mask. It attaches a static updater only when the configured updater type is "static".
 */
using System.Collections.Generic;
using System;

using Insulin.Scene.Conditions.EffectBuilding;

using SyveVel.Script;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Environment.Light.Shadows.Coords.Projection;

using Microsoft.Xna.Framework.Graphics;

namespace Insulin.Scene.Conditions.ConcreteConditions.PointLight.Builders
{
    public class INPointShadowCoordsLocator<D> : INFeederLocator<D>
    {
        private int simultaneousLightsObject;
        private int simultaneousLightsPixel;
        private Texture2D shadowMask;
        private BCSampler shadowMaskSampler;
        private String updaterType;
        private INPointLightCondition<D> condition;

        public INPointShadowCoordsLocator(int simultaneousLightsObject, 
                                               int simultaneousLightsPixel,
                                               Texture2D shadowMask,
                                               BCSampler shadowMaskSampler,
                                               String updaterType,
                                               INPointLightCondition<D> condition)
        {
            this.simultaneousLightsObject = simultaneousLightsObject;
            this.simultaneousLightsPixel = simultaneousLightsPixel;
            this.shadowMask = shadowMask;
            this.shadowMaskSampler = shadowMaskSampler;
            this.updaterType = updaterType;
            this.condition = condition;
        }

        public String getFeederName()
        {
           return "pointShadowCoords";
        }

        public void locateFeederData(String entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder, out String feederType, out List<INFeederUpdater<D>> updaters)
        {
            // Unlike the auxiliary light locator, this feeder is reported as changing inside a
            // batch.
            changesInBatch = true;

            BCProjectionCoordsGenerator_Point generator = new BCProjectionCoordsGenerator_Point(simultaneousLightsObject, simultaneousLightsPixel,false,false);
            generator.setShadowMask(shadowMask, shadowMaskSampler);

            feeder = generator;

            feederType = "updateable";

            updaters = new List<INFeederUpdater<D>>();
            // Any other updater type leaves the list empty, so the generator gets no updater from
            // this locator; Equals throws if updaterType is null.
            if (updaterType.Equals("static"))
            {
                updaters.Add(new INStaticPointShadowCoordsFeederUpdater<D>(simultaneousLightsObject, generator, condition));
            }
        }
    }

    public class INPointShadowCoordsBuilder<D> : INEffectBuilder<D>
    {
        public const String NAME = "pointShadowCoords";
        private int simultaneousLightsObjectCondition;
        private int simultaneousLightsPixel;
        private Texture2D shadowMask;
        private BCSampler shadowMaskSampler;

        public INPointShadowCoordsBuilder(BCPropertyScript conditionScript) {
            // Condition-level maximum; addConcreteEffects caps each effect's own maximum by it.
            simultaneousLightsObjectCondition = conditionScript.getInt("max-simultaneous-main-lights-object");
            simultaneousLightsPixel = conditionScript.getInt("simultaneous-main-lights-pixel");
            // Loaded through the engine's synchronized content loader, so INEngine.instance must
            // already exist when the builder is constructed.
            shadowMask = INEngine.instance.content.Load<Texture2D>(conditionScript.getString("shadow-mask"));
            shadowMaskSampler = new BCSampler(conditionScript.getString("shadow-mask-sampler"));
        }

        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            if (group == 203)
            {
                // Example: a condition maximum of 4 and a script maximum of 2 give 2 lights per
                // object.
                int simultaneousLightsObject = Math.Min(simultaneousLightsObjectCondition, script.getInt("max-simultaneous-main-lights-object"));
                String shadowCoordsPointUpdaterType = script.getString("point-shadow-coords-updater-type");
                // This generator is only used to look up the shader function; the locator creates
                // its own generator for the feeder.
                BCProjectionCoordsGenerator_Point generator = new BCProjectionCoordsGenerator_Point(simultaneousLightsObject, simultaneousLightsPixel, false, false);
                String functionName = script.getString("shadow-coords-point-function");
                // When the per-object count equals the per-pixel count, the script's no-potential
                // function replaces the default; e.g. 2 and 2 selects it, while 3 and 2 keeps the
                // default.
                if (simultaneousLightsObject == simultaneousLightsPixel)
                {
                    functionName = script.getString("shadow-coords-point-no-potential-function");
                }

                // The condition is cast through object to the point-light condition type, so this
                // throws if the condition passed in is not an INPointLightCondition<D>.
                INConcreteEffect<D> feeder = new INConcreteEffect<D>(generator.getFunction(functionName),
                    new INPointShadowCoordsLocator<D>(simultaneousLightsObject, simultaneousLightsPixel, shadowMask, shadowMaskSampler, shadowCoordsPointUpdaterType, (INPointLightCondition<D>)(object)condition));

                concreteEffects.Add(feeder);
            }
        }
    }
}
