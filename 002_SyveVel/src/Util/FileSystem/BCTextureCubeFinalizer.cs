/*
 * Singleton finalizer that disposes the given TextureCube; an argument of any other type makes the
 * cast throw InvalidCastException.
 */
using Microsoft.Xna.Framework.Graphics;

	namespace SyveVel.Util.FileSystem
	{
		public class BCTextureCubeFinalizer : BCTypeFinalizer
		{
			public static BCTextureCubeFinalizer instance = new BCTextureCubeFinalizer();
			
			private BCTextureCubeFinalizer()
			{
			}
			
			public void finalize (object obj)
			{
				TextureCube data = (TextureCube)obj;
				
				data.Dispose();
			}
		}
	}
