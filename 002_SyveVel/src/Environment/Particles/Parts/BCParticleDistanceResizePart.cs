/*
 * Effect feeder that pushes the viewport height and two decimator factors into the shader
 * parameters viewPortHeight, constantDecimator and linearDecimator. A cached set of parameter
 * handles is kept per effect, and the three values are written on every feed call.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
namespace SyveVel.Environment.Particles.Parts {
  /// <summary>
  /// Looks up the three effect parameters by name once, so feed does not repeat the string lookups.
  /// </summary>
  public class BCParticleDistanceResizePartParameters {

    public EffectParameter viewPortHeightParameter;
    public EffectParameter constantDecimatorParameter;
    public EffectParameter linearDecimatorParameter;

    public BCParticleDistanceResizePartParameters(BCEffect effect) {
      this.viewPortHeightParameter = effect.getEffect().Parameters["viewPortHeight"];   
      this.constantDecimatorParameter = effect.getEffect().Parameters["constantDecimator"];   
      this.linearDecimatorParameter = effect.getEffect().Parameters["linearDecimator"];   
    }

  }

  public class BCParticleDistanceResizePart : BCEffectFeeder{

    public float constantDecimator = 1.0f;
    public float linearDecimator = 8.0f;


    /// <summary>
    /// Set through the constructor or directly, and sent to the shader as an int on each feed.
    /// </summary>
    public int viewPortHeight;    
    private string functionName;

    public BCParticleDistanceResizePart() {

    }

    public BCParticleDistanceResizePart(string functionName, int viewPortHeight) {
      this.functionName = functionName;
      this.viewPortHeight = viewPortHeight;
    }



    /// <summary>
    /// Ignores the name passed in and always resolves the functionName given to the constructor.
    /// </summary>
    public override BCFunction getFunction(string name) {
      return base.getFunction(functionName);
    }

    /// <summary>
    /// The handle cache sits in the effect's parameter list at this feeder's global position and is
    /// created on the first feed for that effect.
    /// </summary>
    public override void feed(BCEffect effect, BCParameterHolder caller) {
      BCParticleDistanceResizePartParameters param = (BCParticleDistanceResizePartParameters) effect.getParametersList()[this.getGlobalPosition()];

      if (param == null) {
        param = new BCParticleDistanceResizePartParameters(effect);
        effect.getParametersList()[this.getGlobalPosition()] = param;
      }
      param.viewPortHeightParameter.SetValue(this.viewPortHeight);
      param.constantDecimatorParameter.SetValue(this.constantDecimator);
      param.linearDecimatorParameter.SetValue(this.linearDecimator);

    }



  }
}
