/*
 * A named render-state strategy that switches the device to unculled wireframe drawing on push and
 * restores the saved cull and fill modes on pop.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.RenderStates
{
	public class BCWireFrameRenderStrategy : BCRenderStateSetStrategy
	{
		public const string NAME = "RSWireFrame";

		CullMode currentCullMode;

		FillMode currentFillMode;

		public override string getName ()
		{
			return NAME;
		}

		protected override void pushImpl (GraphicsDevice device)
		{
			// The modes are saved for popImpl; a second push before a pop would overwrite them.
			// CullMode.None lets back-facing edges show too.
			currentCullMode = device.RenderState.CullMode;
			currentFillMode = device.RenderState.FillMode;
			device.RenderState.CullMode = CullMode.None;
			device.RenderState.FillMode = FillMode.WireFrame;
		}

		protected override void popImpl (GraphicsDevice device)
		{
			device.RenderState.CullMode = currentCullMode;
			device.RenderState.FillMode = currentFillMode;
		}
	}
}
