/*
 * Mesh whose concrete parts live in a list of their own beside the base class list; addPart and
 * removePart update both so positions match. Draw overloads draw every part, one part, only parts
 * passing frustum culling, or every part with a given effect. getPartsInside and the recieveDrawer
 * overloads hand part lists to a drawer, the culled one through a pooled list. firstPartEffectDraw
 * renders every part under part 0's effect in a single begin/end.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Common.Bounding;
using SyveVel.Util;
using SyveVel.Util.Drawing;
using SyveVel.Util.GlobalInfo;
using SyveVel.Effects;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Animation;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Environment.Light;
using SyveVel.Common;

	namespace SyveVel.Environment.Mesh
	{
		public class BCMesh : BCMeshBase
		{
			public BCTexturePool textures = new BCTexturePool();
			private List<BCMeshPart> meshParts = new List<BCMeshPart>();
			public BCAnimationController controller;
			/// <summary>
			/// Lists are reused across culled recieveDrawer calls, so no list is allocated per
			/// call.
			/// </summary>
			private BCObjectPool<BCPooledLinkedList<BCMeshPart>> cullListPool 
				= new BCObjectPool<BCPooledLinkedList<BCMeshPart>>(cullListCreator);

			public void addPart(BCMeshPart part) {
				base.addPart(part);
				meshParts.Add(part);
			}
			
			public BCMeshPart getPart(int pos) {
				return meshParts[pos];
			}

			public int getPartCount() {
				return meshParts.Count;
			}

			/// <summary>
			/// Removal shifts every later index down by one in both lists.
			/// </summary>
			public void removePart(int pos) {
				base.removePart(pos);
				meshParts.RemoveAt(pos);
			}

			public void Draw (GameTime time, int part)
			{
				this.getPart(part).Draw(time);
			}
			
			/// <summary>
			/// A part with no bounding is always drawn; one with bounding is drawn unless outside
			/// reports it beyond the planes.
			/// </summary>
			public void Draw (GameTime time, Plane[] cullPlanes)
			{
				for(int i = 0 ; i < meshParts.Count ; i++) {
					BCMeshPart part = meshParts[i]; 
					if(part.bounding != null) {
						if(!part.bounding.outside(cullPlanes)) {
							part.Draw(time);
						}
					}
					else {
						part.Draw(time);
					}
				}
			}
			
			/// <summary>
			/// Unlike Draw with planes, this excludes parts with no bounding. toFill is cleared
			/// first, so its earlier contents are lost.
			/// </summary>
			public void getPartsInside (Plane[] cullPlanes, BCPooledLinkedList<BCMeshPart> toFill)
			{
				toFill.clear();
				for (int i = 0; i < meshParts.Count; i++) {
					BCMeshPart part = meshParts [i];			
					if (part.bounding != null && !part.bounding.outside (cullPlanes)) {
						toFill.AddLast (part);
					}
				}
			}
			
			public void DrawBounding (GameTime time, Plane[] cullPlanes)
			{
				for (int i = 0; i < meshParts.Count; i++) {
					BCMeshPart part = meshParts [i];
					if (part.bounding != null && !part.bounding.outside (cullPlanes)) {
						part.DrawBounding (time);
					}
				}
			}

			public void visit (BCMeshPartVisitor visitor)
			{
				foreach (BCMeshPart part in this.meshParts)
				{
					visitor.visit(part);
				}
			}
			
			public void Draw (GameTime time)
			{
				for (int i = 0; i < meshParts.Count; i++) {
					this.meshParts [i].Draw (time);
				}
			}
			
			public void Draw (GameTime time, BCEffect effect)
			{
				foreach(BCMeshPart part in this.meshParts) {
					part.Draw(time, effect);
				}
			}
			
			/// <summary>
			/// Needs at least one part. Part 0's transform goes to global matrix slot 0 and part 0
			/// feeds the effect; changes are committed before Begin, and each pass then draws every
			/// part with noEffectDraw, so all parts share part 0's parameters.
			/// </summary>
			public void firstPartEffectDraw (GameTime time)
			{
				BCMeshPart part = getPart(0);
				
				BCGlobalInfo.instance.setMatrix(0,part.getTransform());
				
				part.effect.updateFeed(part);
				
				part.effect.getEffect().CommitChanges();
				part.effect.getEffect().Begin();
				
				Microsoft.Xna.Framework.Graphics.EffectPassCollection passes = part.effect.getEffect().CurrentTechnique.Passes;
				for (int i = 0; i < passes.Count; i++) {
					passes[i].Begin();
				
					for (int j = 0; j < this.getPartCount(); j++) {
						this.getPart(j).noEffectDraw(time);
					}

					passes[i].End();
				}
				
				part.effect.getEffect().End();
			}
			
			public void recieveDrawer(BCDrawer drawer)
			{
				drawer.recieveParts(this.meshParts);
			}
			
			private static BCPooledLinkedList<BCMeshPart> cullListCreator()
			{
				return new BCPooledLinkedList<BCMeshPart>();
			}
			
			public void recieveDrawer(BCDrawer drawer, Plane[] cullPlanes)
			{
				// The list goes back to the pool right after the drawer gets it and is cleared on
				// its next use, so the drawer must not keep it past this call.
				BCPooledLinkedList<BCMeshPart> parts = cullListPool.pop();
				getPartsInside(cullPlanes, parts);
				drawer.recieveParts(parts);
				cullListPool.push(parts);
			}
		}
	}
