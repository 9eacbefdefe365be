/*
 * Mesh part visitor that prepares drawable bounding volumes for drawing with a stored device and
 * color. Parts whose bounding is null or of another type are skipped, since the is test fails for
 * them.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common.Bounding;

	namespace SyveVel.Environment.Mesh.Visitors
	{
		public class BCDrawableBoundingPrepareVisitor : BCMeshPartVisitor
		{
			public GraphicsDevice device;
			public Color color;

			public BCDrawableBoundingPrepareVisitor (GraphicsDevice device, Color color)
			{
				this.device = device;
				this.color = color;
			}
			
			public void visit(BCMeshPart visited)
			{
				if(visited.bounding is BCDrawableBounding) {
					((BCDrawableBounding)visited.bounding).prepareForDrawing(this.device,this.color);
				}
			}
		}
	}
