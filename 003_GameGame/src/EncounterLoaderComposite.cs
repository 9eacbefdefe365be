/*
 * Declares a class implementing the encounter-loaded listener, storing load progress as a float.
 */
using SyveVel.Util;
using Microsoft.Xna.Framework;

namespace Game.Game {
	public class EncounterLoaderComposite : Encounters.EncounterLoadedListener {
		private float loadProgress;
	}
}
