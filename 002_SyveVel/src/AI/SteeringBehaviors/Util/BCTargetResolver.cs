using Microsoft.Xna.Framework;

namespace SyveVel.AI.SteeringBehaviors.Util
{
    /// <summary>
    /// Resolves the target of the seeker
    /// </summary>
    public interface BCTargetResolver
    {
        /// <summary>
        /// Called whenever the seeker needs its current target.
        /// </summary>
        Vector2 getTarget();
    }
}
