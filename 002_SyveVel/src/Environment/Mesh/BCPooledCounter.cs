/*
 * Integer holder that remembers its pool; dispose pushes it back for reuse, so callers must not
 * use it afterwards.
 */
using System;
using SyveVel.Util;

namespace SyveVel.Environment.Mesh
{
    public class BCPooledCounter
    {
        public int count = 0;

        private BCObjectPool<BCPooledCounter> objectPool;

        public BCPooledCounter(BCObjectPool<BCPooledCounter> objectPool)
        {
            this.objectPool = objectPool;
        }

        public void dispose()
        {
            objectPool.push(this);
        }
    }
}
