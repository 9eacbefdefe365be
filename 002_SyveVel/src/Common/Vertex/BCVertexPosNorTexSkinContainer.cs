/*
 * Holds skinned vertices (position, normal, texture coordinate, four bone weights and four blend
 * indices) in an array and converts them to and from generic float components. It can upload them
 * to a vertex buffer. Call init before any other method. addVertex appends at an internal cursor,
 * while setVertex and setVertexComponent write at a given slot. BCVertexUtil.copy drives the
 * container through init, getVertex and addVertex.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
	public class BCVertexPosNorTexSkinContainer : BCVertexContainer
	{
		private VertexPosNorTexSkin[] vertices;
		/// <summary>
		/// Next slot addVertex writes to; it starts at 0 and only addVertex advances it.
		/// </summary>
		private int index;

		public void init (int size)
		{
			vertices = new VertexPosNorTexSkin[size];
		}

		public int getSize ()
		{
			return vertices.Length;
		}

		public void setVertex (int pos, BCVertexComponent[] components)
		{
			// A position at or past the end is silently ignored, while a negative one throws.
			if (pos < vertices.Length) {
				// Each call rebuilds the vertex from VertexPosNorTexSkin.init, so any usage
				// missing from components keeps that default rather than the slot's old value.
				vertices [pos] = VertexPosNorTexSkin.init ();
				foreach (BCVertexComponent component in components) {
					if (component.usage == BCVertexUsage.POSITION) {
						// Position and normal need at least three floats and texture two, or
						// indexing throws.
						vertices [pos].pos.X = component.data [0];
						vertices [pos].pos.Y = component.data [1];
						vertices [pos].pos.Z = component.data [2];
					}
					if (component.usage == BCVertexUsage.NORMAL) {
						vertices [pos].nor.X = component.data [0];
						vertices [pos].nor.Y = component.data [1];
						vertices [pos].nor.Z = component.data [2];
					}
					if (component.usage == BCVertexUsage.TEXTURE) {
						vertices [pos].tex.X = component.data [0];
						vertices [pos].tex.Y = component.data [1];
					}
					if (component.usage == BCVertexUsage.WEIGHTS) {
						// Missing weights are filled so the vertex is bound fully to the first
						// bone: an empty array gives (1,0,0,0), and {0.7} gives (0.7,0,0,0).
						if (component.data.Length > 0)
							vertices [pos].weights.X = component.data [0];
						else
							vertices [pos].weights.X = 1;
						if (component.data.Length > 1)
							vertices [pos].weights.Y = component.data [1];
						else
							vertices [pos].weights.Y = 0;
						if (component.data.Length > 2)
							vertices [pos].weights.Z = component.data [2];
						else
							vertices [pos].weights.Z = 0;
						if (component.data.Length > 3)
							vertices [pos].weights.W = component.data [3];
						else
							vertices [pos].weights.W = 0;
						
					}
					if (component.usage == BCVertexUsage.BLEND_INDICES) {
						// Missing indices default the same way: empty gives index0 = 1 and the
						// rest 0. Floats are cast to short, dropping any fraction.
						if (component.data.Length > 0)
							vertices [pos].index0 = (short)component.data [0];
						else
							vertices [pos].index0 = 1;
						if (component.data.Length > 1)
							vertices [pos].index1 = (short)component.data [1];
						else
							vertices [pos].index1 = 0;
						if (component.data.Length > 2)
							vertices [pos].index2 = (short)component.data [2];
						else
							vertices [pos].index2 = 0;
						if (component.data.Length > 3)
							vertices [pos].index3 = (short)component.data [3];
						else
							vertices [pos].index3 = 0;
						
					}
				}
			}
		}

		public void addVertex (BCVertexComponent[] components)
		{
			setVertex (index, components);
			// The cursor advances even when setVertex ignored an out-of-range slot.
			index++;
		}

		public Object getVertices ()
		{
			return vertices;
		}

		public int getVertexSizeInBytes ()
		{
			return VertexPosNorTexSkin.sizeInBytes;
		}

		public BCVertexContainer cloneContainer ()
		{
			// Returns a new container that still needs init before use.
			return new BCVertexPosNorTexSkinContainer ();
		}

		public VertexElement[] getVertexElements ()
		{
			return VertexPosNorTexSkin.getVertexElements ();
		}

		public VertexDeclaration getVertexDeclaration (GraphicsDevice device)
		{
			return VertexPosNorTexSkin.getDeclaration (device);
		}

		public VertexBuffer createVertexBuffer (GraphicsDevice device)
		{
			// Uploads the whole array, including slots never written, sized as vertex count times
			// the per-vertex size.
			VertexBuffer buffer = new VertexBuffer (device, vertices.Length * VertexPosNorTexSkin.sizeInBytes, BufferUsage.WriteOnly);	
			buffer.SetData (vertices);
			return buffer;
		}

		public BCVertexUsage[] getVertexUsages ()
		{
			return new BCVertexUsage[] {
				BCVertexUsage.POSITION,
				BCVertexUsage.NORMAL,
				BCVertexUsage.TEXTURE,
				BCVertexUsage.WEIGHTS,
				BCVertexUsage.BLEND_INDICES
			};
		}

		public float[] getVertexComponent (int pos, BCVertexUsage usage)
		{
			if (usage.Equals (BCVertexUsage.POSITION))
				return BCVertexUtil.toFloatArray (vertices [pos].pos);
			if (usage.Equals (BCVertexUsage.NORMAL))
				return BCVertexUtil.toFloatArray (vertices [pos].nor);
			if (usage.Equals (BCVertexUsage.TEXTURE))
				return BCVertexUtil.toFloatArray (vertices [pos].tex);
			if (usage.Equals (BCVertexUsage.WEIGHTS))
				return BCVertexUtil.toFloatArray (vertices [pos].weights);
			// Blend indices are widened to four floats so every usage comes back as a float array.
			if (usage.Equals (BCVertexUsage.BLEND_INDICES)) {
				float[] floats = new float[4];
				floats [0] = vertices [pos].index0;
				floats [1] = vertices [pos].index1;
				floats [2] = vertices [pos].index2;
				floats [3] = vertices [pos].index3;
				return floats;
			}
			// Usages not listed in getVertexUsages give null.
			return null;
		}

		public void setVertexComponent (int pos, BCVertexComponent data)
		{
			if (data.usage.Equals (BCVertexUsage.POSITION))
				BCVertexUtil.setComponents (ref vertices [pos].pos, data.data);
			if (data.usage.Equals (BCVertexUsage.NORMAL))
				BCVertexUtil.setComponents (ref vertices [pos].nor, data.data);
			if (data.usage.Equals (BCVertexUsage.TEXTURE))
				BCVertexUtil.setComponents (ref vertices [pos].tex, data.data);
			if (data.usage.Equals (BCVertexUsage.WEIGHTS))
				BCVertexUtil.setComponents (ref vertices [pos].weights, data.data);
			// Unlike setVertex, this patches in place: entries missing from data keep their
			// current value, with no defaults applied.
			if (data.usage.Equals (BCVertexUsage.BLEND_INDICES)) {
				if (data.data.Length > 0)
					vertices [pos].index0 = (short)data.data [0];
				if (data.data.Length > 1)
					vertices [pos].index1 = (short)data.data [1];
				if (data.data.Length > 2)
					vertices [pos].index2 = (short)data.data [2];
				if (data.data.Length > 3)
					vertices [pos].index3 = (short)data.data [3];
			}
		}

		public BCVertexComponent[] getVertex (int pos)
		{
			// Components come out in the order getVertexUsages lists them, and setVertex accepts
			// this array directly, so a vertex can round-trip through generic components.
			return new BCVertexComponent[] {
				BCVertexComponent.init (BCVertexUsage.POSITION, BCVertexUtil.toFloatArray (vertices [pos].pos)),
				BCVertexComponent.init (BCVertexUsage.NORMAL, BCVertexUtil.toFloatArray (vertices [pos].nor)),
				BCVertexComponent.init (BCVertexUsage.TEXTURE, BCVertexUtil.toFloatArray (vertices [pos].tex)),
				BCVertexComponent.init (BCVertexUsage.WEIGHTS, BCVertexUtil.toFloatArray (vertices [pos].weights)),
				BCVertexComponent.init (BCVertexUsage.BLEND_INDICES, new float[]{vertices [pos].index0, 
																				vertices [pos].index1, 
																				vertices [pos].index2, 
																				vertices [pos].index3 })
			};
		}
	}
}
