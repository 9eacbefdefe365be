/*
 * Singleton finalizer that disposes a SoundEffect unless it is already disposed; any other type
 * makes the cast throw.
 */
using Microsoft.Xna.Framework.Audio;

namespace SyveVel.Util.FileSystem
{
	public class BCSoundEffectFinalizer : BCTypeFinalizer
	{
		public static BCSoundEffectFinalizer instance = new BCSoundEffectFinalizer();
		
		private BCSoundEffectFinalizer()
		{
		}
		
		public void finalize (object obj)
		{
			SoundEffect data = (SoundEffect)obj;

			if (!data.IsDisposed) {
				data.Dispose ();
			}
		}
	}
}
