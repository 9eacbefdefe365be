/*
 * Contract for building a bounding volume for a mesh part, given a minimum size.
 */
using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Bounding
{
	public partial interface BCBoundingResolver
	{
		void resolve(BCMeshPartBase part, float minSize);
	}
}
