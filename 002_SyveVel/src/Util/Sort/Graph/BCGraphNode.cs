using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveVel.Util.Sort.Graph {
  public class BCGraphNode<N, E> {
    private BCGraph<N, E> graph;
    private int id;
    private N data;
    private BCPooledLinkedList<BCGraphEdge<E>> edgesFromMe = new BCPooledLinkedList<BCGraphEdge<E>>();
    private BCPooledLinkedList<BCGraphEdge<E>> edgesToMe = new BCPooledLinkedList<BCGraphEdge<E>>();

    /// <summary>
    /// Each node owns its own pool, so an edge must go back to the pool of its source node.
    /// </summary>
    private BCObjectPool<BCGraphEdge<E>> edgePool = new BCObjectPool<BCGraphEdge<E>>( new BCObjectPool<BCGraphEdge<E>>.Factory(createEdge) );

    public BCGraphNode(BCGraph<N, E> graph) {
      this.graph = graph;
    }

    internal void setId(int id) {
      this.id = id;
    }

    public int getId() {
      return this.id;
    }

    private static BCGraphEdge<E> createEdge() {
      return new BCGraphEdge<E>();
    }

    public N getData() {
      return this.data;
    }

    public void setData(N data) {
      this.data = data;
    }

    /// <summary>
    /// Actualiza los datos de un arco que sale de este nodo. Si ya existe un arco que tenga este nodo como origen y un nodo de 
    /// destino igual al de destino se actualizaran los valores actuales. Si no existe el arco, se creara uno nuevo.
    /// </summary>
    /// <param name="destination">id del nodo de destino.</param>
    /// <param name="cost">Nuevo costo del arco.</param>
    /// <param name="data">Nuevos datos asociados.</param>
    public void updateEdge(int destination, float cost, E data) {
      bool created = true;
      for (LinkedListNode<BCGraphEdge<E>> node = this.edgesFromMe.First(); node != null; node = node.Next) {
        if (node.Value.source == this.id && node.Value.destination == destination) {
          node.Value.cost = cost;
          node.Value.data = data;
          created = false;
          break;
        }
      }
      if (created) {
        BCGraphEdge<E> edge = edgePool.pop();
        edge.source = this.id;
        edge.destination = destination;
        edge.cost = cost;
        edge.data = data;
        // The edge sits in two lists at once. Its list nodes are kept so it can be unlinked from
        // either side without a search.
        edge.nodeOnSource = this.edgesFromMe.AddLast(edge);
        edge.nodeOnDestination = this.graph.getNode(destination).edgesToMe.AddLast(edge);
      }
    }

    /// <summary>
    /// Remueve un arco que tenga a este nodo como origen y uno de destino igual al nodo destination.
    /// </summary>
    /// <param name="destination">id del nodo que se usara como destino del arco a buscar y se removera.</param>
    public void removeEdge(int destination) {
      for (LinkedListNode<BCGraphEdge<E>> node = this.edgesFromMe.First(); node != null; node = node.Next) {
        if (node.Value.source == this.id && node.Value.destination == destination) {
          // The edge is pooled before it is unlinked, and its destination and nodeOnDestination
          // are still read afterwards. Moving this push changes which values are read.
          this.edgePool.push(node.Value);
          this.edgesFromMe.Remove(node);
          this.graph.getNode(node.Value.destination).edgesToMe.Remove(node.Value.nodeOnDestination);
          break;
        }
      }
    }


    /// <summary>
    /// Remueve todas las aristas que salen de este nodo y que apuntan hacia este nodo.
    /// </summary>
    public void onRemoval() {
      while(this.edgesFromMe.Count() > 0) {
        LinkedListNode<BCGraphEdge<E>> node = this.edgesFromMe.First();
        this.edgesFromMe.Remove(node);
        this.graph.getNode(node.Value.destination).edgesToMe.Remove(node.Value.nodeOnDestination);
        this.edgePool.push(node.Value);
      }
      while(this.edgesToMe.Count() > 0) {
        LinkedListNode<BCGraphEdge<E>> node = this.edgesToMe.First();
        // Incoming edges belong to the source node, so they are unlinked there and returned to
        // that node's pool.
        this.graph.getNode(node.Value.source).edgesFromMe.Remove(node.Value.nodeOnSource);
        this.edgesToMe.Remove(node);
        this.graph.getNode(node.Value.source).edgePool.push(node.Value);
      }
    }


    public BCPooledListIterator<BCGraphEdge<E>> popEdgeIterator() {
      return this.edgesFromMe.popIterator();
    }

    public void pushEdgeIterator(BCPooledListIterator<BCGraphEdge<E>> toRecycle) {
      this.edgesFromMe.pushIterator(toRecycle);
    }
  }
}
