/*
 * Poolable mutable int box. Instances come from the static pool, which creates new ones through
 * the private factory; dispose pushes one back for reuse.
 */
namespace SyveVel.Util.Wrappers
{
    public class BCIntWrapper
    {
        public static BCObjectPool<BCIntWrapper> pool = new BCObjectPool<BCIntWrapper>(createWrapper);
        private BCIntWrapper()
        {
            
        }
        public int value;
        private static BCIntWrapper createWrapper()
        {
            return new BCIntWrapper();
        }

        public void dispose()
        {
            pool.push(this);
        }
    }
}
