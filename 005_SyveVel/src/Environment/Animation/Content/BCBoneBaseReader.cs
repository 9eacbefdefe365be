/*
 * Holds two content readers for skeletal animation data. The bone reader reads an index, an offset
 * matrix and a child count, then recurses to read each child, building a tree. The animation set
 * reader loads two shared caches, builds every pose of every animation as a slice of those caches,
 * and reads a texture last.
 */
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Environment.Animation.Content
{
    public class BCBoneBaseReader : ContentTypeReader<BCBoneBase>
    {
        protected override BCBoneBase Read(ContentReader input, BCBoneBase dummy)
        {
            BCBoneBase returned = new BCBoneBase();
            returned.index = input.ReadInt32();
            returned.offset = input.ReadMatrix();
                        
            int childCount = input.ReadInt32();
            for(int i = 0; i < childCount; i++)
            {
                // Calls itself directly instead of ReadObject, so child bones carry no type prefix
                // and the stream must hold the tree depth-first, each bone followed by all of its
                // descendants.
                returned.children.Add(Read(input, null));
            }
            
            return returned;
        }
    }

    public class BCAnimationSetBaseReader : ContentTypeReader<BCAnimationSetBase>
    {
        protected override BCAnimationSetBase Read(ContentReader input, BCAnimationSetBase existingInstance)
        {
            BCAnimationSetBase returned = new BCAnimationSetBase();

            // These caches are shared by all poses of all animations; each pose keeps only a range
            // into them.
            returned.transformsCache = input.ReadObject<Microsoft.Xna.Framework.Matrix[]>();
            returned.deviationsCache = input.ReadObject<float[]>();
                
            int animationCount = input.ReadInt32();
            for(int i = 0; i < animationCount; i++)
            {
                BCAnimationBase animation = new BCAnimationBase();
                animation.name = input.ReadString();
                animation.duration = input.ReadDouble();

                int timedMatrixCount = input.ReadInt32();
                for(int j = 0; j < timedMatrixCount; j++)
                {
                    double startTimeMillis = input.ReadDouble();
                    int startPosition = input.ReadInt32();
                    int endPosition = input.ReadInt32();
                    Microsoft.Xna.Framework.Vector2 animationTexturePosition = input.ReadVector2();
                    SyveVel.Util.BCFetchedArray<Microsoft.Xna.Framework.Matrix> transformsArray = new SyveVel.Util.BCFetchedArray<Microsoft.Xna.Framework.Matrix>(returned.transformsCache, startPosition, endPosition);
                    // The same start and end positions slice both caches, so the transform and
                    // deviation caches must be laid out in parallel.
                    SyveVel.Util.BCFetchedArray<float> deviationsArray = new SyveVel.Util.BCFetchedArray<float>(returned.deviationsCache, startPosition, endPosition);
                    BCBonePose bonePose = new BCBonePose(startTimeMillis, transformsArray, deviationsArray);
                    bonePose.animationTexturePosition = animationTexturePosition;
                    animation.poses.Add(bonePose);
                }
                returned.animations.Add(animation.name, animation);
            }
            // The texture follows all animations, so it has to be the last item written for the
            // set.
            returned.animationTexture = input.ReadObject<Microsoft.Xna.Framework.Graphics.Texture2D>();
            return returned;
        }
    }
}
