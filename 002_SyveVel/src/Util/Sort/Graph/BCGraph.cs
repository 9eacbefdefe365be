using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using SyveVel.Util.Sort;
using SyveVel.Util.Sort.Graph;

namespace SyveVel.Util.Sort.Graph
{
	/// <summary>
	/// Fixed-capacity graph whose node ids are array slots; it acts as its own instantiator so the
	/// pool can create nodes bound to this graph.
	/// </summary>
	public class BCGraph<N, E> : BCInstantiator<BCGraphNode<N,E>>
	{
        #region Variables
        private BCGraphNode<N,E>[] nodes;
        private int emptyIndex;
        private BCObjectPool<BCGraphNode<N,E>> nodePool;
        #endregion

        #region BC Instantiator Methods
        public BCGraphNode<N,E> createInstance()
        {
            return new BCGraphNode<N,E>(this);        
        }
        #endregion

        #region Public Methods
        /// Constructor
        ///
        /// Creates a new empty graph with a given size limit.
        public BCGraph(int maxSize)
        {
            nodes = new BCGraphNode<N,E>[maxSize];  
            nodePool = new BCObjectPool<BCGraphNode<N,E>>(this);      
        }
    
        /// addNode
        ///
        /// Adds a new node to the graph.
        /// @param data is the data to be stored inside the node.
        /// @return the id of the new node in the graph.
        private BCPooledLinkedList<int> removedNodes = new BCPooledLinkedList<int>();
        public int addNode(N data)
        {
            int index = 0;
            if (removedNodes.Count() > 0)
            {
                // Freed ids are reused first, oldest removal first, so ids stay below maxSize and
                // the array never grows.
                index = removedNodes.First().Value;
                removedNodes.Remove(removedNodes.First());
            }
            else
            {
                // Returns -1 once every slot has been handed out and none was freed; callers must
                // check for it.
                if (emptyIndex >= nodes.Length)
                    return -1;

                index = emptyIndex;
                emptyIndex++;               
            }

            BCGraphNode<N,E> node = nodePool.pop();

            node.setId(index);
            node.setData(data);

            nodes[index] = node;

            return index;
        }

        /// removeNode
        ///
        /// Remove an existing node from the graph.
        /// @param index Is the node's id.
        public void removeNode(int index)
        {
            // Only the range is checked: an index already removed would be queued twice and its
            // null slot dereferenced.
            if ((index > -1 ) && (index < nodes.Length))
            {
                removedNodes.AddLast(index);   
                
                // Node is told of removal before it goes back to the pool, so it can drop its
                // links while still reachable.
                nodes[index].onRemoval();
                nodePool.push(nodes[index]);
                nodes[index] = null;
            }
        }

        /// getNode
        ///
        /// Retrieves a node from the graph.
        /// @param index The id of the node.
        /// @return a GraphNode by the given id.
        public BCGraphNode<N,E> getNode(int index)
        {
            if ((index > -1) && (index < nodes.Length) )
                return nodes[index];
            // Out-of-range ids give null, as do removed or never-used slots.
            return null;
        }

        public int getMaxSize()
        {
            return nodes.Length;
        }

        #endregion

	}
}
