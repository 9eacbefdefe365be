/*
 * Plain data holder for an irregular octree's bounds, leaf length, tree and draw depths, leaf
 * neighbour table and an optional build descriptor flagged by hasBuildDescriptor.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Util.Sort.Octree
{
    public class BCIrregularOctreeDescriptor
    {
        public Vector3 max;
        public Vector3 min;
        public float sceneLeafLength;
        public int sceneTreeDepth;
        public int sceneDrawDepth;
        public int[][] leafNeighbors;
        public bool hasBuildDescriptor;
        public float[] buildDescriptor;
    }
}
