/*
 * Gives the stored instance count to the first instanced part visited, then zeroes it, so later
 * instanced parts get 0.
 */
using System;

	namespace SyveVel.Environment.Mesh.Visitors
	{
		public class BCInstanceManagerVisitor : BCMeshPartVisitor
		{
			public int instanceCount;
			
			public void visit(BCMeshPart visited)
			{
				if(visited is BCInstancedMeshPart) {
					((BCInstancedMeshPart)visited).instanceCount = this.instanceCount;
					this.instanceCount = 0;
				}
			}
		}
	}
