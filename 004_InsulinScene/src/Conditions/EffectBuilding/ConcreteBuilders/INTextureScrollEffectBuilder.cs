/*
 * For group 600, builds a timed texture feeder with samplers tex and tex1, read from the script,
 * only to obtain the ScrollTexture shader function; the per-entity feeder comes from
 * INTextureScrollFeederLocator.
 */
using System.Collections.Generic;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INTextureScrollEffectBuilder<D> : INEffectBuilder<D> {
		public const string NAME = "TextureScroll";


		public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
			// Other groups add nothing.
			if(group == 600) {
				BCTimedTextureFeeder timedTextureFeeder = new BCTimedTextureFeeder();
				timedTextureFeeder.addSampler("tex", new BCSampler(script.getString("texture-sampler")));
				timedTextureFeeder.addSampler("tex1", new BCSampler(script.getString("texture-1-sampler")));

				INConcreteEffect<D> ret = new INConcreteEffect<D>(timedTextureFeeder.getFunction("Shader.Texture.Motion.ScrollTexture"), new INTextureScrollFeederLocator<D>());
			
				concreteEffects.Add(ret);
			}
		}
	}
}
