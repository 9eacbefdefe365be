namespace SyveVel.AI.SkirmishSpace
{
    /// <summary>
    /// reset is called before a traversal; visit returning false stops the traversal.
    /// </summary>
    public interface BCSkirmishAgentVisitor
    {
        void reset();
        /// <returns>true if visit should continue</returns>
        bool visit(BCSkirmishAgent agent);
    }
}
