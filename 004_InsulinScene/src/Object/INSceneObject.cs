using System;
using Microsoft.Xna.Framework;

using Insulin.Scene.Conditions;

namespace Insulin.Scene.Object
{
    /// <summary>
    /// Base for everything a scene draws and collides; subclasses supply the visual and collision
    /// parts, and this class fans scene, condition and update calls out to them.
    /// </summary>
    public abstract class INSceneObject<D> : INSceneDrawRegistrable<D>
    {

        /**
         * the current active condition on this object
         */
        public INDisplayCondition<D> displayCondition;

        /**
         * the current owner scene
         */
        public INScene<D> owner;

        /**
         * whether or not it needs to be drawn at the end of the
         * drawing process.
         */
        public bool drawAtEnd;

        #region user-defined abstract methods
        /**
         * must return the amount of parts that should be drawn.
         */
        public abstract int getVisualPartCount();

        /**
         * must return the part at index
         */
        public abstract INScenePart<D> getVisualPart(int index);

        /**
         * must return the amount of parts that will be used for
         * collision detection. Those parts are often simpler
         * than visual ones.
         */
        public abstract int getCollisionPartCount();

        /**
         * must return the collision part at index
         */
        public abstract INScenePart<D> getCollisionPart(int index);

        /**
         * handles a generic event
         */
        public abstract void handleEvent(object evt);
        #endregion

        #region constructor

        /// <summary>
        /// formCount is passed straight to the draw-registrable base.
        /// </summary>
        public INSceneObject(int formCount) : base(formCount) { }
        #endregion

        #region getters

        /**
         * returns the display condition assigned
         */
        public INDisplayCondition<D> getDisplayCondition()
        {
            return this.displayCondition;
        }

        public virtual bool usesLightCache() { return true; }

        #endregion

        #region setters

        /**
         * set the display scene
         */
        public void setScene(INScene<D> owner)
        {
            // Sets the scene without caching any display condition, so displayCondition keeps
            // whatever it held before.
            this.setScene(owner, null);
        }

        /**
         * set the display scene
         * and set each of the given conditions the scene knows.
         */
        public void setScene(INScene<D> owner, String[] conditionsToCache)
        {
            // owner is set once the object's own onSetScene has accepted the scene, and before
            // parts hear onSetScene and before any condition lookup, since setDisplayCondition
            // resolves names through owner.
            this.onSetScene(owner);
            this.owner = owner;
            for (int i = 0; i < this.getVisualPartCount(); i++)
            {
                this.getVisualPart(i).onSetScene(owner);
            }
            for (int i = 0; i < this.getCollisionPartCount(); i++)
            {
                this.getCollisionPart(i).onSetScene(owner);
            }
            if (conditionsToCache != null)
            {
                // Names the scene does not know are skipped; if several are known, each call
                // overwrites the last, so the final known name wins.
                foreach (String auxCondition in conditionsToCache)
                {
                    if (owner.getDisplayCondition(auxCondition) != null)
                    {
                        this.setDisplayCondition(auxCondition);
                    }
                }
            }
        }

        /**
         * set the display condition
         */
        public void setDisplayCondition(String condition)
        {
            if (condition == null)
            {
                this.displayCondition = null;
            }
            else
            {
                // owner must be set first; an unknown name leaves displayCondition null, the same
                // as passing null.
                this.displayCondition = owner.getDisplayCondition(condition);
            }
            // Only visual parts are told of the new condition; collision parts never receive it.
            this.onConditionSet(this.displayCondition);
            //Escondo el acceso a la condition de los frames y ahorro la propagacion estos clases.
            lock (this)
            {
                // Part counts and parts are read inside the lock, so a setDisplayCondition from
                // another thread cannot interleave its part notifications with this one.
                for (int i = 0; i < this.getVisualPartCount(); i++)
                {
                    this.getVisualPart(i).onSetDisplayCondition(displayCondition);
                }
            }
        }

        #endregion

        #region game loop methods
        /**
         * updates this object
         */
        public void update(GameTime gameTime)
        {
            //Don't advance transform
            for (int i = 0; i < this.getVisualPartCount(); i++)
            {
                // Parts compute their next state here while other objects may still read the
                // current transform; the switch waits for finishUpdate.
                this.getVisualPart(i).updatePart(gameTime);
            }
            for (int i = 0; i < this.getCollisionPartCount(); i++)
            {
                this.getCollisionPart(i).updatePart(gameTime);
            }
            this.onUpdate(gameTime);
        }

        /**
         * performs the finishing tasks for this update.
         * Must be called after a specific update to all scene
         * objects have being performed
         */
        public void finishUpdate(GameTime gameTime)
        {
            //Advance Transform, effectively changing it's active transformation.
            for (int i = 0; i < this.getVisualPartCount(); i++)
            {
                // Must run only after update has completed on every scene object, so that no
                // object reads a transform that has already advanced in this frame.
                this.getVisualPart(i).onSceneUpdateEndPart(gameTime);
            }
            for (int i = 0; i < this.getCollisionPartCount(); i++)
            {
                this.getCollisionPart(i).onSceneUpdateEndPart(gameTime);
            }
            this.onFinishUpdate(gameTime);
            // atUpdateEnd runs after onFinishUpdate, so subclasses see their parts already
            // advanced.
            this.atUpdateEnd();
        }

        protected virtual void onUpdate(GameTime gameTime) { }

        protected virtual void onFinishUpdate(GameTime gameTime) { }

        #endregion

    }
}
