/*
 * Visitor that walks agents looking for one agent by reference, setting exists on a hit and
 * stopping the walk there.
 */
namespace SyveVel.AI.SkirmishSpace.ConcreteAgentVisitors {
    public class BCSearchVisitor : BCSkirmishAgentVisitor {
        public BCSkirmishAgent desired;
        public bool exists;

        public BCSearchVisitor(BCSkirmishAgent desired) {
            this.desired = desired;
        }

        /// <summary>
        /// Call this before reusing the visitor, because visit only ever sets exists to true.
        /// </summary>
        public void reset() {
            this.exists = false;
        }

        public bool visit(BCSkirmishAgent agent) {
            if(agent == desired) {
                exists = true;
                // Returning false stops the traversal at the match.
                return false;
            }
            return true;
        }
    }
}
