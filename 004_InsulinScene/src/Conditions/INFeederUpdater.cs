/*
 * Updates a feeder for a scene part; the fog updater returns true from update when it changed the
 * fog.
 */
using Microsoft.Xna.Framework;
using SyveVel.Util.Sort;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions {
	public interface INFeederUpdater<D> {
		void reset();

		bool update(GameTime time, INScenePart<D> part);

		string getType();
	}
}
