using Microsoft.Xna.Framework;

namespace SyveVel.Common
{
    /// <summary>
    /// Describes a node in our scene graph. Other objects will have an object which implements this interface.
    /// </summary>
    public interface BCNode
    {
       /// <summary>
       /// The node's world transform within the scene graph.
       /// </summary>
       Matrix getTransform();
    }
}
