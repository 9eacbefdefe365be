/*
 * Components are first registered with coordinates, an alpha cap and a selection status, then
 * drawn together.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Util.Menu {
	public abstract class BCComponentDrawer {
		public abstract void registerForDraw(BCComponent component, Vector4 relativeCoordinates, float maxAlpha, float selectionStatus);

		public abstract void draw(GameTime gameTime);
	}
}
