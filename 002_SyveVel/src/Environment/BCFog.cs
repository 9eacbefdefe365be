/*
 * Feeds fog start, range and color into an effect, either as fixed distances or as fractions of a
 * camera's far plane. Which mode applies depends only on whether a camera is set, and the
 * constructor chosen decides that.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Environment.Camera;

namespace SyveVel.Environment
{
    public class BCFogParameters
    {
        public EffectParameter fogStartParameter;
        public EffectParameter fogRangeParameter;
        public EffectParameter fogColorParameter;
        public BCFogParameters(BCEffect effect)
        {
            fogStartParameter = effect.getEffect().Parameters["fogStart"];
            fogRangeParameter = effect.getEffect().Parameters["fogRange"];
            fogColorParameter = effect.getEffect().Parameters["fogColor"];
        }
    }

    public class BCFog : BCEffectFeeder
    {
        /// <summary>
        /// Fractions of the camera's far distance, used only when a camera is set.
        /// </summary>
        public float fogStart = 0.9f;
        public float fogRange = 0.1f;
        public Color fogColor = new Color(204,204,255,1);

        /// <summary>
        /// Distances fed unchanged when no camera is set; the parameterless constructor leaves both
        /// at zero.
        /// </summary>
        public float absoluteFogStart;
        public float absoluteFogRange;
        //Relative to the Camera
        public BCCamera camera;

        public BCFog()
        {

        }

        public BCFog(float absoluteFogStart,float absoluteFogRange)
        {
            this.absoluteFogStart = absoluteFogStart;
            this.absoluteFogRange = absoluteFogRange;
        }

        public BCFog(BCCamera camera)
        {
            this.camera = camera;
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {

            // Looks up the three effect parameters on the first feed for this effect and caches
            // them in the effect's slot for this feeder.
            BCFogParameters parameters = (BCFogParameters)effect.getParametersList()[getGlobalPosition()];
            if (parameters == null)
            {
                parameters = new BCFogParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parameters;
            }
            if (camera == null)
            {
                parameters.fogStartParameter.SetValue(absoluteFogStart);
                parameters.fogRangeParameter.SetValue(absoluteFogRange);
            }
            else
            {
                // With zFar 1000 and the default fractions, fog starts at 900 and spans 100, so it
                // ends at the far plane.
                parameters.fogStartParameter.SetValue(camera.zFar * fogStart);
                parameters.fogRangeParameter.SetValue(camera.zFar * fogRange);
            }
            parameters.fogColorParameter.SetValue(fogColor.ToVector4());
            
        }
    }
}
