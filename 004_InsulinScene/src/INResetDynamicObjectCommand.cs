/*
 * Pooled deferred command that moves a dynamic object into a new scene and applies a display
 * condition. When run, it takes the object out of its current scene, attaches it to the new one,
 * applies conditions, and adds it again.
 */
using System;
using System.Collections.Generic;

using SyveVel.Util;

using Insulin.Scene.Conditions;
using Insulin.Scene.Conditions.ConcreteConditions.Neutral;
using Insulin.Scene.Object.Dynamic;

namespace Insulin.Scene
{
    public class INResetDynamicObjectCommand<D> : INDynamicCommand
    {
        private INScene<D> newScene;
        private String newCondition;
        private bool allConditions;

        private INDynamicSceneObject<D> sceneObject;
        private BCObjectPool<INResetDynamicObjectCommand<D>> commandPool;

        public void init(INDynamicSceneObject<D> sceneObject, INScene<D> newScene, String newCondition, bool allConditions,
            BCObjectPool<INResetDynamicObjectCommand<D>> commandPool)
        {
            this.newScene = newScene;
            this.newCondition = newCondition;
            this.allConditions = allConditions;

            this.sceneObject = sceneObject;
            this.commandPool = commandPool;
        }

        public void execute()
        {
            // The intersecting cache is computed against the new scene before the object is
            // removed from the old one.
            sceneObject.calculateIntersectingCache(newScene);

            sceneObject.removeFromSceneImpl(true);
            sceneObject.onActualSceneRemoval(true);

            sceneObject.setScene(newScene);

            // With allConditions set, every non-neutral condition of the new scene is applied in
            // list order, except the target condition. Example: conditions [neutral, A, B] with
            // target B gives setDisplayCondition(A), then B below.
            if (allConditions)
            {
                List<INDisplayCondition<D>> conditionList = newScene.getConditionsList();
                
                for (int i = 0; i < conditionList.Count; i++)
                {
                    if(conditionList[i] is INNeutralDisplayCondition<D>)
                    {
                        continue;
                    }

                    // The target is skipped here so that it can be applied last, below.
                    if (!conditionList[i].getName().Equals(newCondition))
                    {
                        sceneObject.setDisplayCondition(conditionList[i].getName());
                    }
                }
            }

            // Applied last in every case, so newCondition is the final condition set before the
            // object is added back.
            sceneObject.setDisplayCondition(newCondition);
            sceneObject.addToScene();

            commandPool.push(this);
        }
    }
}
