/*
 * Reads an irregular octree descriptor: bounds, leaf length and two depths, then two optional
 * blocks each preceded by a boolean flag, leaf neighbour lists and a float build descriptor.
 */
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Util.Sort.Octree.Content
{
    public class BCIrregularOctreeDescriptorReader : ContentTypeReader<BCIrregularOctreeDescriptor>
    {
        protected override BCIrregularOctreeDescriptor Read(ContentReader input, BCIrregularOctreeDescriptor existingInstance)
        {            
            BCIrregularOctreeDescriptor retunred = new BCIrregularOctreeDescriptor();
            retunred.min = input.ReadVector3();
            retunred.max = input.ReadVector3();
            retunred.sceneLeafLength = input.ReadSingle();
            retunred.sceneDrawDepth = input.ReadInt32();
            retunred.sceneTreeDepth = input.ReadInt32();
            // When the flag is false, leafNeighbors keeps whatever the new descriptor holds by
            // default, while the build block below also sets hasBuildDescriptor explicitly.
            if(input.ReadBoolean())
                retunred.leafNeighbors = input.ReadObject<int[][]>();
            if(input.ReadBoolean())
            {
                retunred.hasBuildDescriptor = true;
                retunred.buildDescriptor =input.ReadObject<float[]>();
            }
            else
                retunred.hasBuildDescriptor = false;
            return retunred;
        }
    }   
}
