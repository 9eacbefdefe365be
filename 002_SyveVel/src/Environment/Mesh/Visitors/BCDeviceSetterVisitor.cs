/*
 * Mesh part visitor that calls setDevice with one stored graphics device on each part it visits.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

	namespace SyveVel.Environment.Mesh.Visitors
	{
		public class BCDeviceSetterVisitor : BCMeshPartVisitor
		{
			public GraphicsDevice device;
			
			public BCDeviceSetterVisitor (GraphicsDevice device)
			{
				this.device = device;
			}
			
			public void visit (BCMeshPart visited)
			{
				visited.setDevice(device);
			}
		}
	}
