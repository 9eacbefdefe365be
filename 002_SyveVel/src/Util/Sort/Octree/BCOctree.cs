/*
 * Builds and queries an axis-aligned octree over a box. Each node keeps its bounds, center, an
 * optional payload of type T and up to eight children, and leaves can link to up to 26 neighbors.
 * A tree is built either by recursive subdivision from a center and size, or by wrapping an
 * existing set of children. A leaf initiator callback creates payloads. A hasData flag bubbles up
 * through parents so culling can skip empty branches. Queries walk the tree by a remaining-depth
 * counter: culling split across pool workers, intersection lookup, leaf collection and neighbor
 * linking, pruning and debug drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Common;
using SyveVel.Common.Bounding;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Common.Threading.Pool;
using SyveVel.Common.Vertex;
using SyveVel.Environment.Mesh;
using SyveVel.Util.Procedural;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Sort.Octree
{
    public class BCOctree<T>
    {        
        /// <summary>
        /// Lock object that serializes handing out pooled arrays, since nodes may request them from
        /// several threads.
        /// </summary>
        private static object preInstancedFlag = new object();
        /// <summary>
        /// Static pools are shared by every tree of the same closed type T, not per instance.
        /// Arrays are handed out in index order and never returned.
        /// </summary>
        private static BCOctree<T>[][] preInstancedChildren = new BCOctree<T>[0][];
        private static int preInstancedChildrenPosition;
        private static BCOctree<T>[][] preInstancedNeighbors = new BCOctree<T>[0][];
        private static int preInstancedNeighborsPosition;
        /// <summary>
        /// Replaces both pools with fresh, pre-allocated arrays and rewinds their cursors. Arrays
        /// handed out earlier stay attached to the nodes that took them.
        /// </summary>
        public static void resetPreInstancedData(int preInstancedChildrenCount, int preInstancedNeighborsCount)
        {
            preInstancedChildrenPosition = 0; 
            preInstancedChildren = new BCOctree<T>[preInstancedChildrenCount][];
            for (int i = 0; i < preInstancedChildrenCount; i++)
            {
                preInstancedChildren[i] = new BCOctree<T>[8];
            }

            preInstancedNeighborsPosition = 0;
            preInstancedNeighbors = new BCOctree<T>[preInstancedNeighborsCount][];
            for (int i = 0; i < preInstancedNeighborsCount; i++)
            {
                preInstancedNeighbors[i] = new BCOctree<T>[26];
            }
        }

        /// <summary>
        /// Hands out the next unused 8-slot array and advances the cursor under the lock. Once the
        /// pool is used up, it falls back to allocating a new array on each call.
        /// </summary>
        private static BCOctree<T>[] getPreInstancedChildrenArray()
        {
            lock (preInstancedFlag)
            {
                BCOctree<T>[] result = null;
                if (preInstancedChildrenPosition < preInstancedChildren.Length)
                {
                    result = preInstancedChildren[preInstancedChildrenPosition];
                    preInstancedChildrenPosition++;
                }
                else
                {
                    result = new BCOctree<T>[8];
                }

                return result;
            }
        }

        /// <summary>
        /// Same scheme as the children pool, but hands out 26-slot arrays indexed like
        /// neighborDirections.
        /// </summary>
        private static BCOctree<T>[] getPreInstancedNeighborArray()
        {
            lock (preInstancedFlag)
            {
                BCOctree<T>[] result = null;
                if (preInstancedNeighborsPosition < preInstancedNeighbors.Length)
                {
                    result = preInstancedNeighbors[preInstancedNeighborsPosition];
                    preInstancedNeighborsPosition++;
                }
                else
                {
                    result = new BCOctree<T>[26];
                }

                return result;
            }
        }

        /// <summary>
        /// Called with the caller's opaque data and the node being built. The returned value
        /// becomes that node's payload.
        /// </summary>
        public delegate T LeafInitiator(object data, BCOctree<T> owner);
        private T data;

        /// <summary>
        /// Levels remaining below this node. Leaves sit at 0, and each child is built with its
        /// parent's value minus one.
        /// </summary>
        public int treeDepth;

        public BCCubeBounding bounding;
        public Vector3 center;
        /// <summary>
        /// Stays null until a non-null child is set, so childless nodes cost no array.
        /// </summary>
        private BCOctree<T>[] childrenArray;
        public Vector3[] neighborDirections;
        private BCOctree<T>[] neighbors_array;
        /// <summary>
        /// True when this node or any descendant has been flagged through notifyHasData.
        /// </summary>
        private bool hasData;

        public BCOctree<T> parent;

        /// <summary>
        /// Per-root culling state: planes, task lists and per-thread results. It is created lazily
        /// on the first getVisible.
        /// </summary>
        private BCOctreeData<T> octreeData;

        /// <summary>
        /// Setting null on a node without an array is a no-op and does not allocate. A non-null
        /// child pulls an array from the pool first.
        /// </summary>
        public void setChild(BCOctree<T> child, int position)
        {
            if (childrenArray == null && child != null)
            {
                childrenArray = getPreInstancedChildrenArray();
            }

            if (childrenArray != null)
            {
                childrenArray[position] = child;
            }
        }

        public BCOctree<T> getChild(int position)
        {
            if (childrenArray == null)
            {
                return null;
            }

            return childrenArray[position];
        }

        /// <summary>
        /// Reports 8 even when no array exists, so every child loop runs eight times and getChild
        /// simply returns null.
        /// </summary>
        public int getChildArraySize()
        {
            if (childrenArray != null)
            {
                return childrenArray.Length;
            }

            return 8;
        }

        public BCOctree<T>[] neighbors
        {
            // Allocates the 26-slot neighbor array from the pool on first read, so merely reading
            // the property reserves an array.
            get {
                if (neighbors_array == null)
                {
                    neighbors_array = getPreInstancedNeighborArray();
                }

                return neighbors_array;
            }

            set {
                neighbors_array = value;
            }
        }

        public T getData()
        {
            return data;
        }

        public void setData(T data)
        {
            this.data = data;
        }

        /// <summary>
        /// Keyed by another octree's id. The setters below keep only the first value stored per id.
        /// </summary>
        Dictionary<string, int[]> otherOctreeIntersections = new Dictionary<string, int[]>();
        Dictionary<string, BCOrientedCubeBounding[]> octreeTransBoundings = new Dictionary<string, BCOrientedCubeBounding[]>();

        protected BCOctree() { }

        public BCOctree(BCOctree<T> parent, LeafInitiator leafInitiator, object initiatorData, Vector3 center, float width, float height, float depth, int treeDepth, int drawDepth, bool generateChildren) {
            init(parent, leafInitiator, initiatorData, center, width, height, depth, treeDepth, drawDepth, generateChildren);
        }

        public BCOctree(BCOctree<T> parent, Vector3 center, float width, float height, float depth, int treeDepth, int drawDepth, bool generateChildren) {
            init(parent, null, null, center, width, height, depth, treeDepth, drawDepth, generateChildren);
        }
        
        /// <summary>
        /// Computes the box from the center and half extents. For example, center (0,0,0) and width
        /// 8 give X from -4 to 4. It then creates payloads and, if requested, recursive children.
        /// </summary>
        private void init(BCOctree<T> parent, LeafInitiator leafInitiator, object initiatorData, Vector3 center, float width, float height, float depth, int treeDepth, int drawDepth, bool generateChildren) {
            this.parent = parent;
            this.center = center;
            this.treeDepth = treeDepth;

            float halfWidth = width / 2;
            float halfHeight = height / 2;
            float halfDepth = depth / 2;

            Vector3 min = new Vector3(center.X - halfWidth, center.Y - halfHeight, center.Z - halfDepth);
            Vector3 max = new Vector3(center.X + halfWidth, center.Y + halfHeight, center.Z + halfDepth);

            bounding = new BCCubeBounding(min, max, null);

            // Payloads are created at the draw depth and at the bottom level. Nodes at or below
            // depth 0 stop here and get no children.
            if (treeDepth <= 0 || treeDepth == drawDepth) {
                if (leafInitiator != null) {
                    data = leafInitiator(initiatorData, this);
                }

                if (treeDepth <= 0) {
                    return;
                }
            }

            if (generateChildren) {
                float quarterWidth = halfWidth / 2;
                float quarterHeight = halfHeight / 2;
                float quarterDepth = halfDepth / 2;

                // The loops skip every combination that contains a zero, so exactly eight octants
                // remain. The child index is 4*(i==1)+2*(j==1)+(k==1): slot 0 is (-,-,-) and slot
                // 7 is (+,+,+).
                int current = 0;
                for (int i = -1; i <= 1; i++) {
                    for (int j = -1; j <= 1; j++) {
                        for (int k = -1; k <= 1; k++) {
                            if (i == 0 || j == 0 || k == 0) {
                                continue;
                            }

                            // Each child is offset by a quarter of the parent size and has half
                            // its extents. With width 8 at the origin, child 0 sits at X=-2 and
                            // spans 4.
                            Vector3 newCenter = new Vector3(center.X + i * quarterWidth, center.Y + j * quarterHeight, center.Z + k * quarterDepth);
                            setChild(new BCOctree<T>(this, leafInitiator, initiatorData, newCenter, halfWidth, halfHeight, halfDepth, treeDepth - 1, drawDepth, generateChildren), current);

                            current++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps children that were built elsewhere instead of subdividing. The passed array is
        /// adopted as is, not taken from the pool, and must have at least eight slots.
        /// </summary>
        public BCOctree(BCOctree<T> parent, Vector3 center, float width, float height, float depth, BCOctree<T>[] children, int treeDepth, int drawDepth, LeafInitiator leafInitiator, object leafInitiatorData) {
            this.parent = parent;
            this.center = center;
            this.treeDepth = treeDepth;

            float halfWidth = width / 2;
            float halfHeight = height / 2;
            float halfDepth = depth / 2;

            Vector3 min = new Vector3(center.X - halfWidth, center.Y - halfHeight, center.Z - halfDepth);
            Vector3 max = new Vector3(center.X + halfWidth, center.Y + halfHeight, center.Z + halfDepth);

            bounding = new BCCubeBounding(min, max, null);

            childrenArray = children;

            // Reparents each supplied child so that hasData propagation and upward walks reach
            // this new node.
            for (int i = 0; i < 8; i++)
            {
                if (children[i] != null)
                {
                    getChild(i).parent = this;
                }
            }
            
            // Unlike init, a payload is created only at the draw depth, never because treeDepth is
            // zero or below.
            if (treeDepth == drawDepth && leafInitiator != null) {
                data = leafInitiator(leafInitiatorData, this);
            }        
        }

        /// <summary>
        /// The first bounding set stored for an id wins. Later calls with the same id are ignored.
        /// </summary>
        public void setOctreeTransBoundings(string otherOctreeId, BCOrientedCubeBounding[] transBoundings) {
            if (!octreeTransBoundings.ContainsKey(otherOctreeId)) {
                octreeTransBoundings.Add(otherOctreeId, transBoundings);
            }
        }

        public BCOrientedCubeBounding[] getOctreeTransBoundings(string otherOctreeId) {
            return BCGeneralUtil.getValues<BCOrientedCubeBounding[]>(octreeTransBoundings, otherOctreeId);
        }

        public bool getHasData()
        {
            return hasData;
        }

        /// <summary>
        /// Walks up the parent chain and stops at the first ancestor that is already flagged, so
        /// repeated calls cost little.
        /// </summary>
        public void notifyHasData()
        {
            if (!hasData)
            {
                hasData = true;
                if (parent != null)
                {
                    parent.notifyHasData();
                }
            }
        }

        /// <summary>
        /// Clears the flag only when no child still has data. It then asks the parent to re-check,
        /// which stops at the first ancestor with another non-empty child.
        /// </summary>
        public void notifyHasNoData()
        {
            if (hasData)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (getChild(i) != null && getChild(i).hasData)
                    {
                        return;
                    }
                }

                hasData = false;
                if (parent != null)
                {
                    parent.notifyHasNoData();
                }
            }
        }
        
        /// <summary>
        /// Prunes subtrees and then drops the leaf cache, because the set of depth-0 nodes may have
        /// changed. It finally logs the static per-depth counters as they currently stand.
        /// </summary>
        public void invalidateOutsideOf(int minValidDepth, BCOrientedCubeBounding[] leafBoundings, BCContextLogger logger)
        {
            invalidateOutsideOfImpl(minValidDepth, leafBoundings, logger, "");
            leafCache = null;
            logCountLF(logger);
        }

        /// <summary>
        /// A child is kept and descended into if it intersects any of the given boundings, or if
        /// its depth is at least minValidDepth. Otherwise it is removed.
        /// </summary>
        private void invalidateOutsideOfImpl(int minValidDepth, BCOrientedCubeBounding[] leafBoundings, BCContextLogger logger, string logPrefix)
        {
            for (int i = 0; i < getChildArraySize(); i++)
            {
                logger.logMessage(logPrefix + "depth: " + treeDepth + ", child: " + i);
                if (getChild(i) != null)
                {
                    bool intersects = false;
                    for (int j = 0; j < leafBoundings.Length; j++)
                    {                        
                        if (leafBoundings[j].Intersects(getChild(i).bounding))
                        {
                            intersects = true;
                            break;
                        }
                    }

                    if (intersects || getChild(i).treeDepth >= minValidDepth)
                    {
                        logger.logMessage(logPrefix + "Intersects");
                        getChild(i).invalidateOutsideOfImpl(minValidDepth, leafBoundings, logger, logPrefix + "  ");
                    }                    
                    else if (i == getChildArraySize() - 1)
                    {
                        logger.logMessage(logPrefix + "last child null");
                        setChild(null, i);
                    }
                    else
                    {
                        // A rejected child in any other slot is removed by shifting later children
                        // down one slot and nulling the last slot. After this, slot order no
                        // longer matches octant positions.
                        logger.logMessage(logPrefix + "shifting");
                        for (int j = i; j < getChildArraySize() - 1; j++)
                        {
                            setChild(getChild(j+1), j);
                        }
                        setChild(null, getChildArraySize() - 1);
                        // Re-examines the same index, because it now holds the child shifted in
                        // from the next slot.
                        i--;
                    }
                }
                else
                {
                    logger.logMessage(logPrefix + "child is null");
                }
            }
        }

        /// <summary>
        /// Culls against the given planes to a fixed number of levels below this node. The work
        /// starts as a task on a pool worker, after which per-thread results are merged into the
        /// result list.
        /// </summary>
        public void getVisible(ref BCPooledLinkedList<BCOctree<T>> result, ref Plane[] planes, bool ignoreEmpties, int depth) {
            if (octreeData == null) {
                octreeData = new BCOctreeData<T>();
            }

            octreeData.planes = planes;

            BCWorkerThread worker = BCThreadPool.instance.getWorker();
            forkCull(null, ref worker, this, ref octreeData, ignoreEmpties, depth, -1);
            // After forkCull returns, every task recorded for this frame goes back to the task
            // pool for reuse on the next call.
            while (octreeData.currentFrameTasks.Count() > 0) {
                LinkedListNode<BCOctreeCullTask<T>> node = octreeData.currentFrameTasks.First();
                octreeData.tasksPool.push(node.Value);
                octreeData.currentFrameTasks.Remove(node);
            }
            
            // Moves nodes out of each named thread's result list into the caller's list. AddFirst
            // reverses their order relative to the source list.
            for (int i = 0; i < octreeData.threadNames.Count; i++) {
                string workerName = octreeData.threadNames[i];

                BCPooledLinkedList<BCOctree<T>> workerResult;
                octreeData.threadResults.TryGetValue(workerName, out workerResult);

                while (workerResult.Count() > 0) {
                    LinkedListNode<BCOctree<T>> node = workerResult.First();

                    result.AddFirst(node.Value);
                    workerResult.Remove(node);
                }
            }
        }

        /// <summary>
        /// Takes a pooled cull task and records it for this frame so getVisible can recycle it
        /// later. It then initializes the task for the given subtree and hands it to the worker.
        /// </summary>
        private void forkCull(BCSyncWorkerTask parentTask, ref BCWorkerThread worker, BCOctree<T> octree, ref BCOctreeData<T> octreeData, bool ignoreEmpties, int depth, int childNumber) {
                BCOctreeCullTask<T> currentTask = octreeData.tasksPool.pop();
                octreeData.currentFrameTasks.AddFirst(currentTask);

                currentTask.init(parentTask, ref octree, ref octreeData, ignoreEmpties, depth, childNumber);

                worker.setTaskSync(currentTask);
        }

        /// <summary>
        /// Depth counts levels still to descend, and nodes exactly that many levels down are
        /// collected. For example, depth 2 from the root yields visible grandchildren. Boxes
        /// outside the planes end their whole branch.
        /// </summary>
        public void getVisibleMultithreaded(BCSyncWorkerTask parentTask, ref BCOctreeData<T> octreeData, ref BCPooledLinkedList<BCOctree<T>> result, bool ignoreEmpties, int depth, int childNumber) {
            if (depth < 0 || bounding.outside(octreeData.planes)) {
                return;
            }

            if (depth == 0) {
                result.AddFirst(this);
                return;
            }

            for (int i = 0; i < getChildArraySize(); i++) {
                if (getChild(i) != null) {
                    // Children without data are skipped unless ignoreEmpties is set.
                    if (getChild(i).hasData || ignoreEmpties) {
                        BCWorkerThread worker;
                        // Forks onto an idle worker when one is free. Otherwise the child is
                        // processed on the current thread, so the traversal still completes.
                        if (BCThreadPool.instance.getWorker(out worker)) {
                            forkCull(parentTask, ref worker, getChild(i), ref octreeData, ignoreEmpties, depth - 1, i);
                        } else {
                            getChild(i).getVisibleMultithreaded(parentTask, ref octreeData, ref result, ignoreEmpties, depth - 1, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sequentially collects the nodes exactly depth levels down whose boxes, and whose
        /// ancestors' boxes, intersect the given volume.
        /// </summary>
        public void getCoincident(ref List<BCOctree<T>> coincident, ref BCBoundingVolume bounding, int depth) {
            if (!this.bounding.Intersects(bounding)) {
                return;
            }
            
            if (depth == 0) {
                coincident.Add(this);
                return;
            }

            for (int i = 0; i < getChildArraySize(); i++) {
                if (getChild(i) != null) {
                    getChild(i).getCoincident(ref coincident, ref bounding, depth - 1);
                }
            }
        }

        /// <summary>
        /// Links each leaf to the leaves that touch it. Expects at least one leaf, and takes the
        /// step size from the first leaf, so every leaf is assumed to have the same size.
        /// </summary>
        public void calculateNeighbors(BCContextLogger logger) {
            List<BCOctree<T>> leafs = getLeafs();
            Vector3 leaf0 = leafs[0].bounding.getTransformedBounding().Min;
            Vector3 leaf1 = leafs[0].bounding.getTransformedBounding().Max;

            float dist_x = Math.Abs(leaf1.X - leaf0.X);
            float dist_y = Math.Abs(leaf1.Y - leaf0.Y);
            float dist_z = Math.Abs(leaf1.Z - leaf0.Z);

            // The 26 offsets run x, then y, then z, over -1, 0 and 1 steps, with the zero offset
            // left out. For example, index 4 is one step in -X and index 21 is one step in +X.
            neighborDirections = new Vector3[26];

            neighborDirections[0]  = new Vector3(-dist_x, -dist_y, -dist_z);
            neighborDirections[1]  = new Vector3(-dist_x, -dist_y,       0);
            neighborDirections[2]  = new Vector3(-dist_x, -dist_y,  dist_z);
            neighborDirections[3]  = new Vector3(-dist_x,       0, -dist_z);
            neighborDirections[4]  = new Vector3(-dist_x,       0,       0);
            neighborDirections[5]  = new Vector3(-dist_x,       0,  dist_z);
            neighborDirections[6]  = new Vector3(-dist_x,  dist_y, -dist_z);
            neighborDirections[7]  = new Vector3(-dist_x,  dist_y,       0);
            neighborDirections[8]  = new Vector3(-dist_x,  dist_y,  dist_z);
            neighborDirections[9]  = new Vector3(      0, -dist_y, -dist_z);
            neighborDirections[10] = new Vector3(      0, -dist_y,       0);
            neighborDirections[11] = new Vector3(      0, -dist_y,  dist_z);
            neighborDirections[12] = new Vector3(      0,       0, -dist_z);
            neighborDirections[13] = new Vector3(      0,       0,  dist_z);
            neighborDirections[14] = new Vector3(      0,  dist_y, -dist_z);
            neighborDirections[15] = new Vector3(      0,  dist_y,       0);
            neighborDirections[16] = new Vector3(      0,  dist_y,  dist_z);
            neighborDirections[17] = new Vector3( dist_x, -dist_y, -dist_z);
            neighborDirections[18] = new Vector3( dist_x, -dist_y,       0);
            neighborDirections[19] = new Vector3( dist_x, -dist_y,  dist_z);
            neighborDirections[20] = new Vector3( dist_x,       0, -dist_z);
            neighborDirections[21] = new Vector3( dist_x,       0,       0);
            neighborDirections[22] = new Vector3( dist_x,       0,  dist_z);
            neighborDirections[23] = new Vector3( dist_x,  dist_y, -dist_z);
            neighborDirections[24] = new Vector3( dist_x,  dist_y,       0);
            neighborDirections[25] = new Vector3( dist_x,  dist_y,  dist_z);

            // Compares each pair of leaves, so the work grows with the square of the leaf count. A
            // neighbor is matched when the leaf's Min corner plus an offset lands within epsilon
            // of the other leaf's Min corner.
            for (int i = 0; i < leafs.Count; i++) {
                logger.logMessage("child: " + i + " of " + leafs.Count);

                Vector3 child = leafs[i].bounding.getTransformedBounding().Min;

                for (int j = 0; j < leafs.Count; j++) {
                    if (i == j) {
                        continue;
                    } else {
                        Vector3 neighbor = leafs[j].bounding.getTransformedBounding().Min;

                        for (int k = 0; k < 26; k++) {
                            float dist = Vector3.Distance(child + neighborDirections[k], neighbor);
                            if (dist < BCMathUtil.EPSILON) {
                                leafs[i].neighbors[k] = leafs[j];
                                break;
                            }
                        }
                    }
                }

                // Every leaf shares the same direction array as the node this was called on.
                leafs[i].neighborDirections = neighborDirections;
            }
        }

        /// <summary>
        /// Built on the first getLeafs call and cleared only by invalidateOutsideOf. Changing
        /// children any other way leaves the cache as it was.
        /// </summary>
        private List<BCOctree<T>> leafCache;

        /// <summary>
        /// Collects only nodes whose treeDepth is exactly 0. Nodes built below zero are not
        /// included.
        /// </summary>
        public List<BCOctree<T>> getLeafs() {
            if (leafCache == null) {
                leafCache = new List<BCOctree<T>>();
                populateTreeDepthChildren(leafCache, this);
            }

            return leafCache;
        }

        /// <summary>
        /// Static diagnostic tallies shared by every tree of type T. They accumulate across countLF
        /// calls until resetCountLF is called.
        /// </summary>
        private static int count6 = 0;
        private static int count5 = 0;
        private static int count4 = 0;
        private static int count3 = 0;
        private static int count2 = 0;
        private static int count1 = 0;
        private static int count0 = 0;
        private static int countM1 = 0;
        /// <summary>
        /// Recursively tallies nodes at depths 6 through -1 into the static counters. Nodes at
        /// other depths are walked but not counted.
        /// </summary>
        public void countLF() {
            if (treeDepth == 6) {
                count6++;
            }

            if (treeDepth == 5) {
                count5++;
            }

            if (treeDepth == 4) {
                count4++;
            }

            if (treeDepth == 3) {
                count3++;
            }

            if (treeDepth == 2) {
                count2++;
            }

            if (treeDepth == 1) {
                count1++;
            }

            if (treeDepth == 0) {
                count0++;
            }

            if (treeDepth == -1) {
                countM1++;
            }

            for (int i = 0; i < getChildArraySize(); i++) {
                if (getChild(i) != null) {
                    getChild(i).countLF();
                }
            }
        }

        public void resetCountLF() {
            count6 = 0;
            count5 = 0;
            count4 = 0;
            count3 = 0;
            count2 = 0;
            count1 = 0;
            count0 = 0;
            countM1 = 0;
        }

        public void logCountLF(BCContextLogger logger) {
            logger.logMessage("count 6: " + count6);
            logger.logMessage("count 5: " + count5);
            logger.logMessage("count 4: " + count4);
            logger.logMessage("count 3: " + count3);
            logger.logMessage("count 2: " + count2);
            logger.logMessage("count 1: " + count1);
            logger.logMessage("count 0: " + count0);
            logger.logMessage("count -1: " + countM1);
        }

        /// <summary>
        /// Depth-first collection in child-slot order. It returns on a depth-0 node without
        /// visiting its children.
        /// </summary>
        private void populateTreeDepthChildren(List<BCOctree<T>> treeDepthChildren, BCOctree<T> octree) {
            if (octree.treeDepth == 0) {
                treeDepthChildren.Add(octree);
                return;
            }

            for (int i = 0; i < octree.getChildArraySize(); i++) {
                if (octree.getChild(i) != null) {
                    populateTreeDepthChildren(treeDepthChildren, octree.getChild(i));
                }
            }
        }

        /// <summary>
        /// As with the boundings, the first intersection list stored for an id wins.
        /// </summary>
        public void setOtherOctreeIntersections(string otherOctreeId, int[] intersections) {
            if (!otherOctreeIntersections.ContainsKey(otherOctreeId)) {
                otherOctreeIntersections.Add(otherOctreeId, intersections);
            }
        }

        public int[] getOtherOctreeIntersections(string otherOctreeId) {
            return BCGeneralUtil.getValues<int[]>(otherOctreeIntersections, otherOctreeId);
        }
        
        /// <summary>
        /// Convenience overload. Its meshes are local, so cubes are rebuilt on every call and not
        /// kept.
        /// </summary>
        public void draw(GraphicsDevice device, Color leafColor, Color drawColor, GameTime gameTime, int depth, int drawDepth) {
            BCMesh ignore = null;
            BCMesh ignore2 = null;
            draw(device, leafColor, ref ignore, drawColor, ref ignore2, gameTime, depth, drawDepth);
        }

        /// <summary>
        /// Depth counts down as the walk descends. Nodes at depth 0 draw the leaf cube and stop,
        /// and nodes at drawDepth draw the draw cube and keep descending.
        /// </summary>
        public void draw(GraphicsDevice device, Color leafColor, ref BCMesh leafCube, Color drawColor, ref BCMesh drawCube, GameTime gameTime, int depth, int drawDepth) {
            if (depth == 0) {
                // The cube mesh is built once, sized from the first node that reaches this level.
                // It is then shared through the ref, so every node at this level is drawn at that
                // size, moved to its own center.
                if (leafCube == null) {
                    float halfWidth = (bounding.worker.Max.X - bounding.worker.Min.X) / 2;
                    float halfHeight = (bounding.worker.Max.Y - bounding.worker.Min.Y) / 2;
                    float halfDepth = (bounding.worker.Max.Z - bounding.worker.Min.Z) / 2;

                    leafCube = ProceduralModelers.CUBE_MODELER.createCube(
                        new Vector3(-halfWidth, -halfHeight, -halfDepth),
                        new Vector3( halfWidth, -halfHeight, -halfDepth),
                        new Vector3( halfWidth,  halfHeight, -halfDepth),
                        new Vector3(-halfWidth,  halfHeight, -halfDepth),
                        new Vector3(-halfWidth, -halfHeight,  halfDepth),
                        new Vector3( halfWidth, -halfHeight,  halfDepth),
                        new Vector3( halfWidth,  halfHeight,  halfDepth),
                        new Vector3(-halfWidth,  halfHeight,  halfDepth),
                        new BCVertexPosContainer());

                    BCMeshGraphicUtil.init(leafCube, device);
                    BCMeshGraphicUtil.setColorEffect(leafCube, leafColor, device);
                }
                
                leafCube.transform = Matrix.CreateTranslation(center);
                leafCube.Draw(gameTime);
                return;
            }

            // When drawDepth is 0, the branch above has already returned, so the draw cube is
            // never used.
            if (depth == drawDepth) {
                if (drawCube == null) {
                    float halfWidth = (bounding.worker.Max.X - bounding.worker.Min.X) / 2;
                    float halfHeight = (bounding.worker.Max.Y - bounding.worker.Min.Y) / 2;
                    float halfDepth = (bounding.worker.Max.Z - bounding.worker.Min.Z) / 2;

                    drawCube = ProceduralModelers.CUBE_MODELER.createCube(
                        new Vector3(-halfWidth, -halfHeight, -halfDepth),
                        new Vector3(halfWidth, -halfHeight, -halfDepth),
                        new Vector3(halfWidth, halfHeight, -halfDepth),
                        new Vector3(-halfWidth, halfHeight, -halfDepth),
                        new Vector3(-halfWidth, -halfHeight, halfDepth),
                        new Vector3(halfWidth, -halfHeight, halfDepth),
                        new Vector3(halfWidth, halfHeight, halfDepth),
                        new Vector3(-halfWidth, halfHeight, halfDepth),
                        new BCVertexPosContainer());

                    BCMeshGraphicUtil.init(drawCube, device);
                    BCMeshGraphicUtil.setColorEffect(drawCube, drawColor, device);
                }

                drawCube.transform = Matrix.CreateTranslation(center);
                drawCube.Draw(gameTime);
            }

            for (int i = 0; i < getChildArraySize(); i++) {
                if (getChild(i) != null) {
                    getChild(i).draw(device, leafColor, ref leafCube, drawColor, ref drawCube, gameTime, depth - 1, drawDepth);
                }
            }
        }
    }
}
