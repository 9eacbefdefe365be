/*
 * Tracks, per object, which collision IDs were already tested and answers whether an ID is new.
 * The ID lists come from a static pool: resetPools sizes it, preparePools fills it and replentish
 * refills it, and getTestedCollisionsList hands the lists out in order under a lock.
 * testedForCollision takes a list lazily and registers its verifier with the manager's
 * currentUpdateVerified list the first time it runs in a new update. It then reports whether the
 * ID was seen before, recording it if not.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using SyveVel;
using SyveVel.Dynamic;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Util;

using Insulin.Scene.Object;

namespace Insulin.Scene.Object.Collision
{
    public class INCollisionVerifier<D>
    {
        private const int COLLISION_LIST_SIZE = 20;
        /// <summary>
        /// Static fields of a generic class exist once per type argument, so each D has its own
        /// pool, position and size.
        /// </summary>
        private static int poolSize;
        private static int pos;
        private static BCPooledLinkedList<int>[] testedCollisionsPool;

        /// <summary>
        /// Only records the size; the pool is rebuilt with it on the next preparePools call.
        /// </summary>
        public static void resetPools(int size)
        {
            poolSize = size;
        }

        public static void preparePools()
        {
            lock (poolFlag)
            {
                pos = 0;
                testedCollisionsPool = new BCPooledLinkedList<int>[poolSize];

                for (int i = 0; i < poolSize; i++)
                {
                    testedCollisionsPool[i] = new BCPooledLinkedList<int>(COLLISION_LIST_SIZE);
                }
            }
        }

        /// <summary>
        /// Replaces every list handed out since the last prepare or refill with a fresh one and
        /// rewinds pos; the handed-out lists stay with the verifiers that hold them.
        /// </summary>
        public static void replentish()
        {
            lock (poolFlag)
            {
                for (int i = 0; i < pos; i++)
                {
                    testedCollisionsPool[i] = new BCPooledLinkedList<int>(COLLISION_LIST_SIZE);
                }

                pos = 0;
            }
        }

        /// <summary>
        /// Needs preparePools to have run first. Once all pooled lists are used, each further call
        /// returns a new list that the pool does not track, so replentish never replaces it.
        /// </summary>
        private static BCPooledLinkedList<int> getTestedCollisionsList()
        {
            lock (poolFlag)
            {
                if (pos < testedCollisionsPool.Length)
                {
                    BCPooledLinkedList<int> list = testedCollisionsPool[pos];
                    pos++;
                    return list;
                }

                return new BCPooledLinkedList<int>(COLLISION_LIST_SIZE);
            }
        }



        public INCollisionVerifier(INCollisionIdManager<D> manager)
        {
            this.manager = manager;
        }

        private INCollisionIdManager<D> manager;
        private long updateCount;
        private BCPooledLinkedList<int> testedCollisions;

        private static object poolFlag = new object();

        public void setManager(INCollisionIdManager<D> manager)
        {
            this.manager = manager;
        }


        public bool testedForCollision(int collisionID)
        {
            if (testedCollisions == null)
            {
                testedCollisions = getTestedCollisionsList();
            }

            // updateCount keeps the last update value seen, so for any given currentUpdate this
            // verifier is added to currentUpdateVerified once.
            if (updateCount < INEngine.instance.currentUpdate)
            {
                updateCount = INEngine.instance.currentUpdate;
                manager.currentUpdateVerified.AddFirst(this);
            }



            // Linear search: with ID 7 stored, a call with 7 returns true, while a first call with
            // 9 appends 9 and returns false. Entries stay until reset, even across updates.
            for (LinkedListNode<int> itIndex = testedCollisions.First();
                itIndex != null; itIndex = itIndex.Next)
            {
                if (itIndex.Value == collisionID)
                {
                    return true;
                }
            }



            testedCollisions.getAllocationCount();
            testedCollisions.AddLast(collisionID);
            return false;
        }


        /// <summary>
        /// Empties the list but keeps it, so later tests reuse the same pooled list.
        /// </summary>
        public void reset()
        {
            if (testedCollisions != null)
            {
                testedCollisions.clear();
            }
        }
    }
}
