using System;
using System.Collections.Generic;
using System.Linq;
#if ANDROID
#else
using Microsoft.Xna.Framework.Graphics;
#endif

namespace SyveVel.Util.RenderStates
{
    public class BCComposedRenderStrategy
    {
        private Dictionary<String, LinkedListNode<BCRenderStateSetStrategy>> strategiesDictionary =
            new Dictionary<string, LinkedListNode<BCRenderStateSetStrategy>>();
        private BCPooledLinkedList<BCRenderStateSetStrategy> strategiesList = new BCPooledLinkedList<BCRenderStateSetStrategy>();
        private BCPooledLinkedList<BCRenderStateSetStrategy> strategiesToAdd = new BCPooledLinkedList<BCRenderStateSetStrategy>();
        private BCPooledLinkedList<string> strategiesToRemove = new BCPooledLinkedList<string>();

        private void addRenderStrategyImpl(BCRenderStateSetStrategy renderStrategy)
        {
            lock (this)
            {
                if (!this.strategiesDictionary.ContainsKey(renderStrategy.getName()))
                {
                    this.strategiesDictionary.Add(renderStrategy.getName(),
                        this.strategiesList.AddLast(renderStrategy));
                }
            }
        }

        private void removeRenderStrategyImpl(string name)
        {
            lock (this)
            {
                if (this.strategiesDictionary.ContainsKey(name))
                {
                    LinkedListNode<BCRenderStateSetStrategy> cutNode =
                        BCGeneralUtil.getValues(this.strategiesDictionary, name);
                    this.strategiesDictionary.Remove(name);
                    this.strategiesList.Remove(cutNode);
                }
            }
        }

        public BCRenderStateSetStrategy getStrategy(string name)
        {
            BCRenderStateSetStrategy returnValue;
            lock (this)
            {
                returnValue = 
                    BCGeneralUtil.getValues(this.strategiesDictionary, name).Value;
            }
            return returnValue;
        }

        public void addRenderStrategy(BCRenderStateSetStrategy toAdd)
        {
            this.strategiesToAdd.AddLast(toAdd);
        }

        public void removeRenderStrategy(string name)
        {
            this.strategiesToRemove.AddLast(name);
        }

#if ANDROID
        public void push()
#else
        public void push(GraphicsDevice device)
#endif
        {
            lock (this)
            {
                this.updateStrategies();
                LinkedListNode<BCRenderStateSetStrategy> current = 
                    this.strategiesList.First();
                while (current != null)
                {
#if ANDROID
                    current.Value.push();
#else
                    current.Value.push(device);
#endif
                    current = current.Next;
                }
            }           
        }

#if ANDROID
        public void pop()
#else
        public void pop(GraphicsDevice device)
#endif
        {
            lock (this)
            {
                LinkedListNode<BCRenderStateSetStrategy> current =
                    this.strategiesList.Last();
                while (current != null)
                {
#if ANDROID
                    current.Value.pop();
#else
                    current.Value.pop(device);
#endif
                    current = current.Previous;
                }
            }           
        }

        private void updateStrategies() 
        {
            while (this.strategiesToRemove.Count() > 0)
            {
                this.removeRenderStrategyImpl(
                    this.strategiesToRemove.First().Value);
                this.strategiesToRemove.Remove(this.strategiesToRemove.First());
            }

            while (this.strategiesToAdd.Count() > 0)
            {
                this.addRenderStrategyImpl(
                    this.strategiesToAdd.First().Value);
                this.strategiesToAdd.Remove(this.strategiesToAdd.First());
            }
        }
    }
}
