/*
 * Defines the per-particle vertex sent to the device as a point, holding position, velocity,
 * timing data and color, together with its vertex declaration. Sequential layout keeps the fields
 * in declared order, so the offsets in the declaration match memory.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common.Vertex;
using System.Runtime.InteropServices;

namespace SyveVel.Environment.Particles
{
    [StructLayout(LayoutKind.Sequential)]
    public struct BCParticle
    {
        //(position,staticRandSize)
        public Vector4 position;
        //(velocity,startingTime)
        public Vector4 velocity;
        //(InitialTime,lifeTime)
        public Vector4 particleData;
        public Color color;
        /// <summary>
        /// Three Vector4 fields of 16 bytes plus a 4-byte color make 13 four-byte units, or 52
        /// bytes.
        /// </summary>
        public static int sizeInBytes = 4*13;

        private static VertexDeclaration declaration = null;
        /// <summary>
        /// Velocity and timing data reach the shader as texture coordinates 0 and 1; the
        /// declaration is built for the first device passed and reused afterwards.
        /// </summary>
        public static VertexDeclaration getDeclaration(GraphicsDevice device)
        {
            if (declaration == null)
            {
                GraphicsDevice device2 = device;
                VertexElement[] elements = new VertexElement[]{
                    new VertexElement(0,0,VertexElementFormat.Vector4,VertexElementMethod.Default,VertexElementUsage.Position,0),
                    new VertexElement(0,16,VertexElementFormat.Vector4,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,0),
                    new VertexElement(0,32,VertexElementFormat.Vector4,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,1),
                    new VertexElement(0,48,VertexElementFormat.Color,VertexElementMethod.Default,VertexElementUsage.Color,0)
                };
                declaration = new VertexDeclaration(device2, elements);
            }
            return declaration;
        }
    }
}
