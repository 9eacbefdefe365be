/*
 * Shows one of several overlapping components at a time and cross-fades between them by setting
 * each component's maximum alpha. A three-state machine (fading in, presenting, fading out) runs
 * in update. Each frame it hides every component except the presented one and advances the fade
 * timers by the elapsed game time. setPresentedComponent only requests a switch, and update
 * carries it out. Components are found by ID, and the request and update take the same lock on
 * this object, so state, timers and the presented component change together.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Menu;

namespace SyveVel.Util.Menu.Container.LayoutManager
{
    public class BCFadeLayoutManager : BCLayoutManager
    {

        private const int FADING_IN = 0;
        private const int PRESENTING = 1;
        private const int FADING_OUT = 2;

        /// <summary>
        /// Starts in FADING_IN. addComponent makes the first component the presented one and
        /// fadeInTimeLeft starts at zero, so the first update with nonzero elapsed time drops the
        /// timer below zero and switches straight to PRESENTING.
        /// </summary>
        private int state = 0;
        private float fadeOutTime;
        private float fadeInTime;
        private float fadeOutTimeLeft;
        private float fadeInTimeLeft;

        private BCComponentData nextComponent;
        private BCComponentData presentedComponent;

        private List<BCComponentData> componentsList = new List<BCComponentData>();
        private Dictionary<string, BCComponentData> componentsDisctionary = new Dictionary<string, BCComponentData>();

        
        public BCFadeLayoutManager(float fadeOutTime, float fadeInTime)
        {
            this.fadeOutTime = fadeOutTime;
            this.fadeInTime = fadeInTime;
        }
        
        public bool setPresentedComponent(BCComponent component)
        {
            return this.setPresentedComponent(component, false);
        }

        public bool setPresentedComponent(BCComponent component, bool immediate)
        {
            lock (this)
            {
                // Asking for the component already fully shown does nothing and still reports
                // success.
                if (this.state == PRESENTING && this.presentedComponent != null && component == this.presentedComponent.component)
                {
                    return true;
                }
                // When nothing is presented yet, or on an immediate switch, the old component is
                // hidden at once. The new one then fades in over the full fadeInTime, with no
                // fade-out.
                if (this.presentedComponent == null || immediate)
                {
                    if (this.presentedComponent != null)
                    {
                        this.presentedComponent.component.setMaxAlpha(0);
                    }
                    this.state = FADING_IN;
                    this.presentedComponent = BCGeneralUtil.getValues(this.componentsDisctionary, component.getID());
                    this.fadeInTimeLeft = this.fadeInTime;
                    return true;
                }
                else if (this.state == PRESENTING)
                {
                    // Only a fully presented component can start a fade-out. The target waits in
                    // nextComponent until the fade-out ends.
                    this.state = FADING_OUT;
                    this.nextComponent = BCGeneralUtil.getValues(this.componentsDisctionary, component.getID());
                    this.fadeOutTimeLeft = this.fadeOutTime;
                    return true;
                }
                // A request made mid-fade is refused with false and not queued, so the caller has
                // to ask again later.
                return false;
            }
        }

        public BCComponent getPresentedComponent()
        {
            return this.presentedComponent.component;
        }

        public override void clear()
        {
            this.componentsDisctionary.Clear();
            this.componentsList.Clear();
        }

        public override void addComponent(BCComponentData componentData)
        {
            // Starts invisible; update raises the alpha of whichever component is presented.
            componentData.component.setMaxAlpha(0);
            // Dictionary.Add throws on a duplicate ID, so every added component needs a distinct
            // ID.
            this.componentsDisctionary.Add(componentData.component.getID(), componentData);
            this.componentsList.Add(componentData);
            if (this.presentedComponent == null)
            {
                this.presentedComponent = componentData;
            }

        }


        public override void layoutComponents(Viewport mainViewport, Vector4 relativeCoordinates)
        {
            foreach (BCComponentData componentData in this.componentsList)
            {
                // Every component gets the whole rectangle, so they overlap and only their alpha
                // decides which one is seen.
                componentData.relativeCoordinates = relativeCoordinates;
                if (componentData.component is BCContainer)
                {
                    ((BCContainer)componentData.component).layoutComponents(mainViewport, relativeCoordinates);
                }
            }
        }

        public override Vector2 getRelativePreferedSize(Viewport mainViewport)
        {
            // Takes the per-axis maximum over all components, so width and height may come from
            // different components. An empty manager reports zero.
            Vector2 dimensions = Vector2.Zero;
            Vector2 dimensionsAux;
            foreach (BCComponentData componentData in this.componentsList)
            {
                dimensionsAux = componentData.component.getRelativePreferredSize(mainViewport);
                if (dimensionsAux.X > dimensions.X)
                {
                    dimensions.X = dimensionsAux.X;
                }
                if (dimensionsAux.Y > dimensions.Y)
                {
                    dimensions.Y = dimensionsAux.Y;
                }
            }
            return dimensions;
        }

        public override void update(GameTime gameTime)
        {
            lock (this)
            {
                // Also keeps nextComponent hidden during a fade-out, since it is not yet the
                // presented component.
                for (int i = 0; i < this.componentsList.Count; i++)
                {
                    if (this.componentsList[i] != this.presentedComponent)
                    {
                        this.componentsList[i].component.setMaxAlpha(0);
                    }
                }

                if (this.state == PRESENTING)
                {
                    this.presentedComponent.component.setMaxAlpha(1);
                }
                else
                {
                    if (this.state == FADING_OUT)
                    {
                        this.fadeOutTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // Alpha falls linearly with the remaining time. Example: with fadeOutTime
                        // 0.5 and frames of 0.1 s, alpha is 0.8 after the first frame and 0.6
                        // after the second. The swap happens on the frame the timer drops below
                        // zero.
                        this.presentedComponent.component.setMaxAlpha(this.fadeOutTimeLeft / this.fadeOutTime);
                        if (this.fadeOutTimeLeft < 0)
                        {
                            this.state = FADING_IN;
                            this.fadeInTimeLeft = this.fadeInTime;
                            // From the next frame on, the new component fades in and the loop
                            // above keeps the old one hidden.
                            this.presentedComponent = this.nextComponent;
                            this.nextComponent = null;
                        }
                    }
                    else if (this.state == FADING_IN)
                    {
                        this.fadeInTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // Alpha rises as 1 minus the remaining fraction. Example: fadeInTime 0.5
                        // with 0.1 s elapsed gives 0.2.
                        this.presentedComponent.component.setMaxAlpha(1.0f - this.fadeInTimeLeft / this.fadeInTime);
                        if (this.fadeInTimeLeft < 0)
                        {
                            this.state = PRESENTING;
                        }
                    }
                }
            }
            base.update(gameTime);
        }
    }
}
