/*
 * Wraps the file system loader so that loads are serialized. The constructor registers finalizers
 * for textures, cube textures, animation sets and meshes, keyed by full type name. Load holds a
 * lock on this object for the whole load, so concurrent callers wait for each other.
 */
using SyveVel.Util.FileSystem;
using SyveVel.Environment.Animation;
using SyveVel.Environment.Mesh;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Insulin
{
    public class SyncContent
    {
        private BCFileSystem content;

        public SyncContent(BCFileSystem content)
        {
            this.content = content;
            this.content.addFinalizer(typeof(Texture2D).FullName, BCTexture2DFinalizer.instance);
            this.content.addFinalizer(typeof(TextureCube).FullName, BCTextureCubeFinalizer.instance);
            this.content.addFinalizer(typeof(BCAnimationSetBase).FullName, BCAnimationSetBaseFinalizer.instance);
            this.content.addFinalizer(typeof(BCMesh).FullName, BCMeshFinalizer.instance);
        }

        public T Load<T>(string assetName)
        {
            lock (this)
            {
                return content.Load<T>(assetName);
            }
        }
    }
}
