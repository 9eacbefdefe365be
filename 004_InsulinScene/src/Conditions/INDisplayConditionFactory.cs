using Insulin.Scene.Conditions.ConcreteConditions.DirectLight;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight;
using SyveVel.Script;
using System;

namespace Insulin.Scene.Conditions
{
    /// <summary>
    /// Class that creates different conditions based on a channel
    /// </summary>
    /// <typeparam name="D">Type of data contained by the nodes of the scene</typeparam>
    public class INDisplayConditionFactory<D>
    {

        /// <summary>
        /// Builds a condition given its name
        /// </summary>
        /// <param name="scene">The scene on which this condition will be applied</param>
        /// <param name="condition">The name of the desired condition</param>
        /// <param name="script">Script containing configuration properties of the condition</param>
        /// <returns>The newly created condition</returns>
        /// <exception cref="Exception">Thrown if the name is invalid</exception>
        public static INDisplayCondition<D> getCondition(INScene<D> scene, String condition, BCPropertyScript script)
        {
            // The name is matched exactly and is also passed to the condition, so it doubles as
            // the condition's own name.
            if (condition.Equals("direct-light"))
            {
                return new INDirectLightCondition<D>(scene, condition, script);
            }
            else if (condition.Equals("point-light"))
            {
                return new INPointLightCondition<D>(scene, condition, script);
            }

            // Any other name, including an empty string, throws instead of returning null.
            throw new Exception("Insulin.Scene.Conditions.INDisplayConditionFactory<D> >> Unknown condition " + condition);
        }
    }
}
