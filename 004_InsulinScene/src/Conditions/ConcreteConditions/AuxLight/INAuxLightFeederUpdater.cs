/*
 * Feeds each scene part the auxiliary light nearest to the part's center, searching only the
 * lights held by the scene nodes that the part logically intersects. Subclasses decide how the
 * chosen light is delivered, report their updater type and clear their own state on reset. When no
 * candidate exists, a fixed fallback light is fed instead, so every update feeds exactly one
 * light.
 */
using System.Collections.Generic;
using System.Linq;
using SyveVel.Script;
using SyveVel.Effects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Insulin.Scene.Object;
using SyveVel.Environment.Light;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight
{
    public abstract class INAuxLightFeederUpdater<D> : INFeederUpdater<D>
    {
        /// <summary>
        /// Fallback light for parts with no candidate. It is built once, on the first update, from
        /// that part's owner's owner, and reused for every later part.
        /// </summary>
        private INAuxLight<D> nullLight;

        protected abstract void feedAuxLight(INAuxLight<D> auxLight);
        public abstract string getType();
        public abstract void reset();

        public bool update(GameTime time, INScenePart<D> part)
        {
            if (nullLight == null)
            {
                nullLight = INAuxLight<D>.getAuxLight(Vector3.Zero, 0f, 0f, 1f, 0f, 0f, Color.White, part.owner.owner);
            }

            SyveVel.Util.BCPooledListIterator<INAuxLight<D>> iterator;
            INAuxLight<D> currentLight;

            Vector3 partCenter = part.getCenter();
            float minDistSQ = float.PositiveInfinity;
            float currentDistSQ;

            INAuxLight<D> bestLight = null;

            // Nodes are walked through their links, starting from the first node of the part's
            // logic intersecting set.
            LinkedListNode<INSceneNode<D>> currentNode = part.getLogicIntersectingSet().First();
            while (currentNode != null)
            {
                if (currentNode.Value.hasAuxLights())
                {
                    // The node lends out its light iterator and takes it back after the scan, so
                    // every pop is matched by the push below.
                    iterator = currentNode.Value.popAuxLightsIterator();
                    while (!iterator.hasEnded())
                    {
                        currentLight = iterator.getValue();
                        currentDistSQ = Vector3.DistanceSquared(partCenter, currentLight.getPosition());
                        // The strict comparison keeps the first light seen when distances tie. For
                        // example, two lights both at squared distance 4 leave the earlier one
                        // chosen.
                        if (currentDistSQ < minDistSQ)
                        {
                            minDistSQ = currentDistSQ;
                            bestLight = currentLight;
                        }
                        iterator.next();
                    }
                    currentNode.Value.pushAuxLightsIterator(iterator);
                }
                currentNode = currentNode.Next;
            }

            // bestLight stays null when no intersecting node has aux lights, or when their
            // iterators yield nothing.
            if (bestLight == null)
            {
                feedAuxLight(nullLight);
            }
            else
            {
                feedAuxLight(bestLight);
            }

            return true;
        }
    }
}
