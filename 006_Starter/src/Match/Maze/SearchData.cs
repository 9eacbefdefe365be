/*
 * Pooled search command holding a start, an end, a cost and a listener. Because the constructor is
 * private, instances come only from popSearchCommand. They go back through pushSearchCommand,
 * which clears the listener before pooling.
 */
using SyveVel.Util;

namespace Starter.Match.Maze
{
    public class SearchData
    {
        public int start;
        public int end;
        public float cost;
        public SearchListener searchListener;

        private static BCObjectPool<SearchData> searchDataPool = new BCObjectPool<SearchData>(createSearchData);

        private SearchData()
        {
        }

        private static SearchData createSearchData()
        {
            return new SearchData();
        }

        public static SearchData popSearchCommand()
        {
            return searchDataPool.pop();
        }

        public static void pushSearchCommand(SearchData data)
        {
            data.searchListener = null;
            searchDataPool.push(data);
        }
    }
}
