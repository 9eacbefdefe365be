/*
 * Builds an 8 by 2 by 2 irregular octree and checks plane culling of its leaves and the neighbour
 * links between them. visibleCenters gathers the nodes getVisible reports and sorts their centres
 * by X, so the assertions do not depend on traversal order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Common.Threading.Pool;
using SyveVel.Util;
using SyveVel.Util.Sort.Octree;
using Xunit;

namespace Tests.SyveVel
{
    public class IrregularOctreeTests
    {
        static BCIrregularOctree<string> build()
        {
            // An 8 x 2 x 2 box with leaves of 2 gives a row of four leaves under a depth-2 root.
            return new BCIrregularOctree<string>((data, owner) => "leaf", null,
                new BoundingBox(Vector3.Zero, new Vector3(8, 2, 2)), 2, -1);
        }

        /// <summary>
        /// Sets up the shared thread pool only when none exists, before the pooled list is made, so
        /// later calls reuse it.
        /// </summary>
        static List<Vector3> visibleCenters(BCOctree<string> octree, Plane[] planes, bool ignoreEmpties)
        {
            if (BCThreadPool.instance == null)
            {
                BCThreadPool.init(4);
            }
            BCPooledLinkedList<BCOctree<string>> result = new BCPooledLinkedList<BCOctree<string>>();
            octree.getVisible(ref result, ref planes, ignoreEmpties, octree.treeDepth);
            List<Vector3> centers = new List<Vector3>();
            for (LinkedListNode<BCOctree<string>> node = result.First(); node != null; node = node.Next)
            {
                centers.Add(node.Value.center);
            }
            centers.Sort((a, b) => a.X.CompareTo(b.X));
            return centers;
        }

        [Fact]
        public void VisibleLeavesAreThoseNotWhollyOutsideThePlanes()
        {
            BCIrregularOctree<string> octree = build();
            Assert.Equal(2, octree.treeDepth);
            Assert.Equal(4, octree.getLeafs().Count);

            // The plane x = 3 has its positive side at larger X. The leaves centred at 5 and 7 lie
            // wholly on that side and drop out, while the leaf spanning 2 to 4 straddles the plane
            // and stays.
            Plane[] planes = { new Plane(Vector3.UnitX, -3) };
            Assert.Equal(new[] { new Vector3(1, 1, 1), new Vector3(3, 1, 1) }, visibleCenters(octree, planes, true));

            // Without ignoreEmpties only branches that were told they hold data are walked.
            octree.getLeafs()[1].notifyHasData();
            Assert.Equal(new[] { new Vector3(3, 1, 1) }, visibleCenters(octree, planes, false));
        }

        [Fact]
        public void LeavesKnowTheirGridNeighboursAndBoxesAreTight()
        {
            BCIrregularOctree<string> octree = build();
            List<BCOctree<string>> leafs = octree.getLeafs();
            // Slot 21 is (+x, 0, 0) and slot 4 is (-x, 0, 0).
            Assert.Same(leafs[1], leafs[0].neighbors[21]);
            Assert.Same(leafs[0], leafs[1].neighbors[4]);
            // The first leaf sits at the box's low X edge, so its -x slot has no neighbour.
            Assert.Null(leafs[0].neighbors[4]);
            // The direction to the +x neighbour is one leaf width, from centre x = 1 to centre x =
            // 3.
            Assert.Equal(new Vector3(2, 0, 0), leafs[0].neighborDirections[21]);
            Assert.Equal("leaf", leafs[3].getData());
            Assert.Equal(new Vector3(8, 2, 2), octree.bounding.getTransformedBounding().Max);
        }
    }
}
