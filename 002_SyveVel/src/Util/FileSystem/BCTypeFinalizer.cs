/*
 * Contract for applying a finalize step to an untyped object.
 */
namespace SyveVel.Util.FileSystem
{
    public interface BCTypeFinalizer
    {
        void finalize(object obj);
    }
}
