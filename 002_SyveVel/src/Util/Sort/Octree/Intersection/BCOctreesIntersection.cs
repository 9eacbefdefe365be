/*
 * A plain record with no behavior: a source and a destination, each a name plus a list of
 * integer/integer-array pairs, and an array of oriented cube boundings.
 */
using System.Collections.Generic;
using SyveVel.Common.Bounding.OrientedCube;

namespace SyveVel.Util.Sort.Octree.Intersection
{
    public class BCOctreesIntersection
    {
        public BCOrientedCubeBounding[] transitionBoundings;
        public string sourceName;
        public List<BCPair<int, int[]>> sourceIntersections;
        public string destinationName;
        public List<BCPair<int, int[]>> destinationIntersections;
    }
}
