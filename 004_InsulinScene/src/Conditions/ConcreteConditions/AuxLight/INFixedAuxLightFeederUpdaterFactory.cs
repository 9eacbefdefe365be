/*
 * Builds updaters that copy an auxiliary light's state into a basic light feeder. The factory
 * casts the feeder it is given to BCBasicLight and wraps it. Each feed places that light at the
 * aux light's position and fills its range, attenuation and diffuse fields from the aux light.
 */
using SyveVel.Effects;
using SyveVel.Environment.Light;
using Insulin.Scene.Conditions.EffectBuilding;
using Microsoft.Xna.Framework;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight
{
    public class INFixedAuxLightFeederUpdaterFactory<D> : INFeederUpdaterFactory<D>
    {
        public INFeederUpdater<D> createUpdater(BCEffectFeeder feeder)
        {
            // The cast throws InvalidCastException if the feeder handed in is not a BCBasicLight.
            return new INFixedAuxLightFeederUpdater<D>((BCBasicLight)feeder);
        }
    }

    public class INFixedAuxLightFeederUpdater<D> : INAuxLightFeederUpdater<D>
    {
        BCBasicLight light;

        public INFixedAuxLightFeederUpdater(BCBasicLight light)
        {
            this.light = light;
        }

        protected override void feedAuxLight(INAuxLight<D> auxLight)
        {
            light.transform = Matrix.CreateTranslation(auxLight.getPosition());
            auxLight.getLightData(out light.range, out light.constAtten, out light.linAtten, out light.cubAtten, out light.diff);
        }

        public override string getType()
        {
            return "updateable";
        }

        public override void reset()
        {
        }
    }
}
