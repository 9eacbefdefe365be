/*
 * Reads the intersection data between two octrees: a source name with its list of leaf
 * intersections, the same layout for a destination, then an array of oriented transition boxes.
 * Each intersection entry is a leaf index followed by a length-prefixed list of ints, read one
 * Int32 at a time rather than as a pipeline array, so no type prefix is expected there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using System.Collections.Generic;

using SyveVel.Common;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Util;

namespace SyveVel.Util.Sort.Octree.Intersection
{
    public class BCOctreesIntersectionReader : ContentTypeReader<BCOctreesIntersection>
    {
        protected override BCOctreesIntersection Read(ContentReader input, BCOctreesIntersection existingInstance)
        {            
            BCOctreesIntersection returned = new BCOctreesIntersection();

            returned.sourceName = input.ReadString();
            returned.sourceIntersections = new List<BCPair<int, int[]>>();

            int intersectionCount = input.ReadInt32();
            for(int i = 0; i < intersectionCount; ++i)
            {
                int leafIndex = input.ReadInt32();
                // The count precedes the values; a count of 0 gives an empty array and the entry
                // is still added.
                int[] leafIntersections = new int[input.ReadInt32()];
                for (int j = 0; j < leafIntersections.Length; ++j)
                {
                    leafIntersections[j] = input.ReadInt32();
                }
                returned.sourceIntersections.Add(new BCPair<int, int[]>(leafIndex, leafIntersections));
            }

            returned.destinationName = input.ReadString();
            returned.destinationIntersections = new List<BCPair<int, int[]>>();

            intersectionCount = input.ReadInt32();
            for(int i = 0; i < intersectionCount; ++i)
            {
                int leafIndex = input.ReadInt32();
                int[] leafIntersections = new int[input.ReadInt32()];
                for (int j = 0; j < leafIntersections.Length; ++j)
                {
                    leafIntersections[j] = input.ReadInt32();
                }
                returned.destinationIntersections.Add(new BCPair<int, int[]>(leafIndex, leafIntersections));
            }

            // Each transition box is a transform matrix and a half dimension; a fresh node holds
            // the transform so every bounding has its own.
            returned.transitionBoundings = new BCOrientedCubeBounding[input.ReadInt32()];
            for(int i = 0; i < returned.transitionBoundings.Length; i++)
            {
                BCBasicNode extractionNode = new BCBasicNode();
                extractionNode.transform = input.ReadMatrix();
                Vector3 halfDimension = input.ReadVector3();
                returned.transitionBoundings[i]= new BCOrientedCubeBounding(extractionNode, halfDimension);
            }

            return returned;
        }
    }
}
