/*
 * Keeps one queue of lights per prefix slot and, at feed time, packs the first N lights of each
 * queue into Vector4 arrays sent as per-instance effect parameters, N coming from the caller's
 * "instance.batch" counter. addLights is meant to be called once per drawn instance in draw order,
 * so queue position matches instance index; feed consumes those entries. Diffuse color and spot
 * direction arrays exist only when their flags are set, while the light vector array is always
 * built. The adapt parameter methods expose and serialize prefixes, removal names and buffer size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Effects;
using SyveVel.Effects.Composer.Engine.FunctionStrategies.Removable;
using SyveVel.Util;
using SyveVel.Environment.Mesh;

	namespace SyveVel.Environment.Light
	{
		public class BCInstancingLights : BCEffectFeeder
		{
			private BCPooledLinkedList<BCBasicLight>[] perInstanceLights;
			private string[] prefixes;
			private string[] perInstanceColorNames, perInstanceSpotNames, perInstanceVectorNames;

			private int bufferSize;
			private Vector4[][] perInstanceLightColorBuffer;
			private Vector4[][] perInstanceLightSpotBuffer;
			private Vector4[][] perInstanceLightVectorBuffer;

			/// <summary>
			/// Static and shared by every instance; each four-argument constructor call replaces
			/// it. Its range of 0 marks padding slots.
			/// </summary>
			private static BCBasicLight nullLight;
			
			private bool useDiff;
			private bool useSpot;
			
			/// <summary>
			/// Built from the diff and spot flags and returned for the "ToRemove" strategy id.
			/// </summary>
			private string[] toRemove;
			
			/// <summary>
			/// Leaves queues, buffers and names null; addLights and feed need the four-argument
			/// constructor.
			/// </summary>
			public BCInstancingLights ()
			{
			}
			
			public BCInstancingLights(int bufferSize, string[] prefixes, bool useDiff, bool useSpot)
			{
				this.bufferSize = bufferSize;
				this.prefixes = prefixes;
				this.useDiff = useDiff;
				this.useSpot = useSpot;
				this.toRemove = BCRemovableFunctionStrategy.constructToRemove(new BCPair<string,bool>("diff", useDiff), new BCPair<string,bool>("spot", useSpot));
				
				if(useDiff) {
					perInstanceColorNames = new string[prefixes.Length];
				}
				if(useSpot) {
					perInstanceSpotNames = new string[prefixes.Length];
				}
				perInstanceVectorNames = new string[prefixes.Length];
				
				// Prefix "0" yields "perInstanceColor0", "perInstanceSpot0" and
				// "perInstanceVector0"; these must match the effect's parameter names.
				for(int i = 0 ; i < prefixes.Length ; i++) {
					if(useDiff) {
						perInstanceColorNames[i] = "perInstanceColor" + prefixes[i];
					}
					if(useSpot) {
						perInstanceSpotNames[i] = "perInstanceSpot" + prefixes[i];
					}
					
					perInstanceVectorNames[i] = "perInstanceVector" + prefixes[i];
				}
				
				if(useDiff) {
					perInstanceLightColorBuffer = new Vector4[prefixes.Length][];
				}
				if(useSpot) {
					perInstanceLightSpotBuffer = new Vector4[prefixes.Length][];
				}
				perInstanceLightVectorBuffer = new Vector4[prefixes.Length][];
				
				perInstanceLights = new BCPooledLinkedList<BCBasicLight>[prefixes.Length];
				
				for(int i = 0 ; i < prefixes.Length ; i++) {
					if(useDiff) {
						perInstanceLightColorBuffer[i] = new Vector4[bufferSize];
					}
					if(useSpot) {
						perInstanceLightSpotBuffer[i] = new Vector4[bufferSize];
					}
					perInstanceLightVectorBuffer[i] = new Vector4[bufferSize];
					
					perInstanceLights[i] = new BCPooledLinkedList<BCBasicLight>(32);
				}
				
				nullLight = new BCBasicLight();
				nullLight.range = 0.0f;
			}
			
			/// <summary>
			/// lights[i] goes to queue i; a missing or null entry gets nullLight, so every queue
			/// grows by exactly one per call and the queues stay aligned. Lights past the prefix
			/// count are ignored.
			/// </summary>
			public void addLights(BCBasicLight[] lights) {
				for(int i = 0 ; i < perInstanceLights.Length ; i++) {
					if(i < lights.Length && lights[i] != null) {
						perInstanceLights[i].AddLast(lights[i]);
					}
					else {
						perInstanceLights[i].AddLast(nullLight);
					}
				}
			}
			
			public override void feed(BCEffect effect, BCParameterHolder caller) {
				BCInstancingLightsParameters parameters = (BCInstancingLightsParameters)effect.getParametersList()[this.getGlobalPosition()];
				if(parameters == null) {
					parameters = new BCInstancingLightsParameters(effect, perInstanceColorNames, perInstanceSpotNames, perInstanceVectorNames);
					effect.getParametersList()[this.getGlobalPosition()] = parameters;
				}
				
				// The counter is disposed as soon as its count is read.
				BCPooledCounter instanceCounter = (BCPooledCounter)caller.getFeedParameter("instance.batch");
				int totalToDraw = instanceCounter.count;
				instanceCounter.dispose();
				for(int i = 0 ; i < prefixes.Length ; i++) {
					// Each queue must hold at least totalToDraw entries, and totalToDraw must not
					// exceed bufferSize or the buffer index goes out of range.
					for(int j = 0 ; j < totalToDraw ; j++) {
						LinkedListNode<BCBasicLight> node = perInstanceLights[i].First();
						
						if(useDiff) {
							// Color bytes map to 0..1: R 255 gives 1.0, R 128 gives about 0.502.
							perInstanceLightColorBuffer[i][j].X = node.Value.diff.R / 255.0f;
							perInstanceLightColorBuffer[i][j].Y = node.Value.diff.G / 255.0f;
							perInstanceLightColorBuffer[i][j].Z = node.Value.diff.B / 255.0f;
							perInstanceLightColorBuffer[i][j].W = node.Value.diff.A / 255.0f;
						}
						if(useSpot) {
							perInstanceLightSpotBuffer[i][j].X = node.Value.spotDirection.X;
							perInstanceLightSpotBuffer[i][j].Y = node.Value.spotDirection.Y;
							perInstanceLightSpotBuffer[i][j].Z = node.Value.spotDirection.Z;
							perInstanceLightSpotBuffer[i][j].W = 0.0f;
						}
						
						perInstanceLightVectorBuffer[i][j].X = node.Value.getLightVector().X;
						perInstanceLightVectorBuffer[i][j].Y = node.Value.getLightVector().Y;
						perInstanceLightVectorBuffer[i][j].Z = node.Value.getLightVector().Z;
						
						// W carries the range, so padding slots get 0.
						perInstanceLightVectorBuffer[i][j].W = node.Value.range;
						
						// Removing the consumed node makes First return the next instance's light;
						// entries beyond totalToDraw stay queued for the next feed.
						perInstanceLights[i].Remove(node);
					}
					
					// The whole buffer is sent, so slots past totalToDraw keep values from earlier
					// feeds.
					if(useDiff) {
						parameters.perInstanceColorParameters[i].SetValue(perInstanceLightColorBuffer[i]);
					}
					if(useSpot) {
						parameters.perInstanceSpotParameters[i].SetValue(perInstanceLightSpotBuffer[i]);
					}
					parameters.perInstanceVectorParameters[i].SetValue(perInstanceLightVectorBuffer[i]);
				}
			}
			
			/// <summary>
			/// Drops all queued lights without sending them.
			/// </summary>
			public void reset() {
				for(int i = 0 ; i < prefixes.Length ; i++) {
					perInstanceLights[i].clear();
				}
			}
			
			/// <summary>
			/// Ids are compared case-sensitively; an unknown id returns null.
			/// </summary>
			public override object getAdaptParameters (string strategyId)
			{
				if(strategyId.Equals("BufferSize")) {
					return bufferSize;
				}
				if(strategyId.Equals("Prefixes")) {
					return prefixes;
				}
				if(strategyId.Equals("ToRemove")) {
					return toRemove;
				}
				return null;
			}
			
			/// <summary>
			/// Format is prefixes joined by '_', then '!', then toRemove joined by '_', then '!',
			/// then bufferSize, e.g. "a_b!diff!16"; throws on empty prefixes.
			/// </summary>
			public override string generateAdaptParametersDescriptor()
			{
				string toRemoveStr = String.Join("_", toRemove);
				
				string prefixesStr = "";
				for(int i=0;i<prefixes.Length-1;i++) {
					prefixesStr = prefixesStr + prefixes[i] + "_";
				}
				prefixesStr = prefixesStr + prefixes[prefixes.Length-1];
				
				return prefixesStr + "!" + 
							toRemoveStr + "!" +
							bufferSize;
			}
			
			/// <summary>
			/// Reverses the descriptor format: "a_b!!16" gives prefixes a and b, an empty removal
			/// list thanks to RemoveEmptyEntries, and size 16. Fewer than three parts or a
			/// non-numeric size throws. Only these three fields change; flags, names, queues and
			/// buffers keep their constructor values.
			/// </summary>
			public override void processAdaptParametersDescriptor(string descriptor)
			{
				string[] parameters = descriptor.Split('!');
				
				this.prefixes = parameters[0].Split('_');
				this.toRemove = parameters[1].Split(new char[]{'_'}, StringSplitOptions.RemoveEmptyEntries);
				this.bufferSize = Int32.Parse(parameters[2]);
			}
		}
	}
