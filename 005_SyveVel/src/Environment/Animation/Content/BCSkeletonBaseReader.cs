/*
 * Reads a skeleton as a bone count, a dictionary of bones keyed by index and a root bone, the last
 * two through the content pipeline, and passes all three to the skeleton constructor.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace SyveVel.Environment.Animation.Content
{
    public class BCSkeletonBaseReader : ContentTypeReader<BCSkeletonBase>
    {
        protected override BCSkeletonBase Read(ContentReader input, BCSkeletonBase existingInstance)
        {
            int count = input.ReadInt32();
            System.Collections.Generic.Dictionary<int, BCBoneBase> boneByIndex = input.ReadObject<System.Collections.Generic.Dictionary<int, BCBoneBase>>();
            BCBoneBase rootBone = input.ReadObject<BCBoneBase>();

            return new BCSkeletonBase(count, rootBone, boneByIndex);
        }
    }
}
