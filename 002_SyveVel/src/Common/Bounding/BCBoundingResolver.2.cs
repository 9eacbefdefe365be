using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Bounding
{
    public partial interface BCBoundingResolver
    {
    }
}
