/*
 * Holds one piece of a mesh: its parent mesh, vertex and index containers, material, bounding
 * volume, center point and a local transform, which getTransform chains up through the parent.
 */
using SyveVel.Common;
using SyveVel.Common.Vertex;
using SyveVel.Common.Index;
using SyveVel.Common.Bounding;
using Microsoft.Xna.Framework;

namespace SyveVel.Environment.Mesh
{
public class BCMeshPartBase : BCNode
{
	public BCMeshPartBase(BCMeshBase parent, BCVertexContainer container, BCIndexContainer indices)
	{
		this.parent = parent;
		vertices = container;
		this.indices = indices;
	}

	public BCMeshBase parent;
	public Vector3 partCenter;
	public BCVertexContainer vertices;
	public BCIndexContainer indices;
	public BCBoundingVolume bounding;
	public BCMaterialBase material = new BCMaterialBase();
	public Matrix localTransform = Matrix.Identity;

	/// <summary>
	/// Local first, then parent: with XNA's row-vector matrices the part is placed within its mesh,
	/// then the mesh's transform is applied.
	/// </summary>
	public Matrix getTransform()
	{
		if (parent != null)
		{
			return localTransform * parent.getTransform();
		}
		return localTransform;
	}

	public virtual void replaceVertices(BCVertexContainer container)
	{
		vertices = container;
	}

	public virtual void replaceIndices(BCIndexContainer indices)
	{
		this.indices = indices;
	}
}

}
