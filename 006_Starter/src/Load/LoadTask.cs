/*
 * Declares a single parameterless load operation for implementers to run.
 */
namespace Starter.Load
{
    public interface LoadTask
    {
        void load();
    }
}
