using System;
using SyveVel.Effects;
using SyveVel.Effects.Composer.Engine.FunctionStrategies.Removable;
using SyveVel.Util;

namespace SyveVel.Environment.Light.Shadows.Coords.Projection{
	/// <summary>
	/// Several-light form of BCSingleLightParameterSetter: one prefix per light, whose
	/// BCBasicLight feeds its own values. This feeder only adapts the shader function, repeating
	/// it per prefix and removing the "diff" and "spot" parts whose flags are off.
	/// </summary>
	public class BCMultiLightParameterSetter : BCEffectFeeder{

		private string[] lightPrefixes;
		private string[] toRemove;

		public BCMultiLightParameterSetter(){}
		public BCMultiLightParameterSetter(string[] lightPrefixes, bool useDiff, bool useSpot){
			this.lightPrefixes = lightPrefixes;
			this.toRemove = BCRemovableFunctionStrategy.constructToRemove(new BCPair<string,bool>("diff", useDiff), new BCPair<string,bool>("spot", useSpot));
		}

		public override void feed(BCEffect effect, BCParameterHolder caller){

		}

		public override object getAdaptParameters(string strategyId){
			if(strategyId.Equals("Prefixes")){
				return lightPrefixes;
			}
			if(strategyId.Equals("ToRemove")){
				return toRemove;
			}

			return null;
		}

		/// <summary>
		/// Prefixes joined by '_', then '!', then toRemove joined by '_', e.g. "0_1_2!diff_spot".
		/// </summary>
		public override string generateAdaptParametersDescriptor(){
			return String.Join("_", lightPrefixes) + "!" + String.Join("_", toRemove);
		}

		public override void processAdaptParametersDescriptor(string descriptor){
			string[] parameters = descriptor.Split('!');

			lightPrefixes = parameters[0].Split(new char[]{'_'}, StringSplitOptions.RemoveEmptyEntries);
			toRemove = parameters[1].Split(new char[]{'_'}, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
