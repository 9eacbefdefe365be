/*
 * Supplies an integer destination to whatever code holds one.
 */
namespace Starter.Match.Util
{
    public interface DestinationResolver
    {
        int getDestination();
    }
}
