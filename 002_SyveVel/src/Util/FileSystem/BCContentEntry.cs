/*
 * Pairs a file's absolute path with its content-relative path and an optional processed object.
 * ToString shows the relative path.
 */
namespace SyveVel.Util.FileSystem
{
    public class BCContentEntry
    {
        public string absoluteFile;
        public string contentRelativeFile;
        public object processedObject;

        public override string ToString()
        {
            return contentRelativeFile;
        }
    }
}
