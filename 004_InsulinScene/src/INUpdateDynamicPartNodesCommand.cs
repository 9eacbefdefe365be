/*
 * Pooled deferred command that moves a dynamic object part between scene nodes. It removes the
 * part from each node in one pooled list, then adds it to each node in a second list. If the
 * owning object has no scene handle, it clears the part's intersecting nodes and both lists
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SyveVel.Util;

using Insulin.Scene.Object.Dynamic;

namespace Insulin.Scene
{
    public class INUpdateDynamicPartNodesCommand<D> : INDynamicCommand
    {
        private INDynamicSceneObjectPart<D> sceneObjectPart;
        private BCPooledLinkedList<INSceneNode<D>> toRemoveFrom;
        private BCPooledLinkedList<INSceneNode<D>> toAddTo;

        private BCObjectPool<INUpdateDynamicPartNodesCommand<D>> commandPool;

        public void init(INDynamicSceneObjectPart<D> sceneObjectPart, BCPooledLinkedList<INSceneNode<D>> toRemoveFrom, BCPooledLinkedList<INSceneNode<D>> toAddTo,
            BCObjectPool<INUpdateDynamicPartNodesCommand<D>> commandPool)
        {
            this.sceneObjectPart = sceneObjectPart;
            this.toRemoveFrom = toRemoveFrom;
            this.toAddTo = toAddTo;
            this.commandPool = commandPool;
        }

        public void execute()
        {
            // With no scene handle, the part is not linked into nodes. Its intersecting set is
            // emptied and the pending lists are dropped.
            if (((INDynamicSceneObject<D>)(object)sceneObjectPart.owner).mySceneHandle == null)
            {
                // The elements are removed one at a time through First(), so the collection is
                // never changed while it is being enumerated.
                while(sceneObjectPart.intersecctingNodes.Count() > 0)
                {
                    sceneObjectPart.intersecctingNodes.Remove(sceneObjectPart.intersecctingNodes.First());
                }

                toRemoveFrom.clear();
                toAddTo.clear();
            }
            else
            {
                // The lists are walked by their Next links. A list with no nodes gives null at
                // once, so the loop does nothing.
                var node = toRemoveFrom.First();

                while (node != null)
                {
                    sceneObjectPart.removeFromNode(node.Value);

                    node = node.Next;
                }

                // Removals run before additions, so a node found in both lists still holds the
                // part at the end.
                node = toAddTo.First();

                while (node != null)
                {
                    sceneObjectPart.addToNode(node.Value);

                    node = node.Next;
                }
            }

            commandPool.push(this);
        }
    }
}
