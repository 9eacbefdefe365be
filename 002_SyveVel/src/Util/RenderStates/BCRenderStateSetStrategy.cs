/*
 * Keeps one static list of active render state strategies, used as a stack. push appends a
 * strategy and applies its state once. pop removes it and restores the state, and is allowed only
 * for the most recently pushed strategy. A single lazily created iterator over the active list is
 * shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.RenderStates
{
    public abstract class BCRenderStateSetStrategy
    {
        private static BCPooledLinkedList<BCRenderStateSetStrategy> active = new BCPooledLinkedList<BCRenderStateSetStrategy>();
        private static BCPooledListIterator<BCRenderStateSetStrategy> activeIterator;
        private LinkedListNode<BCRenderStateSetStrategy> activeHandle;

        public static BCPooledListIterator<BCRenderStateSetStrategy> getActiveIterator()
        {
            // Created on first request and reused afterwards, so every caller shares the same
            // iterator.
            if (activeIterator == null)
            {
                activeIterator = new BCPooledListIterator<BCRenderStateSetStrategy>();
                activeIterator.setList(active);
            }
            return activeIterator;
        }

        public void push(GraphicsDevice device)
        {
            // A non-null handle means this strategy is already on the stack, so pushing it again
            // does nothing.
            if (activeHandle == null)
            {
                activeHandle = active.AddLast(this);
                pushImpl(device);
            }
        }
        public void pop(GraphicsDevice device)
        {
            if (activeHandle != null)
            {
                // Popping out of order throws before any state changes, which keeps restores in
                // reverse push order.
                if (active.Last().Value != this)
                {
                    throw new Exception("You can only pop the last render set strategy");
                }
                active.Remove(activeHandle);
                activeHandle = null;
                popImpl(device);
            }
        }

        public abstract String getName();
        protected abstract void pushImpl(GraphicsDevice device);
        protected abstract void popImpl(GraphicsDevice device);
    }
}
