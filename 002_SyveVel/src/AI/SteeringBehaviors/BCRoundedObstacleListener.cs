/*
 * Callback contract that hands a BCObstacle to its implementer through onIgnoredFound.
 */
using SyveVel.Util.Obstacle;

namespace SyveVel.AI.SteeringBehaviors
{
    public interface BCRoundedObstacleListener
    {
        void onIgnoredFound(BCObstacle toRound);
    }
}
