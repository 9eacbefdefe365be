using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SyveVel.AI.SkirmishSpace;
using SyveVel.Debug;


namespace SyveVel.AI.SteeringBehaviors
{
    /// <summary>
    /// Base type for steering behaviours; it caches the last force so that it can be drawn.
    /// </summary>
    public abstract partial class BCSteeringBehavior
    {
        /// <summary>
        /// The steering manager will receive the output of this and treat accordingly
        /// </summary>
        /// <param name="steeringForce"></param>
        /// <param name="isForceAuxiliary">
        /// True if the force is auxiliary, false if it's a "normal" force
        /// 
        /// </param>
        protected abstract void getSteeringForceImpl(out Vector3 steeringForce, out Boolean isForceAuxiliary);
                
        Vector3 steeringForceCache;

        protected BCSkirmishAgent agent;

        protected LinkedListNode<BCSteeringBehavior> handleInManager;

        protected float behaviorMaxForce;

        /// <summary>
        /// Color that will be used when drawing this force
        /// </summary>
        public Color drawColor;

        public BCSteeringBehavior(BCSkirmishAgent agent, float behaviorMaxForce)
        {
            this.agent = agent;
            this.behaviorMaxForce = behaviorMaxForce;
        }

        public void notifyAddition(LinkedListNode<BCSteeringBehavior> handleInManager)
        {
            this.handleInManager = handleInManager;
        }

        public void removeFromManager()
        {
            // Behaviours that were never added to a manager have no handle, so this call does
            // nothing for them.
            if (handleInManager != null)
            {
                this.agent.manager.removeBehavior(handleInManager);
            }
        }

        public void getSteeringForce(out Vector3 steeringForce, out bool isForceAuxiliary)
        {
            // The force is cached so that drawForce shows the value from the last getSteeringForce
            // call; it stays zero until the first call.
            this.getSteeringForceImpl(out steeringForceCache, out isForceAuxiliary);
            steeringForce = steeringForceCache;
        }

        public virtual void drawForce(GraphicsDevice device, float lengthModulator)
        {
            Vector3 origin = agent.getPosition();
            float mag = steeringForceCache.Length();
            mag /= lengthModulator;

            Vector3 dir = steeringForceCache;
            // A zero force normalises to NaN.
            dir.Normalize();

            Ray r = new Ray(origin, dir);

            BCDrawUtil.drawRay(r, drawColor, device, mag);
        }

    }
}
