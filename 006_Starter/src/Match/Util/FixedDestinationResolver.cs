namespace Starter.Match.Util
{
    /// <summary>
    /// Always supplies the destination index it was made with.
    /// </summary>
    public class FixedDestinationResolver : DestinationResolver
    {
        private int destination;

        public FixedDestinationResolver(int destination)
        {
            this.destination = destination;
        }

        public int getDestination()
        {
            return destination;
        }
    }
}
