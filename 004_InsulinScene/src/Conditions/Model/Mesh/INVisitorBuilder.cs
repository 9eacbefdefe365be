/*
 * Returns a list of mesh part visitors to apply.
 */
using System.Collections.Generic;
using SyveVel.Environment.Mesh.Visitors;

namespace Insulin.Scene.Conditions.Model.Mesh {
	public interface INVisitorBuilder {
		List<BCMeshPartVisitor> getVisitors();
	}
}
