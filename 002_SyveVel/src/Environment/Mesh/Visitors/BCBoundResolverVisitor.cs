/*
 * Mesh part visitor that hands each visited part, with its minimum size, to a bounding resolver;
 * the constructor value replaces the 0.5 default.
 */
using System;
using SyveVel.Common.Bounding;

	namespace SyveVel.Environment.Mesh.Visitors
	{
		public class BCBoundResolverVisitor : BCMeshPartVisitor
		{
			public BCBoundingResolver resolver;
			public float minSize = 0.5f;

			public BCBoundResolverVisitor (BCBoundingResolver resolver, float minSize)
			{
				this.resolver = resolver;
				this.minSize = minSize;
			}
			
			public void visit (BCMeshPart visited)
			{
				resolver.resolve(visited, minSize);
			}
		}
	}
