/*
 * Mesh part visitor that passes one stored graphics device to each visited part's resetDevice, for
 * instance through BCMesh.visit.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

	namespace SyveVel.Environment.Mesh.Visitors
	{
		public class BCDeviceResetterVisitor : BCMeshPartVisitor
		{
			public GraphicsDevice device;
			
			public BCDeviceResetterVisitor (GraphicsDevice device)
			{
				this.device = device;
			}
			
			public void visit (BCMeshPart visited)
			{
				visited.resetDevice(device);
			}
		}
	}
