using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Bounding
{
    public interface BCBoundingResolver
    {
        /// <summary>
        /// Builds bounding data for a mesh part; minSize sets the smallest size.
        /// </summary>
        void resolve(BCMeshPartBase part, float minSize);
    }
}
