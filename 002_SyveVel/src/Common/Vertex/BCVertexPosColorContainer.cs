/*
 * Stores vertices that hold a position and a colour in a fixed-size array, and converts between
 * that array and the generic component form. init must run first, because it allocates the array.
 * addVertex then fills slots in order through setVertex, and createVertexBuffer copies the array
 * into a write-only vertex buffer. Colours arrive as floats in 0..1 and are stored as bytes scaled
 * by 255.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
	public class BCVertexPosColorContainer : BCVertexContainer
	{
		#region Members
		private VertexPosColor[] vertices;
		/// <summary>
		/// Next slot for addVertex. It keeps counting past the end of the array, where setVertex
		/// drops the write.
		/// </summary>
		int index = 0;
		#endregion

		#region Implementation of BCVertexContainer
		public void init(int size)
		{
			vertices = new VertexPosColor[size];
		}

		public int getSize()
		{
			return vertices.Length;
		}

		public void addVertex(BCVertexComponent[] components)
		{
            setVertex(index, components);
			index++;
		}

		public void setVertex(int pos, BCVertexComponent[] components)
		{
			// Positions at or past the array length are ignored rather than throwing.
			if (pos >= vertices.Length)
			{
				return;
			}

			// The slot is reset first, so any component that is not supplied keeps the value from
			// VertexPosColor.init.
			vertices[pos] = VertexPosColor.init();
			foreach (BCVertexComponent component in components)
			{
				if (component.usage == BCVertexUsage.POSITION)
				{
					vertices[pos].pos.X = component.data[0];
					vertices[pos].pos.Y = component.data[1];
					vertices[pos].pos.Z = component.data[2];
				}

				if (component.usage == BCVertexUsage.COLOR)
				{
					// This path needs four channels. Casting truncates, so 0.5 gives 127.
					vertices[pos].color = new Microsoft.Xna.Framework.Graphics.Color(
						(byte)(255 * component.data[0]),
						(byte)(255 * component.data[1]),
						(byte)(255 * component.data[2]),
						(byte)(255 * component.data[3]));
				}
			}
		}

		public object getVertices()
		{
			return vertices;
		}

		public int getVertexSizeInBytes()
		{
			return VertexPosColor.sizeInBytes;
		}

		public BCVertexContainer cloneContainer()
		{
			// Returns a new, empty container of the same kind; no vertex data is carried over, and
			// init must be called on it.
			return new BCVertexPosColorContainer();
		}

		public Microsoft.Xna.Framework.Graphics.VertexElement[] getVertexElements()
		{
			return VertexPosColor.getVertexElements();
		}

		public Microsoft.Xna.Framework.Graphics.VertexDeclaration getVertexDeclaration(Microsoft.Xna.Framework.Graphics.GraphicsDevice device)
		{
			return VertexPosColor.getDeclaration(device);
		}

		public Microsoft.Xna.Framework.Graphics.VertexBuffer createVertexBuffer(Microsoft.Xna.Framework.Graphics.GraphicsDevice device)
		{
			// Buffer size is the vertex count times the size of one vertex in bytes.
			VertexBuffer vb = new VertexBuffer(device, vertices.Length * VertexPosColor.sizeInBytes, BufferUsage.WriteOnly);
			vb.SetData<VertexPosColor>(vertices);
			return vb;
		}

		public BCVertexUsage[] getVertexUsages()
		{
			BCVertexUsage[] usages = { BCVertexUsage.POSITION, BCVertexUsage.COLOR };
			return usages;
		}

		public float[] getVertexComponent(int pos, BCVertexUsage usage)
		{
			if (usage.Equals(BCVertexUsage.POSITION))
			{
				return BCVertexUtil.toFloatArray(vertices[pos].pos);
			}

			if (usage.Equals(BCVertexUsage.COLOR))
			{
				return BCVertexUtil.toFloatArray(vertices[pos].color);
			}

			// Returns null for any usage other than position or colour.
			return null;
		}

		public void setVertexComponent(int pos, BCVertexComponent data)
		{
			if (data.usage.Equals(BCVertexUsage.POSITION))
			{
				BCVertexUtil.setComponents(ref vertices[pos].pos, data.data);
			}

			if (data.usage.Equals(BCVertexUsage.COLOR))
			{
				// The colour may have three or four channels; with three, alpha is left to the
				// Color constructor.
				if (data.data.Length > 3)
				{
					vertices[pos].color = new Color((byte)(255 * data.data[0]), (byte)(255 * data.data[1]), (byte)(255 * data.data[2]), (byte)(255 * data.data[3]));
				}
				else
				{
					vertices[pos].color = new Color((byte)(255 * data.data[0]), (byte)(255 * data.data[1]), (byte)(255 * data.data[2]));
				}
			}
		}

		public BCVertexComponent[] getVertex(int pos)
		{
            // Colour goes out through ToVector4, so its channels come back in 0..1, the same range
            // setVertex takes in.
            BCVertexComponent[] components =
            {
				BCVertexComponent.init(BCVertexUsage.POSITION, BCVertexUtil.toFloatArray(vertices[pos].pos)),
				BCVertexComponent.init(BCVertexUsage.COLOR, BCVertexUtil.toFloatArray(vertices[pos].color.ToVector4()))
			};

            return components;
		}
		#endregion
	}
}
