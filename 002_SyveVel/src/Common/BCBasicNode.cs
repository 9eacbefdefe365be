/*
 * A node whose transform is a public matrix, starting at identity and returned unchanged.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Common
{
    public class BCBasicNode : BCNode
    {
        public Matrix transform = Matrix.Identity;

        public Matrix getTransform()
        {
            return transform;
        }

    }
}
