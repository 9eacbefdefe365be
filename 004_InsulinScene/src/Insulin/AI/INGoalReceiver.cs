/*
 * Accepts a BCGoal through receiveGoal.
 */
using SyveVel.AI.Goal;

namespace Insulin.AI {
    public interface INGoalReceiver {
        void receiveGoal(BCGoal goal);
    }
}
