/*
 * Holds what one octree node of a scene carries: static and dynamic visual and collision parts,
 * the aux and point lights attached to it, and skirmish spaces that agents are reported to. It
 * also keeps collision verifiers, refreshed once per engine update. Light lists and dynamic part
 * lists are made on first use, either from static pools that initCachedLists fills and
 * clearCachedLists drops, or built fresh when a pool is null or empty. Ids come from a shared
 * counter under a static lock. Collision checks lock the node, refresh verifiers if the engine
 * tick moved on, and pick one verifier by the calling thread's name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SyveVel;
using SyveVel.Util;
using SyveVel.Util.Sort;
using SyveVel.Util.Sort.Octree;
using SyveVel.AI;
using SyveVel.AI.SkirmishSpace;
using SyveVel.Environment;
using SyveVel.Environment.Light.Shadows;
using SyveVel.Common.Bounding;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Script;
using Insulin.Scene;
using Insulin.Scene.Object;
using Insulin.Scene.Object.Collision;
using Insulin.Scene.Conditions.ConcreteConditions.AuxLight;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight;

namespace Insulin.Scene {
    /// <summary>
    /// Every static field here exists once per closed type, so nodes with different D have separate
    /// id counters, locks and pools.
    /// </summary>
    public class INSceneNode<D> {
        public static int COUNT = 0;
        private static object countFlag = new object();

        /// <summary>
        /// Per-node locks; each light list is created only once, even when several threads first
        /// touch the node at the same time.
        /// </summary>
        private object auxLightsFlag = new object(); //aux light control

        private object pointLightsFlag = new object(); //point light control

        public int id;//node id
        public INScene<D> scene;//in what scene this node resides
        public BCOctree<INSceneNode<D>> owner;

        private INCollisionVerifier<D>[] verifiers;// received collision verifiers
        /// <summary>
        /// Update tick of the last verifier fetch; starting at -2 makes the first call fetch
        /// whenever the engine's tick is -1 or more.
        /// </summary>
        private long currentUpdate = -2;

        public D data;//node data

        private BCPooledLinkedList<INAuxLight<D>> auxLights;//cached aux lights for the node
        private static object preInstancedAuxLightsFlag = new object();
        /// <summary>
        /// Pool of ready-made aux light lists, filled by initCachedLists and set to null by
        /// clearCachedLists; nodes take lists from its front.
        /// </summary>
        private static BCPooledLinkedList<BCPooledLinkedList<INAuxLight<D>>> preInstancedAuxLights;//cached aux lights instanced for performance
        private static void initPreInstancedAuxLights() {
            preInstancedAuxLights = new BCPooledLinkedList<BCPooledLinkedList<INAuxLight<D>>>();
            // 256 lists go in; once they are all taken, nodes build their own.
            for (int i = 0; i < 256; i++) {
                BCPooledLinkedList<INAuxLight<D>> list = new BCPooledLinkedList<INAuxLight<D>>(2);

                // Popping two iterators and pushing them back is the same warm-up initAuxLights
                // applies to lists it builds, so pooled and fresh lists start alike.
                BCPooledListIterator<INAuxLight<D>> it1 = list.popIterator();
                BCPooledListIterator<INAuxLight<D>> it2 = list.popIterator();
                list.pushIterator(it1);
                list.pushIterator(it2);

                INSceneNode<D>.preInstancedAuxLights.AddLast(list);
            }
        }
        private static void releasePreinstancedAuxLights() {
            preInstancedAuxLights = null;
        }
        private void initAuxLights() {
            // Lock order is the node flag first, then the static pool flag; the static lock guards
            // the pool shared by every node of this D.
            lock (auxLightsFlag) {
                if (auxLights == null) {
                    lock (preInstancedAuxLightsFlag) {
                        // A null pool (before initCachedLists or after clearCachedLists) or an
                        // empty one (all 256 taken) falls back to a fresh list.
                        if (preInstancedAuxLights != null && preInstancedAuxLights.Count() > 0) {
                            auxLights = preInstancedAuxLights.First().Value;
                            // Removing the first entry gives that list to this node alone.
                            preInstancedAuxLights.Remove(preInstancedAuxLights.First());
                        } else {
                            auxLights = new BCPooledLinkedList<INAuxLight<D>>(2);

                            BCPooledListIterator<INAuxLight<D>> it1 = auxLights.popIterator();
                            BCPooledListIterator<INAuxLight<D>> it2 = auxLights.popIterator();
                            auxLights.pushIterator(it1);
                            auxLights.pushIterator(it2);
                        }
                    }
                }
            }
        }
        public void addAuxLight(INAuxLight<D> auxLight) {
            initAuxLights();
            auxLights.AddLast(auxLight);
            // Called after the light is in the list, so the light can already be reached through
            // this node when it is notified.
            auxLight.notifyAddition();
        }
        /// <summary>
        /// Does not call initAuxLights, so asking takes no pooled list; a node that never got a
        /// light answers false.
        /// </summary>
        public bool hasAuxLights() {
            return auxLights != null && auxLights.Count() > 0;
        }
        /// <summary>
        /// Even on a node with no lights, this claims a list from the pool. Each popped iterator is
        /// rewound here and goes back through pushAuxLightsIterator.
        /// </summary>
        public BCPooledListIterator<INAuxLight<D>> popAuxLightsIterator() {
            initAuxLights();
            BCPooledListIterator<INAuxLight<D>> it = auxLights.popIterator();
            it.rewind();
            return it;
        }
        public void pushAuxLightsIterator(BCPooledListIterator<INAuxLight<D>> toRecycle) {
            initAuxLights();
            auxLights.pushIterator(toRecycle);
        }

        /// <summary>
        /// Uses the same lazy, pooled scheme as the aux light list, guarded by pointLightsFlag.
        /// </summary>
        private BCPooledLinkedList<INPointLight<D>> pointLights;
        private static object preInstancedPointLightsFlag = new object();
        private static BCPooledLinkedList<BCPooledLinkedList<INPointLight<D>>> preInstancedPointLights;//point lights instanced for performance
        private static void initPreInstancedPointLights() {
            preInstancedPointLights = new BCPooledLinkedList<BCPooledLinkedList<INPointLight<D>>>();
            for (int i = 0; i < 256; i++) {
                BCPooledLinkedList<INPointLight<D>> list = new BCPooledLinkedList<INPointLight<D>>(2);
                BCPooledListIterator<INPointLight<D>> it1 = list.popIterator();
                BCPooledListIterator<INPointLight<D>> it2 = list.popIterator();
                list.pushIterator(it1);
                list.pushIterator(it2);

                INSceneNode<D>.preInstancedPointLights.AddLast(list);
            }
        }
        private static void releasePreinstancedPointLights() {
            preInstancedPointLights = null;
        }
        private void initPointLights() {
            lock (pointLightsFlag) {
                if (pointLights == null) {
                    lock (preInstancedPointLightsFlag) {
                        if (preInstancedPointLights != null && preInstancedPointLights.Count() > 0) {
                            pointLights = preInstancedPointLights.First().Value;
                            preInstancedPointLights.Remove(preInstancedPointLights.First());
                        } else {
                            pointLights = new BCPooledLinkedList<INPointLight<D>>(2);

                            BCPooledListIterator<INPointLight<D>> it1 = pointLights.popIterator();
                            BCPooledListIterator<INPointLight<D>> it2 = pointLights.popIterator();
                            pointLights.pushIterator(it1);
                            pointLights.pushIterator(it2);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlike addAuxLight, the light is not notified of the addition.
        /// </summary>
        public void addPointLight(INPointLight<D> pointLight) {
            initPointLights();
            pointLights.AddLast(pointLight);
        }
        public bool hasPointLights() {
            // Reads without creating the list, so no pooled list is taken.
            return pointLights != null && pointLights.Count() > 0;
        }
        public BCPooledListIterator<INPointLight<D>> popPointLightsIterator() {
            initPointLights();
            BCPooledListIterator<INPointLight<D>> it = pointLights.popIterator();
            it.rewind();
            return it;
        }
        public void pushPointLightsIterator(BCPooledListIterator<INPointLight<D>> toRecycle) {
            initPointLights();
            pointLights.pushIterator(toRecycle);
        }

        private List<BCSkirmishSpace> covering;//skirmish covering spaces
        private List<BCPair<BCOrientedCubeBounding, BCSkirmishSpace>> intersecting;//skirmish intersecting spaces
        public void addCoveringSpace(BCSkirmishSpace space) {
            if (covering == null) {
                covering = new List<BCSkirmishSpace>();
            }

            covering.Add(space);
        }
        public void addIntersectingSpace(BCOrientedCubeBounding bounding, BCSkirmishSpace space) {
            if (intersecting == null) {
                intersecting = new List<BCPair<BCOrientedCubeBounding, BCSkirmishSpace>>();
            }

            intersecting.Add(new BCPair<BCOrientedCubeBounding, BCSkirmishSpace>(bounding, space));
        }
        /// <summary>
        /// Covering spaces are told about the agent every time; an intersecting space is told only
        /// when its stored bounding intersects the agent's volume. Both pass the engine's current
        /// draw counter, and lists that were never created are skipped.
        /// </summary>
        public void updateSpacesForAgent(BCSkirmishAgent agent, BCBoundingVolume agentVolume) {
            if (covering != null) {
                for (int i = 0; i < covering.Count; i++) {
                    covering[i].updateAgent(INEngine.instance.currentDraw, agent);
                }
            }
            if (intersecting != null) {
                for (int i = 0; i < intersecting.Count; i++) {
                    if (intersecting[i].a.Intersects(agentVolume)) {
                        intersecting[i].b.updateAgent(INEngine.instance.currentDraw, agent);
                    }
                }
            }
        }

        private List<INScenePart<D>> staticVisualParts;//static visual parts
        /// <summary>
        /// Creates the list on first request, so callers may add to the returned list directly.
        /// </summary>
        public List<INScenePart<D>> getStaticVisualParts() {
            if (staticVisualParts == null) {
                staticVisualParts = new List<INScenePart<D>>();
            }
            return staticVisualParts;
        }
        /// <summary>
        /// Counting does not create the list; it returns 0 when the list was never requested.
        /// </summary>
        public int getStaticVisualPartsCount() {
            if (staticVisualParts == null) {
                return 0;
            }
            return staticVisualParts.Count;
        }
        private List<INScenePart<D>> staticCollisionParts;//static collision parts
        public List<INScenePart<D>> getStaticCollisionParts() {
            if (staticCollisionParts == null) {
                staticCollisionParts = new List<INScenePart<D>>();
            }
            return staticCollisionParts;
        }
        public int getStaticCollisionPartsCount() {
            if (staticCollisionParts == null) {
                return 0;
            }
            return staticCollisionParts.Count;
        }

        /// <summary>
        /// Shared pool of part lists; it starts empty, so getPartList builds fresh lists until
        /// initCachedLists fills it.
        /// </summary>
        private static BCPooledLinkedList<BCPooledLinkedList<INScenePart<D>>> cachedLists = new BCPooledLinkedList<BCPooledLinkedList<INScenePart<D>>>();
		private static object cachedListsFlag = new object();
        /// <summary>
        /// Incremented on every getPartList call, whether the list comes from the pool or is fresh.
        /// </summary>
        private static int cacheListsCount = 0;
        /// <summary>
        /// Replaces the part list pool with 9000 lists and both light pools with 256 lists each.
        /// </summary>
        public static void initCachedLists() {
            cachedLists = new BCPooledLinkedList<BCPooledLinkedList<INScenePart<D>>>();
            for (int i = 0; i < 9000; i++) {
                BCPooledLinkedList<INScenePart<D>> list = new BCPooledLinkedList<INScenePart<D>>();
                cachedLists.AddLast(list);
                // Each pooled list is given ten null entries and then cleared before it is handed
                // out.
                for (int j = 0; j < 10; j++) {
                    list.AddLast((INScenePart<D>)null);
                }
                list.clear();
            }

            initPreInstancedAuxLights();
            initPreInstancedPointLights();
        }
        /// <summary>
        /// After this call, getPartList builds fresh lists until initCachedLists runs again, because
        /// cachedLists is null. Node light lists fall back to building fresh lists.
        /// </summary>
        public static void clearCachedLists() {
            cachedLists = null;

            releasePreinstancedAuxLights();
            releasePreinstancedPointLights();
        }
        /// <summary>
        /// Takes the first pooled list under cachedListsFlag, or builds a new one when the pool is
        /// null or empty; either way the list is out of the pool and belongs to the caller.
        /// </summary>
        private static BCPooledLinkedList<INScenePart<D>> getPartList() {
            cacheListsCount++;

            BCPooledLinkedList<INScenePart<D>> list;
            lock (cachedListsFlag) {
                if (cachedLists == null || cachedLists.Count() == 0) {
                    list = new BCPooledLinkedList<INScenePart<D>>();
                } else {
                    LinkedListNode<BCPooledLinkedList<INScenePart<D>>> node = cachedLists.First();
                    list = node.Value;
                    cachedLists.Remove(node);
                }
            }
            return list;
        }
        private BCPooledLinkedList<INScenePart<D>> dynamicVisualParts;//dynamic visual parts
        /// <summary>
        /// The first call per node draws a list from the shared pool; later calls return that same
        /// list.
        /// </summary>
        public BCPooledLinkedList<INScenePart<D>> getDynamicVisualParts() {
            if (dynamicVisualParts == null) {
                dynamicVisualParts = getPartList();
            }
            return dynamicVisualParts;
        }
        private BCPooledLinkedList<INScenePart<D>> dynamicCollisionParts;//dynamic collision parts
        public BCPooledLinkedList<INScenePart<D>> getDynamicCollisionParts() {
            if (dynamicCollisionParts == null) {
                dynamicCollisionParts = getPartList();
            }
            return dynamicCollisionParts;
        }

        /// <summary>
        /// The id is taken under a static lock shared by all constructors, so concurrent
        /// constructors get distinct ids.
        /// </summary>
        public INSceneNode(INScene<D> scene, BCOctree<INSceneNode<D>> owner) {
            this.scene = scene;
            this.owner = owner;
            lock (countFlag) {
                id = COUNT;
                COUNT++;
            }
        }

        /// <summary>
        /// Refreshes the verifiers at most once per engine update tick; testedForCollision calls it
        /// under lock(this). Example: with the engine at tick 5 and currentUpdate at 4, verifiers
        /// are fetched and currentUpdate becomes 5, and a second call during tick 5 keeps them.
        /// </summary>
        public void initCollisionVerifiers() {
            if (currentUpdate < INEngine.instance.currentUpdate) {
                currentUpdate = INEngine.instance.currentUpdate;
                verifiers = scene.nodesCollisionManager.getVerifiers();
            }
        }
        public bool testedForCollision(int collisionID) {
            lock (this) {
                initCollisionVerifiers();
            }

            INCollisionVerifier<D> verifier = null;
            lock (this) {
                // The calling thread's name must parse as a decimal integer that indexes into
                // verifiers; a thread named 3 uses verifiers[3], while an unnamed or non-numeric
                // thread throws here.
                verifier = verifiers[int.Parse(Thread.CurrentThread.Name)];
            }
            // Only the lookup is locked; the test itself runs on the verifier picked for this
            // thread.
            return verifier.testedForCollision(collisionID);
        }

        public override bool Equals(object obj) {
            // Equality is by id alone among nodes of the same D; null or any other type gives
            // false.
            if ((obj is INSceneNode<D>) && ((INSceneNode<D>)obj).id == id) {
                return true;
            }
            return false;
        }
    }
}
