/*
 * Hands out sequential collision ids and arrays of collision verifiers, one verifier per
 * thread-pool worker, during a scene update, then recycles both in updateFinished. Verifier arrays
 * come from a free list filled with 200 at construction, or are built on demand, and are tracked
 * as used until updateFinished moves them back. updateFinished resets the id counter and releases
 * arrays without taking the locks used by getCollisionId and getVerifiers. It must therefore run
 * only after all callers for that update are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SyveVel.Common.Threading.Pool;
using SyveVel.Util;

namespace Insulin.Scene.Object.Collision
{
    public class INCollisionIdManager<D>
    {
        private int collisionIdCount = 0;
        public INCollisionVerifier<D>[] verifierList;

        public INScene<D> owner;

        /// <summary>
        /// Verifiers listed here are reset and removed at the end of each update.
        /// </summary>
        public BCPooledLinkedList<INCollisionVerifier<D>> currentUpdateVerified =
            new BCPooledLinkedList<INCollisionVerifier<D>>(1024);

        /// <summary>
        /// A separate lock object keeps verifier handout from contending with id handout, which
        /// locks on this.
        /// </summary>
        private object freeVerifiersFlag = new object();
        private BCPooledLinkedList<INCollisionVerifier<D>[]> freeVerifiersList =
            new BCPooledLinkedList<INCollisionVerifier<D>[]>();
        private BCPooledLinkedList<INCollisionVerifier<D>[]> usedVerifiersList =
            new BCPooledLinkedList<INCollisionVerifier<D>[]>(200);

        public INCollisionIdManager(INScene<D> owner)
        {
            this.owner = owner;

            // Each of the 200 prebuilt arrays has one verifier per thread-pool worker, so the pool
            // size must already be known when the manager is constructed.
            for (int i = 0; i < 200; ++i)
            {
                freeVerifiersList.AddLast(createVerifiers());
            }
        }

        public int getCollisionId()
        {
            int result;

            // The lock makes the read and the increment one step, so concurrent callers get
            // distinct ids 0, 1, 2 and so on, which restart at 0 after updateFinished.
            lock (this)
            {
                result = collisionIdCount;
                ++collisionIdCount;
            }

            return result;
        }

        public void updateFinished()
        {
            while (currentUpdateVerified.Count() > 0)
            {
                LinkedListNode<INCollisionVerifier<D>> first = currentUpdateVerified.First();
                first.Value.reset();
                currentUpdateVerified.Remove(first);
            }

            collisionIdCount = 0;

            releaseVerifiers();
        }

        private INCollisionVerifier<D>[] createVerifiers()
        {
            // The array length follows the thread pool size; with a pool of 4 workers, each array
            // holds 4 verifiers that all refer back to this manager.
            INCollisionVerifier<D>[] result = new INCollisionVerifier<D>
                [BCThreadPool.instance.getPoolSize()];

            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = new INCollisionVerifier<D>(this);
            }

            return result;
        }

        public INCollisionVerifier<D>[] getVerifiers()
        {
            lock (freeVerifiersFlag)
            {
                if (freeVerifiersList.Count() > 0)
                {
                    LinkedListNode<INCollisionVerifier<D>[]> node = freeVerifiersList.First();
                    freeVerifiersList.Remove(node);
                    // The array is moved by value into a new node at the front of the used list,
                    // not by moving the node itself.
                    usedVerifiersList.AddFirst(node.Value);

                    return node.Value;
                }

                // When the free list is empty a new array is built. It joins the free list on
                // release, so the free list grows to the largest number of arrays in use in one
                // update.
                INCollisionVerifier<D>[] result = createVerifiers();
                usedVerifiersList.AddFirst(result);
                return result;
            }
        }

        private void releaseVerifiers()
        {
            while (usedVerifiersList.Count() > 0)
            {
                LinkedListNode<INCollisionVerifier<D>[]> node = usedVerifiersList.First();

                // Released arrays go to the back of the free list and are handed out again from
                // the front.
                freeVerifiersList.AddLast(node.Value);
                usedVerifiersList.Remove(node);
            }
        }
    }
}
