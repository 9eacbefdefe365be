/*
 * Accepts an updateable through setUpdateable.
 */
using SyveVel.Util.Sort;

namespace Insulin.Scene.Util {
	public interface INUpdateableReceiver<D> {
		void setUpdateable(INUpdateable<D> updateable);
	}
}
