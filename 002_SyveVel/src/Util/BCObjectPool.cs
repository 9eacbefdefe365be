/*
 * Keeps a stack of reusable instances. pop hands out the most recently pushed free instance. When
 * none is free, it builds a new one through the Factory delegate, or through the BCInstantiator if
 * no delegate was given. push returns an instance to the pool. pop, push and getFreeCount all lock
 * on the pool itself.
 */
using System;
using System.Collections.Generic;


namespace SyveVel.Util {
    /// <summary>Instead of pusinging delegates (constructors) and parametrizing IOPool with them, use instanciators.<para></para>
    ///  ui) Easy to implement delegate but  memory comsuption expense. Adding gc problematic sources/p>
    ///  ii) Instanciator alternative, lighter and avoid creation of delegate objects.</summary>
    public class BCObjectPool<T> {

        public delegate T Factory();

        public BCObjectPool(Factory constructor)            :this (constructor, 0){}
        public BCObjectPool(Factory constructor, int initialCount){ 
            this.constructor = constructor;
            init (initialCount);
        }
        public BCObjectPool(BCInstantiator<T> alternateConstructor)            :         this(alternateConstructor, 0){}
        public BCObjectPool(BCInstantiator<T> alternateConstructor, int initialCount){
            this.alternateConstructor = alternateConstructor;
            init(initialCount);
        }


        private BCPooledLinkedList<T> instances = new BCPooledLinkedList<T>();

        private Factory constructor;
        private BCInstantiator<T> alternateConstructor;



        /// <summary>
        /// Pre-fills the pool by popping all initialCount instances and holding them aside before
        /// pushing them back. Popping and pushing one at a time would keep returning the same
        /// instance. With initialCount 3, allocatedCount and getFreeCount both end at 3.
        /// </summary>
        private void init(int initialCount){
            BCPooledLinkedList<T> auxList = new BCPooledLinkedList<T>();
            for (int i = 0; i< initialCount; i++){
                T currentInstance = pop();
                auxList.AddLast(currentInstance);
            }
            for (int i = 0; i < initialCount; i++){
                T currentInstance = auxList.First().Value;
                push(currentInstance);
                auxList.Remove(auxList.First());
            }
        }

        /// <summary>
        /// Counts instances created by pop, not instances currently handed out.
        /// </summary>
        public long allocatedCount = 0;

        public T pop() {
            lock (this) {
                if (instances.Count() > 0) {
                    LinkedListNode<T> node = instances.Last();
                    instances.Remove(node);
                    return node.Value;
                }
                allocatedCount++;
                // The delegate takes precedence; the instantiator is used only when no delegate
                // was set.
                if (constructor != null) return constructor();
                return alternateConstructor.createInstance();
            }
        }


        public void push(T instance) {
            lock (this) {
                // There is no duplicate check, so pushing the same instance twice lets two later
                // pops return it.
                instances.AddLast(instance);
            }
        }

        public int getFreeCount() {
            int value;
            lock (this) {
                value = instances.Count();
            }
            return value;
        }

    }
}
