/*
 * Makes an updater bound to the given effect feeder.
 */
using SyveVel.Effects;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions {
	public interface INFeederUpdaterFactory<D> {
		INFeederUpdater<D> createUpdater(BCEffectFeeder feeder);
	}
}
