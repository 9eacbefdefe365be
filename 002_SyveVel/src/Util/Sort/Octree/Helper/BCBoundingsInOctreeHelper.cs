/*
 * A plain data holder with no logic. It holds one int array for items completely inside. It also
 * holds one entry per oriented box (transform and extent) with an int array of intersecting items.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Util.Sort.Octree.Helper
{
    public class BCBoundingsInOctreeHelper
    {
        public class BCLeafsInBounding
        {
            public Matrix OOBTransform;
            public Vector3 OOBExtent;
            public int[] intersecting;
        }
        
        public int[] completelyInside;
        public BCLeafsInBounding[] partialyInside;
    }
}
