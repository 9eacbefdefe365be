using SyveVel.AI.Goal;
using SyveVel.Script;

namespace Insulin.AI {
    //generates goals based on the configured goal type
    public interface INGoalResolver {
        BCGoal createGoal(object agent, string type, BCPropertyScript script);
    }
}
