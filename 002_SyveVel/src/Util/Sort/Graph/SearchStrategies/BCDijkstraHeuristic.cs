/*
 * Graph-search heuristic that scores an edge from its parent edge and the parent's costs.
 */
namespace SyveVel.Util.Sort.Graph.SearchStrategies
{
    public interface BCDijkstraHeuristic<E>
    {

        float getHeuristic(BCGraphEdge<E> toAdd, BCGraphEdge<E> parent, float costToParent, float costToParentWithHeuristic);
    }
}
