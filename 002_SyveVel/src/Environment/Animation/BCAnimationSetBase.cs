/*
 * Holds named animations together with a texture and caches of matrices and floats; a singleton
 * finalizer releases the texture of any set handed to it.
 */
using System;
using System.Collections.Generic;
using SyveVel.Util.FileSystem;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyveVel.Environment.Animation
{
    public class BCAnimationSetBase
    {
        public Dictionary<string, BCAnimationBase> animations = new Dictionary<string, BCAnimationBase>();

        public Texture2D animationTexture;
        public Matrix[] transformsCache;
        public float[] deviationsCache;

    }

    public class BCAnimationSetBaseFinalizer : BCTypeFinalizer{

        private BCAnimationSetBaseFinalizer(){
        }
		/// <summary>
		/// The argument has to be a BCAnimationSetBase whose texture is set, or the cast or the
		/// Dispose call throws.
		/// </summary>
		public void finalize (Object obj)
		{
			BCAnimationSetBase aSet = (BCAnimationSetBase)obj;
            aSet.animationTexture.Dispose();
		}
		public static BCAnimationSetBaseFinalizer instance = new BCAnimationSetBaseFinalizer();
	}
}
