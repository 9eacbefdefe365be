using System;
using System.Collections.Generic;
using SyveVel.Common.Bounding;
using SyveVel.Util;
using SyveVel.Util.Sort.Octree;
using Insulin.Scene;
using Microsoft.Xna.Framework;

namespace Insulin.Scene.Object.Dynamic
{
    /// <summary>
    /// Represents a part of a SceneObject that can be in many Scenes at once.
    /// SceneObjects should use a sceneObjectPart when they are created.
    /// </summary>
    public abstract class INDynamicSceneObjectPart<D> : INScenePart<D>
    {
        /*
         * This list is specifically created to hold the nodes that hold this part.
         * If a part is in two scenes, Node1 -> DynamicPart.Count = 1, Node2 -> DynamicPart.Count = 1
         * because in the node itself we are only storing the sceneObjectPart once, but this nodes here
         * will hold that 
         */
        private BCPooledLinkedList<LinkedListNode<INScenePart<D>>> mySceneNodeHandles = new BCPooledLinkedList<LinkedListNode<INScenePart<D>>>(8);

        private BCPooledLinkedList<INSceneNode<D>> newSceneIntersectingCache = new BCPooledLinkedList<INSceneNode<D>>(4);
        
        /// <summary>
        /// Create a dynamic part that contains data with an specified owner and type. You can specify a concrete type which behaves polimorphically.
        /// The component of the Object used is determined by the part type.
        /// </summary>
        public INDynamicSceneObjectPart(INSceneObject<D> owner, int partType, int concretePartType) : base(owner, partType, concretePartType)
        {

        }

        /// <summary>
        /// Part must know the scene that it is going to be into. This should increase performance when
        /// There are many visible nodes that exist on both scenes (MINIMAP).
        /// This method call may take a lot of time and work, so it should be called when really necessary.
        /// </summary>
        /// <param name="newScene"></param>
        public void calculateIntersectingCache(INScene<D> newScene)
        {
            // The cache holds nodes of one target scene only; clearing it first keeps nodes from
            // an earlier target out of the result.
            newSceneIntersectingCache.clear();

            LinkedListNode<INSceneNode<D>> myNodeIt = this.intersecctingNodes.First();
            List<BCOctree<INSceneNode<D>>> newSceneNodes = newScene.octree.getLeafs();

            while (myNodeIt != null)
            {
                // Each node that currently holds this part gives the leaf indices it overlaps in
                // the other scene's octree, or null when none are known; those indices are then
                // used as positions in newScene's leaf list.
                int[] cache = myNodeIt.Value.owner.getOtherOctreeIntersections(newScene.getSceneId());

                if (cache != null)
                {
                    for (int i = 0; i < cache.Length; i++)
                        this.addUnrepeated(newSceneNodes[cache[i]].getData());
                }

                myNodeIt = myNodeIt.Next;
            }
        }

        /// <summary>
        /// Adds an unrepeated node in the scene target
        /// </summary>
        /// <param name="node"></param>
        private void addUnrepeated(INSceneNode<D> node)
        {
            bool isRepeated = false;
            LinkedListNode<INSceneNode<D>> newSceneNodesIt = this.newSceneIntersectingCache.First();
            while (newSceneNodesIt != null)
            {
                if (newSceneNodesIt.Value == node)
                {
                    isRepeated = true;
                    break;
                }
                newSceneNodesIt = newSceneNodesIt.Next;
            }
            BCBoundingVolume myBounds = getBounding();
            // Two checks are applied: a node already in the cache is skipped, and a node the
            // part's current bounding does not reach is left out even if it appears in the
            // precomputed overlaps. The duplicate test is linear, which is fine for the small
            // cache.
            if (!isRepeated && myBounds.Intersects(node.owner.bounding))
                this.newSceneIntersectingCache.AddLast(node);
        }

        /// <summary>
        /// A dynamic part can only change its scene once it has been removed from every node
        /// </summary>
        public override void onSetScene(INScene<D> scene)
        {
            // Any remaining handle still ties this part to a node of the current scene, so
            // changing scene first would leave stale links that could no longer be reached for
            // removal.
            if (mySceneNodeHandles.Count() > 0)
                throw new Exception("A dynamic part must be removed from any node before setScene is attempted");

            base.onSetScene(scene);
        }

        /// <summary>
        /// Adds the part to the Scene, to all regions this Part occupies
        /// If it has previously calculated a cache, then we will use it [least amount of work]
        /// </summary>
        public void addToScene(INScene<D> newScene)
        {
            /*
             * If our cache is up to date then we dont have to do lots of calculus,
             * just take the first list node and add it to the node
             */
            if ((newSceneIntersectingCache.Count() == 0) || (newSceneIntersectingCache.First().Value.scene != newScene))
            {
                newSceneIntersectingCache.clear();

                /*
                 * This is the [most hight depth] for integrating to a node in a scene.
                 */
                int depthToIntegrateNodes;
                // Visual parts are attached higher in the tree, at treeDepth minus sceneDrawDepth,
                // so they sit in the nodes the draw pass walks. For example, with treeDepth 6 and
                // sceneDrawDepth 2 they attach at depth 4, while collision parts go down to the
                // leaf depth 6.
                if (partType == (int)INScenePart<D>.Type.DYNAMIC_VIS_TYPE)
                    depthToIntegrateNodes = newScene.octree.treeDepth - newScene.sceneDrawDepth;
                else
                    depthToIntegrateNodes = newScene.octree.treeDepth;

                //preguntar por los nodos con los que voy a interectar en ese deep
                List<BCOctree<INSceneNode<D>>> octreeNodeMinimoIntersectNodes = new List<BCOctree<INSceneNode<D>>>();
                BCBoundingVolume bounding = getBounding();
                newScene.octree.getCoincident(ref octreeNodeMinimoIntersectNodes, ref bounding, depthToIntegrateNodes);

                int i;
                for (i = 0; i < octreeNodeMinimoIntersectNodes.Count; ++i)
                {
                    /*
                     * These are the intersecting nodes for this element [could be the root, or any other child]
                     */
                    addToNode(octreeNodeMinimoIntersectNodes[i].getData()); // Gather the exact node containing this element, and add it there
                }
            }
            else
            {
                // Each cached node is taken off the cache as soon as it is added, so the cache is
                // empty afterwards and cannot be replayed by mistake.
                while (newSceneIntersectingCache.Count() > 0)
                {
                    LinkedListNode<INSceneNode<D>> node = newSceneIntersectingCache.First();
                    addToNode(node.Value);
                    newSceneIntersectingCache.Remove(node);
                }
            }
        }

        /// <summary>
        /// We suppose here that we know ahead that we are pushing the part to this scene. This method is used as a helper for addToScene
        /// </summary>
        public void addToNode(INSceneNode<D> node)
        {

            /*
             * Add the Element to a node using as row as possible
             */
            //add the SceneNode to a node
            intersecctingNodes.AddLast(node); //which nodes am i in [remove all references from them when object falls beyond relevant distance]

            if (partType == (int)INScenePart<D>.Type.DYNAMIC_VIS_TYPE)
            {
                // The list handle is kept so that removal can unlink the part in constant time.
                LinkedListNode<INScenePart<D>> positionOfThisPartInNode = node.getDynamicVisualParts().AddLast(this); //link the part with a node reference in the scene [will usually be postfix]
                mySceneNodeHandles.AddLast(positionOfThisPartInNode); //Store right side here, for updating its left side back in the node

                onAddition(node.data);
                // The node's owner is told it now holds visual data; removal sends the opposite
                // notice when no visual part is left.
                node.owner.notifyHasData();
            }
            else if (partType == (int)INScenePart<D>.Type.COLLISION_TYPE)
            {
                LinkedListNode<INScenePart<D>> positionOfThisPartInNode = node.getDynamicCollisionParts().AddLast(this);
                mySceneNodeHandles.AddLast(positionOfThisPartInNode);

                onAddition(node.data);
            }
            else
            {
                throw new Exception("Tried To add a node of an unknown type: " + partType);
            }
        }

        /// <summary>
        /// Removes this part from a particular node, we do this by going throug, looking the id for something we know is here
        /// </summary>
        public void removeFromNode(INSceneNode<D> node)
        {
            LinkedListNode<INSceneNode<D>> intersectingIt = intersecctingNodes.First(); //even though we should remove node and part reference simultaneosly, we check for it individually
                                                                        //to ensure safety when asking for removal. Here we already have the node, but we do not know for sure that its clean
            LinkedListNode<LinkedListNode<INScenePart<D>>> nodeHandleIt = mySceneNodeHandles.First();
            while (intersectingIt != null)
            {
                // Nodes are matched by id, not by reference, so a node passed in from elsewhere
                // still finds its entry here.
                if (intersectingIt.Value.id == node.id) //there exist such node here
                {
                    if (partType == (int)INScenePart<D>.Type.DYNAMIC_VIS_TYPE)
                    {
                        // Removing through the stored handle unlinks this part from the node's
                        // list directly, with no search, but it assumes the handle really belongs
                        // to that list.
                        intersectingIt.Value.getDynamicVisualParts().Remove(nodeHandleIt.Value); //just remove it here. We suppose here that we know its actually here!
                        onRemoval(node.data);

                        //--------removing a node must verify in the case the node is not holding any collision part!-----------
                        if (node.getDynamicVisualParts().Count() == 0 && node.getStaticVisualPartsCount() == 0) //here also check for static parts !!!
                        {
                            node.owner.notifyHasNoData();
                        }
                    }
                    else if (partType == (int)INScenePart<D>.Type.COLLISION_TYPE)
                    {
                        intersectingIt.Value.getDynamicCollisionParts().Remove(nodeHandleIt.Value);
                        onRemoval(node.data);
                    }
                    else
                    {
                        throw new Exception("Tried To remove a node of an unknown type: " + partType);
                    }
                    // The two lists are kept parallel: the handle at each position belongs to the
                    // node at the same position, so both entries must be removed together or later
                    // lookups pair the wrong handle with a node.
                    intersecctingNodes.Remove(intersectingIt); //build right away
                    mySceneNodeHandles.Remove(nodeHandleIt);
                    return;
                }
                intersectingIt = intersectingIt.Next;
                nodeHandleIt = nodeHandleIt.Next;
            }
        }

        public void removeFromScene()
        {
            // The request is forwarded to the scene when there is one; the actual unlinking
            // happens in removeFromSceneImpl.
            if ( this.owner != null && this.owner.owner != null )
                owner.owner.removeDynamicPart(this);
        }

        /// <summary>
        /// This method must be invoked from the main thread. if not, it could cause errors on the scene.
        /// </summary>
        public void removeFromSceneImpl(bool inSafeContext)
        {
            LinkedListNode<INSceneNode<D>> intersectingIt = intersecctingNodes.First();
            LinkedListNode<LinkedListNode<INScenePart<D>>> nodeHandleIt = mySceneNodeHandles.First();

            // Without a safe context, removal is allowed only when the first node's scene reports
            // it is thread safe; an empty node list also throws here, because there is no scene to
            // ask.
            if (!inSafeContext && (intersectingIt == null || !intersectingIt.Value.scene.isThreadSafe()))
            {
                throw new Exception("INDynamicSceneObjectPart -> removeFromSceneImpl() should only be called from a thread safe context");
            }

            while (intersecctingNodes.Count() > 0)
            {
                if (partType == (int)INScenePart<D>.Type.DYNAMIC_VIS_TYPE)
                {
                    intersectingIt.Value.getDynamicVisualParts().Remove(nodeHandleIt.Value);
                    onRemoval(intersectingIt.Value.data);

                    //-------------- removing a node must verify in the case the node is not holding any collision part!-----------
                    if (intersectingIt.Value.getDynamicVisualParts().Count() == 0 && intersectingIt.Value.getStaticVisualPartsCount() == 0)
                    {
                        intersectingIt.Value.owner.notifyHasNoData();
                    }
                }
                else if (partType == (int)INScenePart<D>.Type.COLLISION_TYPE)
                {
                    intersectingIt.Value.getDynamicCollisionParts().Remove(nodeHandleIt.Value);
                    onRemoval(intersectingIt.Value.data);
                }
                else
                {
                    throw new Exception("Tried To remove a node of an unknown type: " + partType);
                }
                intersecctingNodes.Remove(intersectingIt); //build right away
                mySceneNodeHandles.Remove(nodeHandleIt);

                // The heads are read again after each removal because the nodes just removed are
                // no longer valid iterators; the loop always works on the first pair until both
                // lists are empty.
                intersectingIt = intersecctingNodes.First();
                nodeHandleIt = mySceneNodeHandles.First();
            }
        }

        /// <summary>
        /// Parts are updated right after the owner is
        /// </summary>
        internal override void updatePart(GameTime gameTime)
        {
            // Distances are compared squared against sceneMaxDistanceSQ, which avoids a square
            // root. For example, a maximum distance of 100 corresponds to a stored value of 10000.
            if (owner.owner != null && Vector3.DistanceSquared(owner.owner.sceneCenter, this.getCenter()) > owner.owner.sceneMaxDistanceSQ)
            {
                // The whole owning object is removed, not just this part. The false flag is passed
                // to removeDynamicObject as given.
                owner.owner.removeDynamicObject((INDynamicSceneObject<D>)(object)this.owner, false);
            }
            base.updatePart(gameTime);
        }
    }
}
