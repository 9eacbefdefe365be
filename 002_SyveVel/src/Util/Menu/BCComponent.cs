/*
 * Base class for menu components. Each instance gets a sequential string id, and a selection
 * status that moves toward 1 at selectionRate per second while selected and toward 0 at
 * unselectionRate while not. The container can cap the alpha. Each frame, update advances the
 * status and registerForDraw hands the component, its capped alpha and its clamped status to the
 * drawer, so update must run before drawing for fades to progress. Focus listeners sit in one
 * pooled list. Gamepad activation listeners sit in one pooled list per gesture name. Both skip
 * duplicate listeners and fire in the order they were added.
 */
using SyveVel.Util.Menu.Container;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using System.Collections.Generic;
using SyveVel.Util.Menu.Control.Events;
using System;

namespace SyveVel.Util.Menu
{
    public abstract class BCComponent
    {
        /// <summary>
        /// Shared by every instance so that components built on different threads still get
        /// distinct ids: "0", "1", "2" and so on, in construction order.
        /// </summary>
        private static Object componentCountFlag = new Object();
        private static int componentCount = 0;

        private string id;
        private float maxAlpha = 1.0f;
        private bool selected;
        /// <summary>
        /// Not clamped while update runs, so it can drift past 1 or below 0; getSelected clamps it
        /// on read, and select/unselect pull it back to the edge it moves away from.
        /// </summary>
        private float selectionStatus;
        private bool useTransition = true;
        private float selectionRate;
        private float unselectionRate;
        private BCComponentDrawer drawer;
        protected BCContainer container;

        private BCPooledLinkedList<BCFocusListener> focusListeners = new BCPooledLinkedList<BCFocusListener>();
        private Dictionary<String, BCPooledLinkedList<BCGamePadActivationListener>> gamePadActivationListeners = new Dictionary<string, BCPooledLinkedList<BCGamePadActivationListener>>();

        public BCComponent(BCComponentDrawer drawer, float selectionRate, float unselectionRate)
        {
            lock (componentCountFlag)
            {
                id = componentCount.ToString();
                componentCount++;
            }
            this.drawer = drawer;
            this.selectionRate = selectionRate;
            this.unselectionRate = unselectionRate;
        }

        public string getID()
        {
            return id;
        }

        public void setContainer(BCContainer container)
        {
            // Passing null always detaches; attaching while already attached throws, even when it
            // is the same container, so callers must detach first.
            if (this.container != null && container != null)
            {
                throw new Exception("A component can't be added to two or more different containers at the same time");
            }
            this.container = container;
        }
        
        public virtual void setMaxAlpha(float maxAlpha)
        {
            this.maxAlpha = maxAlpha;
        }
        /// <summary>
        /// Effective alpha is the lower of the component's own and the container's, e.g. own 0.8
        /// under a container at 0.5 gives 0.5.
        /// </summary>
        public float getMaxAlpha()
        {
            if (container == null)
            {
                return maxAlpha;
            }
            return Math.Min(maxAlpha, container.getMaxAlpha());
        }
        public virtual void select()
        {
            // After a long unselected spell the status may sit at, say, -2.5; resetting it to 0
            // makes the fade-in start on the next update instead of after 2.5 units of climbing.
            selectionStatus = Math.Max(0, selectionStatus);
            this.selected = true;
        }
        public virtual void unselect()
        {
            // Mirror of select: a status of 3.0 drops to 1 so the fade-out begins at once.
            selectionStatus = Math.Min(1, selectionStatus);
            this.selected = false;
        }
        public virtual void setUseTransition(bool useTransition)
        {
            this.useTransition = useTransition;
        }
        public float getSelected()
        {
            if (useTransition)
            {
                return Math.Max(Math.Min(selectionStatus, 1), 0);
            }
            // With transitions off, the value snaps between 0 and 1 and the accumulated status is
            // ignored.
            return selected ? 1 : 0;
        }

        public abstract Vector2 getRelativePreferredSize(Viewport defaultViewport);

        public virtual void update(GameTime gameTime)
        {
            if (selected)
            {
                // Rates are per second, so at selectionRate 4 and 60 frames per second each frame
                // adds about 0.067 and the full fade takes 0.25 s regardless of frame rate.
                selectionStatus += selectionRate * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                selectionStatus -= unselectionRate * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }
        public virtual void registerForDraw(Vector4 relativeCoordinates)
        {
            // A component built with a null drawer is never registered and so never drawn.
            if (drawer != null)
            {
                drawer.registerForDraw(this, relativeCoordinates, getMaxAlpha(), getSelected());
            }
        }

        public void addFocusListener(BCFocusListener focusListener)
        {
            // Duplicates are found by reference with a linear scan, so adding the same listener
            // twice keeps one entry.
            for (LinkedListNode<BCFocusListener> node = focusListeners.First(); node != null; node = node.Next)
            {
                if (node.Value == focusListener)
                {
                    return;
                }
            }
            focusListeners.AddLast(focusListener);
        }
        public virtual void fireFocusEvent(BCFocusEvent focusEvent)
        {
            for (LinkedListNode<BCFocusListener> node = focusListeners.First(); node != null; node = node.Next)
            {
                node.Value.onFocus(focusEvent);
            }
        }

        /// <summary>
        /// Listeners are keyed by the gesture's name string, so distinct gesture objects with equal
        /// names share one list.
        /// </summary>
        public void addGamePadActivationListener(BCGamePadActivationListener activationListener, BCGamePadGesture gesture)
        {
            // The list for a name is created on first registration.
            if (!gamePadActivationListeners.ContainsKey(gesture.getGestureName()))
            {
                gamePadActivationListeners.Add(gesture.getGestureName(), new BCPooledLinkedList<BCGamePadActivationListener>());
            }

            BCPooledLinkedList< BCGamePadActivationListener> gamePadActivationListenersList = BCGeneralUtil.getValues<BCPooledLinkedList<BCGamePadActivationListener>>(gamePadActivationListeners, gesture.getGestureName());

            for (LinkedListNode<BCGamePadActivationListener> node = gamePadActivationListenersList.First(); node != null; node = node.Next)
            {
                if (node.Value == activationListener)
                {
                    return;
                }
            }

            gamePadActivationListenersList.AddLast(activationListener);
        }

        /// <summary>
        /// Empties the list but keeps its key, so later events for that gesture find an empty list
        /// and call nobody.
        /// </summary>
        public void removeGamePadActivationListeners(BCGamePadGesture gesture)
        {
            if (gamePadActivationListeners.ContainsKey(gesture.getGestureName()))
            {
                BCPooledLinkedList<BCGamePadActivationListener> gamePadActivationListenersList = BCGeneralUtil.getValues<BCPooledLinkedList<BCGamePadActivationListener>>(gamePadActivationListeners, gesture.getGestureName());
                gamePadActivationListenersList.clear();
            }
        }

        public virtual void fireGamePadActivationEvent(BCGamePadEvent gamePadEvent)
        {
            // Events for gestures with no registered list are dropped silently.
            if (gamePadActivationListeners.ContainsKey(gamePadEvent.gamepadGesture.getGestureName()))
            {
                BCPooledLinkedList<BCGamePadActivationListener> gamePadActivationListenersList = BCGeneralUtil.getValues<BCPooledLinkedList<BCGamePadActivationListener>>(gamePadActivationListeners, gamePadEvent.gamepadGesture.getGestureName());

                for (LinkedListNode<BCGamePadActivationListener> node = gamePadActivationListenersList.First(); node != null; node = node.Next)
                {
                    node.Value.onActivation(gamePadEvent);
                }
            }
        }

    }
}
