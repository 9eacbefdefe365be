/*
 * Gates a scene element's render registration so each kind of work runs at most once per draw
 * frame. Each entry point ignores calls whose condition is not the one last set through
 * onConditionSet. It then compares a stored counter with INEngine.instance.currentDraw, and shadow
 * work reruns when a higher shadow pass arrives in the same frame. onConditionSet fills the
 * registrator arrays, which are indexed by the form index that atUpdateEnd refreshes. A condition
 * must therefore be set before registering, and the index must stay within those arrays.
 */
using Insulin.Scene.Conditions;
using Insulin.Scene.Conditions.ModelRegistrator;
using Insulin.Scene.Object;
using Microsoft.Xna.Framework;
using Insulin.Scene.Conditions.Model;
using Insulin.Scene.Object.Collision;
using System;

namespace Insulin.Scene.Object
{
    /// <summary>
    /// Allows the entry into the rendering queue, abstracts motive used, be it light, etc.
    /// </summary>
    public abstract class INSceneDrawRegistrable<D>
    {
        protected int formCount;
        private int formIndex;

        /// <summary>
        /// Each counter holds the currentDraw value of its last run; work runs only when
        /// currentDraw is strictly greater.
        /// </summary>
        private long registerDrawCount = 0;
        private long slowerDrawCount = 0;

        private long registerShadowDrawCount = 0;
        /// <summary>
        /// Pass counters hold the highest shadow pass handled in the frame stored beside them.
        /// </summary>
        private long registerShadowPassCount = 0;
        private long slowerShadowDrawCount = 0;
        private long slowerShadowPassCount = 0;

        protected INModelRegistrator<D>[] drawRegistrator;
        protected INModelRegistrator<D>[] shadowRegistrator;
        private INScene<D> owner;

        public INDisplayCondition<D> currentCondition;

        public INSceneDrawRegistrable(int formCount)
        {
            this.formCount = formCount;
        }

        protected abstract void resolveRegistrators(out INModelRegistrator<D>[] drawRegistrator, out INModelRegistrator<D>[] shadowRegistrator);

        /// <summary>
        /// Gets the ammount of LOD's of this instance
        /// </summary>
        /// <returns>The ammount of LOD's of this instance</returns>
        public int getFormCount()
        {
            return formCount;
        }

        public virtual void onConditionSet(INDisplayCondition<D> currentCondition)
        {
            this.currentCondition = currentCondition;
            // Subclasses supply both arrays here, and they are replaced whenever the condition
            // changes.
            resolveRegistrators(out drawRegistrator, out shadowRegistrator);
        }

        public virtual void onSetScene(INScene<D> owner)
        {
            this.owner = owner;

            // Zeroing lets the first draw after joining a scene run, provided currentDraw is above
            // zero.
            registerDrawCount = 0;
            slowerDrawCount = 0;

            registerShadowDrawCount = 0;
            registerShadowPassCount = 0;
            slowerShadowDrawCount = 0;
            slowerShadowPassCount = 0;
        }

        /// <summary>
        /// Called on each matrix refresh.
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="gameTime"></param>
        public void slowerDraw(INDisplayCondition<D> condition, GameTime gameTime)
        {
            if (condition != currentCondition)
                return;

            if (slowerDrawCount < INEngine.instance.currentDraw)
            {
                slowerDrawCount = INEngine.instance.currentDraw;
                slowerDrawImpl(gameTime);
            }
        }

        public virtual void slowerShadowMapDraw(INDisplayCondition<D> condition, GameTime gameTime, int shadowPass)
        {
            if (condition != currentCondition)
                return;

            if (slowerShadowDrawCount < INEngine.instance.currentDraw)
            {
                slowerShadowDrawCount = INEngine.instance.currentDraw;
                // Example: at currentDraw 10, pass 0 runs and stores 10 and 0. Pass 1 in frame 10
                // then runs, since 1 > 0. A repeated pass 1 or a later pass 0 in that frame is
                // skipped, and frame 11 starts over.
                slowerShadowPassCount = shadowPass;
                slowerShadowMapDrawImpl(gameTime);
            }
            else
            {
                if (slowerShadowPassCount < shadowPass)
                {
                    slowerShadowPassCount = shadowPass;
                    slowerShadowMapDrawImpl(gameTime);
                }
            }
        }

        /// <summary>
        /// Called on each draw cycle
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="gameTime"></param>
        public virtual void registerForDraw(INDisplayCondition<D> condition, GameTime gameTime)
        {
            if (condition != currentCondition)
                return;

            if (registerDrawCount < INEngine.instance.currentDraw)
            {
                registerDrawCount = INEngine.instance.currentDraw;
                // The registrator for the current form index registers the model, and the result
                // goes to the atDrawRegistration hook.
                INLODModelPart<D> registered = drawRegistrator[getCurrentFormIndex()].registerModel(gameTime);
                atDrawRegistration(registered);
            }
        }

        public virtual void registerForShadowDraw(INDisplayCondition<D> condition, GameTime gameTime, int shadowPass)
        {
            if (condition != currentCondition)
                return;

            if (registerShadowDrawCount < INEngine.instance.currentDraw)
            {
                registerShadowDrawCount = INEngine.instance.currentDraw;
                registerShadowPassCount = shadowPass;
                // Unlike the draw path, the registered part is not passed to any hook.
                shadowRegistrator[getCurrentFormIndex()].registerModel(gameTime);
            }
            else
            {
                if (registerShadowPassCount < shadowPass)
                {
                    registerShadowPassCount = shadowPass;
                    shadowRegistrator[getCurrentFormIndex()].registerModel(gameTime);
                }
            }
        }

        protected abstract void slowerDrawImpl(GameTime gameTime);

        protected abstract void slowerShadowMapDrawImpl(GameTime gameTime);

        /// <summary>
        /// Gets the actual form index in which this instance is being rendered.
        /// </summary>
        /// <returns>The form index</returns>
        public int getCurrentFormIndex()
        {
            return formIndex;
        }

        public virtual int calculateFormIndex()
        {
            // The default picks form 0; subclasses that choose other forms need matching
            // registrator entries.
            return 0;
        }

        public virtual void atDrawRegistration(INLODModelPart<D> registered) 
        {

        }

        public void atUpdateEnd()
        {
            // The form index changes only here, so it stays the same for all draw calls until the
            // next update end.
            formIndex = calculateFormIndex();
        }
    }
}
