using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.RenderStates
{
	/// <summary>
	/// Turns culling off so both faces are drawn; pop puts back the cull mode push saw.
	/// </summary>
	public class BCNoCullRenderStrategy : BCRenderStateSetStrategy
	{
		public const string NAME = "RSNoCull";

		CullMode currentCullMode;

		public override string getName ()
		{
			return NAME;
		}

		protected override void pushImpl (GraphicsDevice device)
		{
			currentCullMode = device.RenderState.CullMode;
			device.RenderState.CullMode = CullMode.None;
		}

		protected override void popImpl (GraphicsDevice device)
		{
			device.RenderState.CullMode = currentCullMode;
		}
	}
}
