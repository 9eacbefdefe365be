using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SyveVel.AI.SteeringBehaviors.CombinationStrategies;
using SyveVel.Common;

using SyveVel.AI.SkirmishSpace;
using SyveVel.Debug;
using SyveVel.Util;


namespace SyveVel.AI.SteeringBehaviors
{
    /// <summary>
    /// The steering manager is Responsible for keeping a list of steering behaviors, and calculating the 
    /// resulting steering force to be applied in the next step.
    /// 
    /// The difference between Desired and Auxiliar force might be hard to grasp at first, but they are actually also
    /// similar steering strategies, with the auxiliar ones intendeded for methods of avoidance and so on.
    /// </summary>
    public class BCSteeringManager
    {
        // The way we Integrate this design with the OpenSteer simulation, is that the Steering Force is equivalent to the Acceleration,
        // which means that it always receives a Time Delta by Default.
        
        /// <summary>
        /// How strong is the result of the combination of all the Default behaviors allowed
        /// </summary>
        public float maxDesiredSteeringStrength;

        /// <summary>
        /// How strong is the result of the combination of all the Auxiliar behaviors allowed
        /// </summary>
        public float maxAuxiliarySteeringStrength;

        /// <summary>
        /// The squared limits let the magnitude check skip a square root; they are computed only in
        /// the constructor, so changing the public maximums later leaves them stale.
        /// </summary>
        public float maxDesiredSteeringStrengthSQ;

        public float maxAuxiliarySteeringStrengthSQ;

        BCPooledLinkedList<BCSteeringBehavior> behaviors = new BCPooledLinkedList<BCSteeringBehavior>();


        BCSkirmishAgent owner;

        BCCombinationStrategy auxiliaryCombinationStrategy;
        BCCombinationStrategy desiredCombinationStrategy;

        public BCPooledListIterator<BCSteeringBehavior> behaviorsIterator;
        
        public BCSteeringManager(float maxDesiredSteeringStrength,
                                 BCCombinationStrategy desiredCombinationStrategy,
                                 float maxAuxiliarySteeringStrength,
                                 BCCombinationStrategy auxiliaryCombinationStrategy,
                                 BCSkirmishAgent owner)
        {
            this.maxDesiredSteeringStrength = maxDesiredSteeringStrength;
            this.maxDesiredSteeringStrengthSQ = maxDesiredSteeringStrength * maxDesiredSteeringStrength;
            // Each manager takes its own clone of a strategy, so strategies shared between agents
            // do not share state; the flag passed marks which one is auxiliary.
            this.desiredCombinationStrategy = desiredCombinationStrategy.clone(false);

            this.maxAuxiliarySteeringStrength = maxAuxiliarySteeringStrength;
            this.maxAuxiliarySteeringStrengthSQ = maxAuxiliarySteeringStrength * maxAuxiliarySteeringStrength;
            this.auxiliaryCombinationStrategy = auxiliaryCombinationStrategy.clone(true);

            behaviorsIterator = new BCPooledListIterator<BCSteeringBehavior>();
            behaviorsIterator.setList(behaviors);

            this.owner = owner;
        }

        /// <summary>
        /// The node is handed back to the behaviour so that it can remove itself later in O(1).
        /// </summary>
        public LinkedListNode<BCSteeringBehavior> addBehavior(BCSteeringBehavior behavior)
        {
            LinkedListNode<BCSteeringBehavior> newNode = behaviors.AddLast(behavior);

            behavior.notifyAddition(newNode);

            return newNode;
        }

        public void removeBehavior(LinkedListNode<BCSteeringBehavior> handle)
        {
            // A handle that is not in this list is ignored, so removing twice is harmless.
            if (behaviors.contains(handle))
            {
                behaviors.Remove(handle);
            }
        }


        Vector3 totalForceCache = new Vector3();

        /// <summary>
        /// Calculates the forces and applies, on this order:
        /// 1) Desired (non-auxiliar)
        /// 2) Auxiliar ones
        /// 
        /// It also clamps both values to a Length = MaxAllowed
        /// </summary>        
        public Vector3 calculateSteeringForce()
        {
            Vector3 desiredForce = this.desiredCombinationStrategy.combine(this);
            float magSQ = desiredForce.LengthSquared();

            // Each group of forces is capped on its own, so the total can reach the sum of both
            // maximums.
            if (magSQ > this.maxDesiredSteeringStrengthSQ)
            {
                desiredForce.Normalize();
                desiredForce *= this.maxDesiredSteeringStrength;
            }

            Vector3 auxForce = this.auxiliaryCombinationStrategy.combine(this);
            float magsSQ = auxForce.LengthSquared();
            if (magsSQ > this.maxAuxiliarySteeringStrengthSQ)
            {
                auxForce.Normalize();
                auxForce *= this.maxAuxiliarySteeringStrength;
            }

            // The total is cached only for drawForces, which shows the result of the last
            // calculation.
            totalForceCache = desiredForce + auxForce;

            return desiredForce + auxForce;
        }

        public void drawForces(GraphicsDevice device, float lengthModulator)
        {
            for (LinkedListNode<BCSteeringBehavior> node = behaviors.First(); node != null; node = node.Next)
            {                
                node.Value.drawForce(device, lengthModulator);
            }

            // Drawing the combined force as well
            Vector3 origin = owner.getPosition();
            float mag = totalForceCache.Length();
            // A lengthModulator of 0 gives an infinite length, and a zero total force normalises
            // to NaN.
            mag /= lengthModulator;

            Vector3 dir = totalForceCache;
            dir.Normalize();

            Ray r = new Ray(origin, dir);

            // The combined force is drawn at five times the scale of the individual behaviour
            // forces.
            BCDrawUtil.drawRay(r, Color.White,  device, mag*5);
        }
    }
}
