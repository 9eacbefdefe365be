/*
 * Holds one method and the two structures v2p and p2s, each created empty.
 */
#region using directives


#endregion

namespace SyveVel.Effects.Composer.Engine
{
	public class BCEffectSource
	{
		public BCStructure v2p = new BCStructure();
		public BCMethod source = new BCMethod();
		public BCStructure p2s = new BCStructure();
	}
}
