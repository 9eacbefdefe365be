namespace SyveVel.Util
{
    /// <summary>
    /// DO NOT IMPLEMENT THIS INTERFACE. Only BCTurn can do that.
    /// </summary>
    public interface BCTurnHolder
    {
        /// <summary>
        /// Gives up the turn held by this holder.
        /// </summary>
        void forfeitTurn(BCTurn turn);
    }
}
