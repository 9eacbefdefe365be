using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Bounding
{
	/// <summary>
	/// Bounding volume that can draw itself for debugging: prepareForDrawing builds its mesh once,
	/// then Draw renders it at the parent's transform.
	/// </summary>
	public abstract class BCDrawableBounding : BCBoundingVolume
	{
		protected BCDrawableBounding(int type, BCNode parentNode) : base(type, parentNode)
		{
		}

		public abstract void prepareForDrawing(GraphicsDevice device, Color color);
		public abstract void Draw(GameTime time);
	}
}
