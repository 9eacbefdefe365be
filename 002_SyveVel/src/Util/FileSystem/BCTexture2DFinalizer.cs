/*
 * Singleton finalizer that disposes the given Texture2D; a non-Texture2D argument makes the cast
 * throw InvalidCastException.
 */
using Microsoft.Xna.Framework.Graphics;

	namespace SyveVel.Util.FileSystem
	{
		public class BCTexture2DFinalizer : BCTypeFinalizer
		{
			public static BCTexture2DFinalizer instance = new BCTexture2DFinalizer();
			
			private BCTexture2DFinalizer()
			{
			}
			
			public  void finalize (object obj)
			{
				Texture2D data = (Texture2D)obj;
				
				data.Dispose();
			}
		}
	}
