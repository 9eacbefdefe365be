/*
 * Describes a light and writes its values into the shader parameters of a composed effect.
 * BCBasicLightParamNames holds the parameter names for one prefix, BCBasicLightParameters resolves
 * those names to EffectParameter handles on one effect, and BCBasicLight builds and caches the
 * names per prefix and feeds the values. The prefix comes from setPrefix or the adapt descriptor
 * and is appended to every parameter name, so several lights can feed differently named parameters
 * of one effect. feed takes the material stored under lght.mtrl in the feeder and mixes its
 * colours with the light's own.
 */
using System.Collections.Generic;
using SyveVel.Effects.Composer.Engine.FunctionStrategies.Repeat;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using SyveVel.Common;
using SyveVel.Environment.Mesh;
using SyveVel.Effects;

namespace SyveVel.Environment.Light
{
    /// <summary>
    /// Looks up every handle once from the effect's parameter collection, so that feed can set
    /// values without a name lookup on each call.
    /// </summary>
    public class BCBasicLightParameters
    {
        public EffectParameter lightVectorParameter;
        public EffectParameter diffuseParameter;
        public EffectParameter ambientParameter;
        public EffectParameter specularParameter;
        public EffectParameter specularRangeParameter;
        public EffectParameter invSpecularRangeParameter;
        public EffectParameter spotDirParameter;
        public EffectParameter spotRangeParameter;
        public EffectParameter invSpotRangeParameter;
        public EffectParameter constAttenuationParameter;
        public EffectParameter linAttenuationParameter;
        public EffectParameter cubAttenuationParameter;
        public EffectParameter rangeParameter;
        public EffectParameter specEnableParameter;
        public EffectParameter shadowFactorParameter;
        /// <summary>
        /// The names object these handles came from. feed compares it by reference with the light's
        /// current names to tell whether the cached handles still fit.
        /// </summary>
        public BCBasicLightParamNames boundParamNames;

        public BCBasicLightParameters(BCEffect effect, BCBasicLightParamNames parameterNames)
        {
            boundParamNames = parameterNames;
            lightVectorParameter = effect.getEffect().Parameters[parameterNames.lightVectorParam];
            diffuseParameter = effect.getEffect().Parameters[parameterNames.diffuseParam];
            ambientParameter = effect.getEffect().Parameters[parameterNames.ambientParam];
            specularParameter = effect.getEffect().Parameters[parameterNames.specularParam];
            specularRangeParameter = effect.getEffect().Parameters[parameterNames.specularRangeParam];
            invSpecularRangeParameter = effect.getEffect().Parameters[parameterNames.invSpecularRangeParam];
            spotDirParameter = effect.getEffect().Parameters[parameterNames.spotDirParam];
            spotRangeParameter = effect.getEffect().Parameters[parameterNames.spotRangeParam];
            invSpotRangeParameter = effect.getEffect().Parameters[parameterNames.invSpotRangeParam];
            constAttenuationParameter = effect.getEffect().Parameters[parameterNames.constAttenuationParam];
            linAttenuationParameter = effect.getEffect().Parameters[parameterNames.linAttenuationParam];
            cubAttenuationParameter = effect.getEffect().Parameters[parameterNames.cubAttenuationParam];
            rangeParameter = effect.getEffect().Parameters[parameterNames.rangeParam];
            specEnableParameter = effect.getEffect().Parameters[parameterNames.specEnableParam];
            shadowFactorParameter = effect.getEffect().Parameters[parameterNames.shadowFactorParam];
        }
    }

    /// <summary>
    /// One set of shader parameter names, each made of a base name followed by the light's prefix.
    /// </summary>
    public class BCBasicLightParamNames
    {
        public string lightVectorParam;
        public string diffuseParam;
        public string ambientParam;
        public string specularParam;
        public string specularRangeParam;
        public string invSpecularRangeParam;
        public string spotDirParam;
        public string spotRangeParam;
        public string invSpotRangeParam;
        public string constAttenuationParam;
        public string linAttenuationParam;
        public string cubAttenuationParam;
        public string rangeParam;
        public string specEnableParam;
        public string shadowFactorParam;
    }

    public class BCBasicLight : BCEffectFeeder, BCNode, BCParamPrefixer, BCLightParamStrategy
    {
        public const string CLASSIC_PIXEL_DIRECTION_LIGHT_FUNCTION = "Shader.Light.Classic.PixelDirectionLight";
        /// <summary>
        /// Light kinds as returned by getTypeFromName. UNKNOWN is also the default value of type.
        /// </summary>
        public const int DIRECTIONAL_LIGHT = 0;
        public const int POSITIONAL_LIGHT = 1;
        public const int SPOT_LIGHT = 2;
        public const int UNKNOWN = 3;

        protected string prefix;
        public int type = UNKNOWN;
        public Color diff = Color.White;
        /// <summary>
        /// When set, feed leaves the light vector and range untouched. isVariableDiff does the same
        /// for the diffuse colour, and isVariableSpot for the spot direction.
        /// </summary>
        public bool isVariable;
        public bool isVariableDiff;
        public bool isVariableSpot;
        /// <summary>
        /// feed clamps this to 0.999999 and writes the clamped value back into this field.
        /// </summary>
        public float spotRange = 0.6f;
        public Vector3 spotDirection = new Vector3(0.0f, -1.0f, 0.0f);
        public float constAtten = 1.0f;
        public float linAtten = 0.0f;
        public float cubAtten = 0.0f;
        public float range = 0.0f;
        public Color spec = Color.White;
        public bool specEnable = false;
        public bool useShadows = true;
        public Matrix transform;

        /// <summary>
        /// Source of the light vector and spot direction used by feed. It is this light unless
        /// replaced.
        /// </summary>
        public BCLightParamStrategy lightParamStrategy;

        /// <summary>
        /// Cache of names by prefix, so a repeated prefix yields the same names object and the
        /// handles cached in the effect stay valid.
        /// </summary>
        private Dictionary<string, BCBasicLightParamNames> paramNames = new Dictionary<string, BCBasicLightParamNames>();

        private BCBasicLightParamNames currentParamNames;

        public BCBasicLight()
        {
            setPrefix("");
            this.lightParamStrategy = this;
            // Until transform is assigned again, getLightVector returns (1.1, 1.1, 1.1).
            transform = Matrix.CreateTranslation(1.1f, 1.1f, 1.1f);
        }

        /// <summary>
        /// Exact, case-sensitive match on Directional, Positional or Spot. Any other name gives
        /// UNKNOWN, and a null name throws.
        /// </summary>
        public static int getTypeFromName(string name)
        {
            if (name.Equals("Directional"))
            {
                return DIRECTIONAL_LIGHT;
            }
            else if (name.Equals("Positional"))
            {
                return POSITIONAL_LIGHT;
            }
            else if (name.Equals("Spot"))
            {
                return SPOT_LIGHT;
            }
            else
            {
                return UNKNOWN;
            }
        }

        public Matrix getTransform()
        {
            return transform;
        }

        public Vector3 getLightVector()
        {
            // Reads the translation row of the XNA matrix, which is the light's position. Example:
            // Matrix.CreateTranslation(2, 5, 0) gives (2, 5, 0).
            return new Vector3(transform.M41, transform.M42, transform.M43);
        }

        public Vector4 getSpotDir()
        {
            // w is 0, so the vector acts as a direction and ignores translation when multiplied by
            // a matrix.
            return new Vector4(spotDirection.X, spotDirection.Y, spotDirection.Z, 0.0f);
        }

        public override void feed(BCEffect effect, BCParameterHolder feeder)
        {
            // Parameter handles are cached per effect at this light's global position, and rebuilt
            // when they are bound to other names than the current ones, as after a prefix change.
            BCBasicLightParameters lightParams = (BCBasicLightParameters)effect.getParametersList()[getGlobalPosition()];

            if (lightParams == null || lightParams.boundParamNames != this.currentParamNames)
            {
                lightParams = new BCBasicLightParameters(effect, this.currentParamNames);
                effect.getParametersList()[getGlobalPosition()] = lightParams;
            }

            // Without a material under lght.mtrl nothing is written, not even the attenuation or
            // specular settings.
            BCMaterialBase mat = (BCMaterialBase)feeder.getFeedParameter("lght.mtrl");

            if (mat != null)
            {
                if (!isVariable)
                {
                    lightParams.lightVectorParameter.SetValue(lightParamStrategy.getLightVector());
                    lightParams.rangeParameter.SetValue(this.range);
                }

                if (!isVariableDiff)
                {
                    // Each channel is the product of two bytes divided by 255 squared, which gives
                    // a value from 0 to 1. Example: light red 255 and material red 128 give 32640
                    // / 65025, about 0.502.
                    lightParams.diffuseParameter.SetValue(new Vector4(((float)diff.R * (float)mat.diff.R) / (255.0f * 255.0f), ((float)diff.G * (float)mat.diff.G) / (255.0f * 255.0f), ((float)diff.B * (float)mat.diff.B) / (255.0f * 255.0f), ((float)diff.A * (float)mat.diff.A) / (255.0f * 255.0f)));
                }

                if (!isVariableSpot)
                {
                    lightParams.spotDirParameter.SetValue(lightParamStrategy.getSpotDir());
                }

                // Specular uses the same product and, unlike diffuse, is written whatever the
                // isVariable flags say.
                lightParams.specularParameter.SetValue(new Vector4(((float)spec.R * (float)mat.spec.R) / (255.0f * 255.0f), ((float)spec.G * (float)mat.spec.G) / (255.0f * 255.0f), ((float)spec.B * (float)mat.spec.B) / (255.0f * 255.0f), ((float)spec.A * (float)mat.spec.A) / (255.0f * 255.0f)));

                // The clamp is written back into the material object, and it keeps the inverse
                // range written below at 0.000001 or more. No lower bound is applied.
                if (mat.specRange > 0.999999f)
                {
                    mat.specRange = 0.999999f;
                }
                lightParams.specularRangeParameter.SetValue(mat.specRange);
                lightParams.invSpecularRangeParameter.SetValue(1.0f - mat.specRange);

                // The same upper clamp for the spot cone, which changes this light's spotRange
                // field permanently.
                if (spotRange > 0.999999f)
                {
                    spotRange = 0.999999f;
                }
                lightParams.spotRangeParameter.SetValue(spotRange);
                lightParams.invSpotRangeParameter.SetValue(1.0f - spotRange);

                // With shadows on nothing is written here, so the shadow factor keeps whatever
                // value the effect already holds.
                if (!this.useShadows)
                {
                    lightParams.shadowFactorParameter.SetValue(0.0f);
                }

                lightParams.constAttenuationParameter.SetValue(constAtten);
                lightParams.linAttenuationParameter.SetValue(this.linAtten);
                lightParams.cubAttenuationParameter.SetValue(this.cubAtten);
                lightParams.specEnableParameter.SetValue(this.specEnable);
            }
        }

        /// <summary>
        /// A new prefix builds names by appending it to fixed base names and stores them, so prefix
        /// 1 gives lightVect1 and diff1. A known prefix goes through BCGeneralUtil.getValues on the
        /// cache. The dictionary calls throw on a null prefix.
        /// </summary>
        public void setPrefix(string prefix)
        {
            this.prefix = prefix;

            if (paramNames.ContainsKey(prefix))
            {
                this.currentParamNames = BCGeneralUtil.getValues<BCBasicLightParamNames>(this.paramNames, prefix);
            }
            else
            {
                {
                    currentParamNames = new BCBasicLightParamNames();
                    currentParamNames.lightVectorParam = "lightVect" + prefix;
                    currentParamNames.diffuseParam = "diff" + prefix;
                    currentParamNames.ambientParam = "amb" + prefix;
                    currentParamNames.specularParam = "spec" + prefix;
                    currentParamNames.specularRangeParam = "specRange" + prefix;
                    currentParamNames.invSpecularRangeParam = "invSpecRange" + prefix;
                    currentParamNames.spotDirParam = "spotDir" + prefix;
                    currentParamNames.spotRangeParam = "spotRange" + prefix;
                    currentParamNames.invSpotRangeParam = "invSpotRange" + prefix;
                    currentParamNames.constAttenuationParam = "consAtt" + prefix;
                    currentParamNames.linAttenuationParam = "linAtt" + prefix;
                    currentParamNames.cubAttenuationParam = "cubAtt" + prefix;
                    currentParamNames.rangeParam = "range" + prefix;
                    currentParamNames.specEnableParam = "specEnable" + prefix;
                    currentParamNames.shadowFactorParam = "shadowFactor" + prefix;
                }
                this.paramNames.Add(prefix, currentParamNames);
            }
        }

        public string getPrefix()
        {
            return this.prefix;
        }

        /// <summary>
        /// Only the Rep strategy gets a value, which is the prefix. Any other id gets null.
        /// </summary>
        public override object getAdaptParameters(string strategyId)
        {
            if (strategyId.Equals("Rep"))
            {
                return getPrefix();
            }

            return null;
        }

        /// <summary>
        /// The prefix alone is the descriptor, the same text that processAdaptParametersDescriptor
        /// takes back. This lets BCFunction.generateDescription and the BCFunction descriptor
        /// constructor restore the prefix.
        /// </summary>
        public override string generateAdaptParametersDescriptor()
        {
            return this.prefix;
        }

        /// <summary>
        /// Sets the prefix through setPrefix, so parameter names follow the new prefix.
        /// </summary>
        public override void processAdaptParametersDescriptor(string descriptor)
        {
            setPrefix(descriptor);
        }
    }
}
