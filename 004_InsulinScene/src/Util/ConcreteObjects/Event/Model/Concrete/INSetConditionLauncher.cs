/*
 * Model event launcher that, on a touch event, switches the touching scene object to a set display
 * condition. The condition name comes from the mesh part's "condition" property or from a
 * constructor argument.
 */
using System;

using Microsoft.Xna.Framework;

using SyveVel.Common;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Script;

using Insulin.Scene.Object.Collision;

using Insulin.Scene.Conditions;
using Insulin.Scene.Conditions.ConcreteConditions.Neutral;
using Insulin.Scene.Object;
using Insulin.Scene.Util.ConcreteObjects.Base;
using Insulin.Scene.Util.ConcreteObjects.Event.Plane;

namespace Insulin.Scene.Util.ConcreteObjects.Event.Model.Concrete
{
    public class INSetConditionLauncher<D> : INModelEventLauncher<D>
    {
        private String conditionName;

        public INSetConditionLauncher(BCPropertyScript script, BCMeshPart collisionPart, int concreteEventType) : base(script, collisionPart, concreteEventType)
        {
            this.conditionName = collisionPart.getProperty("condition");
        }

        public INSetConditionLauncher(BCPropertyScript script, BCCollisionModel collisionModel, int concreteEventType, String conditionName) : base(script, collisionModel, concreteEventType)
        {
            this.conditionName = conditionName;
        }

        /// <summary>
        /// Events of any other type are ignored.
        /// </summary>
        public override void handleEvent(object evt)
        {
            if (evt is INTouchEvent<D>)
            {
                INTouchEvent<D> touchEvent = (INTouchEvent<D>)evt;

                // The owner of the touching part is cast to a scene object base. An owner of
                // another type makes this cast throw.
                INSceneObjectBase<D> touched = (INSceneObjectBase<D>)(object)touchEvent.getTouching().owner;
                
                // The condition is applied only when the object allows it; otherwise the event has
                // no effect.
                if (touched.isConditionAllowed(conditionName))
                {
                    touched.setDisplayCondition(conditionName);
                }
            }
        }
    }
}
