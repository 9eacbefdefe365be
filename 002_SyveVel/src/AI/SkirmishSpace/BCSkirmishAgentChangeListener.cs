/*
 * Callback contract notified when an agent is added to or removed from a skirmish space.
 */
namespace SyveVel.AI.SkirmishSpace
{
     public interface BCSkirmishAgentChangeListener
    {
        void onAgentAddition(BCSkirmishSpace space, BCSkirmishAgent agent);
        void onAgentRemoval(BCSkirmishSpace space, BCSkirmishAgent agent);
    }
}
