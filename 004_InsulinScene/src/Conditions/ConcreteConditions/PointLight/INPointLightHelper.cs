/*
 * Collects the point lights that touch a scene part. It walks the part's logic-intersecting nodes
 * and borrows each node's light iterator. A light is kept only if its frustum is not outside the
 * part's bounding volume. Lights are deduplicated by name through a scratch list borrowed from a
 * shared static pool, so init must run before findLights.
 */
using SyveVel.Environment.Light;
using SyveVel.Util;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight;
using Insulin.Scene.Object;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Insulin.Scene.Conditions.ConcreteConditions.PointLight
{
    public class INPointLightHelper<D>
    {
        /// <summary>
        /// Guards only the lazy creation of the pool in init; the pop and push in findLights take
        /// no lock here.
        /// </summary>
        static object testedPoolLock = new object();
        private static BCObjectPool<BCPooledLinkedList<string>> testedPool;

        private static BCPooledLinkedList<String> buildTestList()
        {
            return new BCPooledLinkedList<String>(4); //4 lights
        }

        public static void init()
        {
            lock (testedPoolLock)
            {
                // The null check makes repeated init calls harmless: the pool is built once and
                // later calls keep it.
                if (testedPool == null)
                {
                    testedPool = new BCObjectPool<BCPooledLinkedList<String>>(INPointLightHelper<D>.buildTestList, 128);
                }
            }
        }

        public static void findLights(INScenePart<D> part, BCPooledLinkedList<INPointLight<D>> result)
        {
            BCPooledLinkedList<String> testedLights = testedPool.pop();

            // result is emptied first, so afterwards it holds only this call's lights.
            result.clear();

            // Cleared so that names left in a borrowed list cannot make lights look already found.
            testedLights.clear();

            INPointLight<D> light;
            BCPooledListIterator<INPointLight<D>> pointLightIterator;
            LinkedListNode<String> testedLightName;
            bool goToNextLight;

            BCPooledLinkedList<INSceneNode<D>> udatedNodes = part.getLogicIntersectingSet();
            for (LinkedListNode<INSceneNode<D>> node = udatedNodes.First(); node != null; node = node.Next)
            {

                if (node.Value.hasPointLights())
                {
                    pointLightIterator = node.Value.popPointLightsIterator();

                    while (!pointLightIterator.hasEnded())
                    {
                        light = pointLightIterator.getValue();
                        goToNextLight = false;

                        // Linear scan by name, so a light reached through two nodes is added only
                        // once.
                        for (testedLightName = testedLights.First(); testedLightName != null; testedLightName = testedLightName.Next)
                        {
                            if (testedLightName.Value.Equals(light.getName()))
                            {
                                goToNextLight = true;
                                break;
                            }
                        }

                        // Only lights that pass the bounding test are recorded as tested, so a
                        // name that failed may be tested again from another node, with the same
                        // outcome.
                        if (!goToNextLight && !part.getBounding().outside(light.getLightFrustum()))
                        {
                            testedLights.AddLast(light.getName());
                            result.AddLast(light);
                        }

                        pointLightIterator.next();
                    }

                    // The iterator popped from the node is handed back once its lights are walked.
                    node.Value.pushPointLightsIterator(pointLightIterator);

                }

            }

            // Returns the scratch list to the pool; result keeps the found lights.
            testedPool.push(testedLights);
        }
    }
}
