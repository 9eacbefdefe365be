using SyveVel.Util.Sort.Graph;
using SyveVel.Util;

namespace Starter.Match.Maze
{
    public interface SearchListener
    {
        /// <summary>
        /// The list must hold enough entries for every step of the route; otherwise return null or
        /// an empty list.
        /// </summary>
        BCPooledLinkedList<BCGraphEdge<float>> getRouteToPopulate(); //debe tener el tamaño suficiente para los pasos del camino. Sino, devuelve null o una lista con size 0.

        void onSearchDone(bool success);
    }
}
