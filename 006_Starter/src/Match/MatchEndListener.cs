/*
 * A callback told which player won when a match ends.
 */
using Starter.Match.Players;

namespace Starter.Match
{
    public interface MatchEndListener
    {
        void atMatchEnd(Player winner);
    }
}
