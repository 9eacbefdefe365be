using System.Collections.Generic;

namespace SyveVel.Util.Sort.Graph
{
//  Edges connect nodes. They are stored in an adjacency list and therefore
//  each node maintains a list of edges emanating from that node
//
//  This class also holds the 'cost' of traversing the edge and an index
//  to the node at the end of the edge.
	public class BCGraphEdge <E>
	{
		internal int source;
		internal LinkedListNode<BCGraphEdge<E>> nodeOnSource;
		internal int destination;
		internal LinkedListNode<BCGraphEdge<E>> nodeOnDestination;
		internal float cost;
		internal E data;

		public E getEdgeData ()
		{
			return data;
		}

		public void setEdgeData (E data)
		{
			this.data = data;
		}

		public int getSource ()
		{
			return source;
		}

		public int getDestination ()
		{
			return destination;
		}

		public float getCost ()
		{
			return cost;
		}

		public override string ToString ()
		{
			return "[" + source + ", " + destination + "," + cost + "]";
		}
	}
}
