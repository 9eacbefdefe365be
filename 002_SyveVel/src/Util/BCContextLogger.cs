/*
 * Logging sink contract with a single logMessage method that takes a string.
 */
namespace SyveVel.Util
{
    public interface BCContextLogger
    {
        void logMessage(string message);
    }
}
