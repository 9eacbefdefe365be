/*
 * Singleton finalizer that releases a mesh's resources: its texture pool first, then each part
 * through release. The argument must be a BCMesh, otherwise the cast throws InvalidCastException.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using SyveVel.Environment.Texture;
using SyveVel.Effects;
using SyveVel.Environment.Light;
	
	using SyveVel.Util.FileSystem;
	namespace SyveVel.Environment.Mesh
	{
		public class BCMeshFinalizer : BCTypeFinalizer
		{
			public static BCMeshFinalizer instance = new BCMeshFinalizer();
			
			private BCMeshFinalizer ()
			{
			}
			
			public void finalize (object obj)
			{
				BCMesh data = (BCMesh)obj;
				
				data.textures.releaseTextures();
				
				for(int i = 0 ; i < data.getPartCount() ; i++) {
					data.getPart(i).release();
				}
			}
		}
	}
