/*
 * Appends its collision model parts to a given list and exposes damage aggravator values as an
 * array.
 */
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Util;

namespace Insulin.Scene.Util {
	public interface INCollisionModelHolder {
		void addCollisionModelParts(BCPooledLinkedList<BCCollisionModelPart> partList);
		float[] getDamageAggravators();
	}
}
