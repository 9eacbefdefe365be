using SyveVel.Effects;
using SyveVel.Environment.Light;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight
{
    /// <summary>
    /// Writes the chosen aux light, as a single light with prefix "a", into the shared
    /// instancing-light buffer, one per instance.
    /// </summary>
    public class INInstancedAuxLightFeederUpdater<D> : INAuxLightFeederUpdater<D>
    {
        public const string INSTANCED_DATA_AUX_LIGHT = "instance.data.aux.light";

        private BCInstancingLights instancedLight;

        /// <summary>
        /// One reused array: every feed puts a new light in it before adding it, because the
        /// queued lights are read only when the instances are fed.
        /// </summary>
        private BCBasicLight[] auxLight = new BCBasicLight[]{new BCBasicLight()};

        public INInstancedAuxLightFeederUpdater(BCInstancingLights instancedLight)
        {
            this.instancedLight = instancedLight;
            this.auxLight[0].setPrefix("a");
        }

        protected override void feedAuxLight(INAuxLight<D> auxLightData)
        {
            auxLight[0] = new BCBasicLight();
            auxLight[0].setPrefix("a");
            auxLight[0].transform = Matrix.CreateTranslation(auxLightData.getPosition());
            auxLightData.getLightData(out auxLight[0].range, out auxLight[0].constAtten, out auxLight[0].linAtten, out auxLight[0].cubAtten, out auxLight[0].diff);
            instancedLight.addLights(auxLight);
        }

        public override string getType() { return "instanced"; }

        public override void reset()
        {
            instancedLight.reset();
        }
    }
}
