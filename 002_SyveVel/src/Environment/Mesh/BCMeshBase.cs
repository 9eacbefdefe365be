/*
 * Scene node with a skeleton, bounding volume and world transform, holding part bases addressed by
 * position. getTransform returns the Matrix struct by value, so changing its result leaves the
 * mesh unchanged; assign the public transform field instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Common.Bounding;
using SyveVel.Util;
using SyveVel.Effects;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Animation;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Environment.Light;
using SyveVel.Common;

	namespace SyveVel.Environment.Mesh
	{
		public class BCMeshBase : BCNode
		{
			public BCSkeletonBase skeleton;
			private List<BCMeshPartBase> parts = new List<BCMeshPartBase>();

			public BCBoundingVolume bounding;
			public Matrix transform = Matrix.Identity;

			public Matrix getTransform()
			{
				return this.transform;
			}
			
			public void addPart(BCMeshPartBase part) {
				parts.Add(part);
			}
			
			public BCMeshPartBase getPart(int pos) {
				return parts[pos];
			}
			
			/// <summary>
			/// RemoveAt shifts every later position down by one.
			/// </summary>
			public void removePart(int pos) {
				parts.RemoveAt(pos);
			}
			
			public int getPartCount() {
				return parts.Count;
			}
		}
	}
