/*
 * Notified of a new ground part, or told to treat itself as in the air.
 */
using SyveVel.Util;
using Insulin.Scene.Object;

namespace Insulin.Scene.Util.ConcreteObjects {
	public interface INGroundChangeListener<D> {
		void onGroundChange(INScenePart<D> newGround);
        void forceOnAir();
	}
}
