/*
 * Given an entity id and a script, a locator returns through out parameters the feeder, its type
 * tag, whether it changes in a batch, and its updaters.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using SyveVel.Environment.Mesh;
using SyveVel.Effects;
using SyveVel.Util.Sort;
using SyveVel.Script;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions {
	public interface INFeederLocator<D> {
		string getFeederName();
		void locateFeederData(string entityId, BCPropertyScript lodScript, 
				out bool changesInBatch, out BCEffectFeeder feeder, out string feederType, 
				out List<INFeederUpdater<D>> updaters);
	}
}
