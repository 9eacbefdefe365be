using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Common.Bounding.OrientedCube;

namespace SyveVel.Util.Sort.Octree
{
    /// <summary>
    /// Octree over a box of any proportions. The box is cut into a grid of equal leaves of at most
    /// leafLength per axis, and the tree is built bottom-up: each level groups 2x2x2 cells of the
    /// level below, child slot x*4 + y*2 + z as in BCOctree. Groups with no leaf are not built,
    /// and each inner node's box is the union of its children's boxes, so the tree is sparse and
    /// tight. All leaves are at depth 0; the root is this node.
    /// </summary>
    public class BCIrregularOctree<T> : BCOctree<T>
    {
        /// <summary>
        /// Builds from a stored descriptor. The depth is the larger of sceneTreeDepth and the depth
        /// the grid needs. With a build descriptor (x, y, z triples of points) only the grid leaves
        /// holding one of the points are built. leafNeighbors, when given, holds for each leaf in
        /// getLeafs order 26 leaf indices (-1 for none) in the neighborDirections order;
        /// otherwise neighbours come from the grid.
        /// </summary>
        public BCIrregularOctree(LeafInitiator leafInitiator, object initiatorData, BCIrregularOctreeDescriptor descriptor)
        {
            build(leafInitiator, initiatorData, descriptor.min, descriptor.max, descriptor.sceneLeafLength, descriptor.sceneTreeDepth, descriptor.sceneDrawDepth,
                descriptor.hasBuildDescriptor ? descriptor.buildDescriptor : null, descriptor.leafNeighbors);
        }

        public BCIrregularOctree(LeafInitiator leafInitiator, object initiatorData, BoundingBox box, float leafLength, int drawDepth)
        {
            build(leafInitiator, initiatorData, box.Min, box.Max, leafLength, 0, drawDepth, null, null);
        }

        private static int cellCount(float length, float leafLength)
        {
            if (leafLength <= 0)
            {
                return 1;
            }
            // A small tolerance keeps 10 / 2.5 at 4 cells instead of 5 after rounding errors.
            return Math.Max(1, (int)Math.Ceiling(length / leafLength - 0.0001f));
        }

        private void build(LeafInitiator leafInitiator, object initiatorData, Vector3 min, Vector3 max, float leafLength, int minTreeDepth, int drawDepth, float[] buildDescriptor, int[][] leafNeighbors)
        {
            Vector3 size = max - min;
            int nx = cellCount(size.X, leafLength);
            int ny = cellCount(size.Y, leafLength);
            int nz = cellCount(size.Z, leafLength);
            Vector3 leafSize = new Vector3(size.X / nx, size.Y / ny, size.Z / nz);

            int depth = 0;
            while ((1 << depth) < Math.Max(nx, Math.Max(ny, nz)))
            {
                depth++;
            }
            depth = Math.Max(depth, minTreeDepth);

            bool[, ,] wanted = null;
            if (buildDescriptor != null)
            {
                wanted = new bool[nx, ny, nz];
                for (int p = 0; p + 2 < buildDescriptor.Length; p += 3)
                {
                    int i = (int)Math.Floor((buildDescriptor[p] - min.X) / leafSize.X);
                    int j = (int)Math.Floor((buildDescriptor[p + 1] - min.Y) / leafSize.Y);
                    int k = (int)Math.Floor((buildDescriptor[p + 2] - min.Z) / leafSize.Z);
                    // A point on the max face belongs to the last cell.
                    i = Math.Min(i, nx - 1);
                    j = Math.Min(j, ny - 1);
                    k = Math.Min(k, nz - 1);
                    if (i >= 0 && j >= 0 && k >= 0)
                    {
                        wanted[i, j, k] = true;
                    }
                }
            }

            BCOctree<T>[, ,] leafGrid = new BCOctree<T>[nx, ny, nz];
            if (depth == 0)
            {
                // A single cell: this node is the only leaf.
                setBox(min, min + leafSize, 0);
                if (leafInitiator != null)
                {
                    setData(leafInitiator(initiatorData, this));
                }
                leafGrid[0, 0, 0] = this;
            }
            else
            {
                for (int i = 0; i < nx; i++)
                {
                    for (int j = 0; j < ny; j++)
                    {
                        for (int k = 0; k < nz; k++)
                        {
                            if (wanted == null || wanted[i, j, k])
                            {
                                Vector3 leafCenter = min + new Vector3((i + 0.5f) * leafSize.X, (j + 0.5f) * leafSize.Y, (k + 0.5f) * leafSize.Z);
                                leafGrid[i, j, k] = new BCOctree<T>(null, leafInitiator, initiatorData, leafCenter, leafSize.X, leafSize.Y, leafSize.Z, 0, drawDepth, false);
                            }
                        }
                    }
                }

                BCOctree<T>[, ,] level = leafGrid;
                for (int treeLevel = 1; treeLevel < depth; treeLevel++)
                {
                    BCOctree<T>[, ,] upper = new BCOctree<T>[(level.GetLength(0) + 1) / 2, (level.GetLength(1) + 1) / 2, (level.GetLength(2) + 1) / 2];
                    for (int i = 0; i < upper.GetLength(0); i++)
                    {
                        for (int j = 0; j < upper.GetLength(1); j++)
                        {
                            for (int k = 0; k < upper.GetLength(2); k++)
                            {
                                BCOctree<T>[] children = gatherChildren(level, i, j, k);
                                if (children != null)
                                {
                                    BoundingBox box = unionOf(children);
                                    upper[i, j, k] = new BCOctree<T>(null, (box.Min + box.Max) / 2, box.Max.X - box.Min.X, box.Max.Y - box.Min.Y, box.Max.Z - box.Min.Z,
                                        children, treeLevel, drawDepth, leafInitiator, initiatorData);
                                }
                            }
                        }
                    }
                    level = upper;
                }

                // The top level has at most 2x2x2 cells, which become this node's children.
                BCOctree<T>[] rootChildren = gatherChildren(level, 0, 0, 0);
                BoundingBox rootBox = rootChildren == null ? new BoundingBox(min, max) : unionOf(rootChildren);
                setBox(rootBox.Min, rootBox.Max, depth);
                for (int s = 0; rootChildren != null && s < 8; s++)
                {
                    if (rootChildren[s] != null)
                    {
                        rootChildren[s].parent = this;
                        setChild(rootChildren[s], s);
                    }
                }
                if (depth == drawDepth && leafInitiator != null)
                {
                    setData(leafInitiator(initiatorData, this));
                }
            }

            linkNeighbors(leafGrid, leafSize, leafNeighbors);
        }

        private void setBox(Vector3 boxMin, Vector3 boxMax, int depth)
        {
            treeDepth = depth;
            center = (boxMin + boxMax) / 2;
            bounding = new BCCubeBounding(boxMin, boxMax, null);
        }

        /// <summary>
        /// The eight cells (2i..2i+1, 2j..2j+1, 2k..2k+1) in slot order, or null when all are
        /// missing.
        /// </summary>
        private static BCOctree<T>[] gatherChildren(BCOctree<T>[, ,] level, int i, int j, int k)
        {
            BCOctree<T>[] children = null;
            for (int a = 0; a < 2; a++)
            {
                for (int b = 0; b < 2; b++)
                {
                    for (int c = 0; c < 2; c++)
                    {
                        int x = 2 * i + a, y = 2 * j + b, z = 2 * k + c;
                        if (x < level.GetLength(0) && y < level.GetLength(1) && z < level.GetLength(2) && level[x, y, z] != null)
                        {
                            if (children == null)
                            {
                                children = new BCOctree<T>[8];
                            }
                            children[a * 4 + b * 2 + c] = level[x, y, z];
                        }
                    }
                }
            }
            return children;
        }

        private static BoundingBox unionOf(BCOctree<T>[] children)
        {
            BoundingBox result = new BoundingBox(new Vector3(float.PositiveInfinity), new Vector3(float.NegativeInfinity));
            for (int s = 0; s < children.Length; s++)
            {
                if (children[s] != null)
                {
                    BoundingBox box = children[s].bounding.getTransformedBounding();
                    BCCubeBounding.widen(ref result, box.Min);
                    BCCubeBounding.widen(ref result, box.Max);
                }
            }
            return result;
        }

        /// <summary>
        /// Gives every leaf its 26 neighbours and the shared directions, slot order x, then y,
        /// then z, each -, 0, + with the all-zero offset left out, as in calculateNeighbors.
        /// </summary>
        private void linkNeighbors(BCOctree<T>[, ,] leafGrid, Vector3 leafSize, int[][] leafNeighbors)
        {
            Vector3[] directions = new Vector3[26];
            int slot = 0;
            for (int dx = -1; dx <= 1; dx++)
                for (int dy = -1; dy <= 1; dy++)
                    for (int dz = -1; dz <= 1; dz++)
                        if (dx != 0 || dy != 0 || dz != 0)
                            directions[slot++] = new Vector3(dx * leafSize.X, dy * leafSize.Y, dz * leafSize.Z);

            List<BCOctree<T>> leafs = getLeafs();
            if (leafNeighbors != null)
            {
                for (int i = 0; i < leafs.Count && i < leafNeighbors.Length; i++)
                {
                    for (int s = 0; s < 26 && s < leafNeighbors[i].Length; s++)
                    {
                        int index = leafNeighbors[i][s];
                        leafs[i].neighbors[s] = index >= 0 && index < leafs.Count ? leafs[index] : null;
                    }
                }
            }
            else
            {
                for (int i = 0; i < leafGrid.GetLength(0); i++)
                    for (int j = 0; j < leafGrid.GetLength(1); j++)
                        for (int k = 0; k < leafGrid.GetLength(2); k++)
                        {
                            if (leafGrid[i, j, k] == null)
                                continue;
                            slot = 0;
                            for (int dx = -1; dx <= 1; dx++)
                                for (int dy = -1; dy <= 1; dy++)
                                    for (int dz = -1; dz <= 1; dz++)
                                    {
                                        if (dx == 0 && dy == 0 && dz == 0)
                                            continue;
                                        int x = i + dx, y = j + dy, z = k + dz;
                                        if (x >= 0 && y >= 0 && z >= 0 && x < leafGrid.GetLength(0) && y < leafGrid.GetLength(1) && z < leafGrid.GetLength(2))
                                            leafGrid[i, j, k].neighbors[slot] = leafGrid[x, y, z];
                                        slot++;
                                    }
                        }
            }

            for (int i = 0; i < leafs.Count; i++)
            {
                leafs[i].neighborDirections = directions;
            }
        }

        /// <summary>
        /// Stores, on each of this tree's leaves named in intersections (leaf index in getLeafs
        /// order), the indices of the other octree's leaves it overlaps; the transition boxes are
        /// kept on the root.
        /// </summary>
        public void calculateOtherOctreeIntersections(string otherOctreeId, BCOrientedCubeBounding[] transitionBoundings, List<BCPair<int, int[]>> intersections)
        {
            setOctreeTransBoundings(otherOctreeId, transitionBoundings);
            List<BCOctree<T>> leafs = getLeafs();
            for (int i = 0; i < intersections.Count; i++)
            {
                if (intersections[i].a >= 0 && intersections[i].a < leafs.Count)
                {
                    leafs[intersections[i].a].setOtherOctreeIntersections(otherOctreeId, intersections[i].b);
                }
            }
        }
    }
}
