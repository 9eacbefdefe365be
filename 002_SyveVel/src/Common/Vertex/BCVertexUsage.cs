/*
 * Describes one kind of vertex element (float count, stream, XNA format, method, usage and usage
 * index) and turns it into an XNA VertexElement at a given byte offset. A fixed set of static
 * instances covers the known kinds. getVertexUsage finds one by its base name and, for a nonzero
 * index, returns a copy carrying that index, leaving the shared instance untouched. Equals and
 * getName depend only on the base name plus the usage index.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    public class BCVertexUsage
    {
        /// <summary>
        /// Number of float components; getSizeInBytes multiplies it by four.
        /// </summary>
        private byte size;
        private short stream;

        private VertexElementFormat format;
        private VertexElementMethod method;
        private VertexElementUsage usage;

        /// <summary>
        /// Left at 0 by the six-argument constructor; only INSTANCE and the two clone methods set
        /// it to anything else.
        /// </summary>
        private byte usageIndex;
        private string name;

        /// <summary>
        /// Every built-in kind sits on stream 0; they differ in float count, format, usage and
        /// name.
        /// </summary>
        public static BCVertexUsage POSITION = new BCVertexUsage(3, (short) 0, VertexElementFormat.Vector3,
                                                                          VertexElementMethod.Default,
                                                                          VertexElementUsage.Position, "Position");
        public static BCVertexUsage COLOR = new BCVertexUsage(4, (short) 0, VertexElementFormat.Vector4,
                                                                       VertexElementMethod.Default,
                                                                       VertexElementUsage.Color, "Color");
        public static BCVertexUsage TANGENT = new BCVertexUsage(4, (short) 0, VertexElementFormat.Vector4,
                                                                         VertexElementMethod.Default,
                                                                         VertexElementUsage.Tangent, "Tangent");
        public static BCVertexUsage BINORMAL = new BCVertexUsage(4, (short) 0, VertexElementFormat.Vector4,
                                                                          VertexElementMethod.Default,
                                                                          VertexElementUsage.Binormal, "Binormal");
        public static BCVertexUsage NORMAL = new BCVertexUsage(4, (short) 0, VertexElementFormat.Vector4,
                                                                        VertexElementMethod.Default,
                                                                        VertexElementUsage.Normal, "Normal");
        public static BCVertexUsage TEXTURE = new BCVertexUsage(2, (short) 0, VertexElementFormat.Vector2,
                                                                         VertexElementMethod.Default,
                                                                         VertexElementUsage.TextureCoordinate,
                                                                         "TextureCoordinate");

        public static BCVertexUsage WEIGHTS = new BCVertexUsage(4, (short) 0, VertexElementFormat.Vector4,
                                                                         VertexElementMethod.Default,
                                                                         VertexElementUsage.BlendWeight, "BlendWeight");
        public static BCVertexUsage BLEND_INDICES = new BCVertexUsage(4, (short) 0, VertexElementFormat.Vector4,
                                                                               VertexElementMethod.Default,
                                                                               VertexElementUsage.BlendIndices,
                                                                               "BlendIndices");

        /// <summary>
        /// INSTANCE reuses the texture-coordinate usage under its own name with usage index 1, so
        /// it maps to a second texture-coordinate element next to TEXTURE's index 0.
        /// </summary>
        public static BCVertexUsage INSTANCE = new BCVertexUsage(2, (short) 0, VertexElementFormat.Vector2,
                                                                          VertexElementMethod.Default,
                                                                          VertexElementUsage.TextureCoordinate,
                                                                          "Instance", 1);

        /// <summary>
        /// Search table for getVertexUsage; a kind left out of it cannot be found by name.
        /// </summary>
        public static BCVertexUsage[] USAGES = new[]{
            POSITION, COLOR, TANGENT, BINORMAL, NORMAL, TEXTURE, WEIGHTS, BLEND_INDICES, INSTANCE
        };

        /// <summary>
        /// Matching is on the base name field and is case-sensitive, so the indexed form that
        /// getName returns, such as "TextureCoordinate1", finds nothing and yields null.
        /// </summary>
        public static BCVertexUsage getVertexUsage(string name, byte usageIndex)
        {
            foreach (BCVertexUsage usage in USAGES)
            {
                if (usage.name.Equals(name))
                {
                    // Index 0 hands back the shared static itself with whatever index it already
                    // has, so "Instance" with 0 returns INSTANCE at index 1. Any other index
                    // returns a fresh copy: "TextureCoordinate" with 2 gives a TEXTURE copy at
                    // index 2.
                    if (usageIndex == 0)
                    {
                        return usage;
                    }
                    return usage.clone(usageIndex);
                }
            }
            return null;
        }

        private BCVertexUsage(byte size, short stream, VertexElementFormat format, VertexElementMethod method, VertexElementUsage usage, string name)
        {
            this.size = size;
            this.stream = stream;
            this.format = format;
            this.method = method;
            this.usage = usage;
            this.name = name;
        }

        private BCVertexUsage(byte size, short stream, VertexElementFormat format, VertexElementMethod method, VertexElementUsage
            usage, string name, byte usageIndex) : this(size, stream, format, method, usage, name)
        {
            this.usageIndex = usageIndex;
        }

        public byte getSize()
        {
            return size;
        }

        /// <summary>
        /// Four bytes per float: POSITION gives 12 and TEXTURE gives 8. The byte cast keeps the
        /// result exact only while size is at most 63.
        /// </summary>
        public byte getSizeInBytes()
        {
            return (byte) (size*4);
        }

        /// <summary>
        /// offset is where this element starts within the vertex, in bytes, and is computed by the
        /// caller.
        /// </summary>
        public VertexElement getVertexElem(byte offset)
        {
            return new VertexElement(stream, offset, format, method, usage, usageIndex);
        }

        /// <summary>
        /// Copies every setting except the usage index, which is replaced; the original is left
        /// unchanged.
        /// </summary>
        public BCVertexUsage clone(byte usageIndex)
        {
            var usage = new BCVertexUsage(size, stream, format, method, this.usage, name);
            usage.usageIndex = usageIndex;
            return usage;
        }

        /// <summary>
        /// Works like the other clone but also overrides the float count and format, keeping name,
        /// stream, method and usage.
        /// </summary>
        public BCVertexUsage clone(byte usageIndex, byte size, VertexElementFormat format)
        {
            var usage = new BCVertexUsage(size, stream, format, method, this.usage, name);
            usage.usageIndex = usageIndex;
            return usage;
        }

        public string getName()
        {
            // Index 0 gives the bare name; otherwise the index digits are appended, so INSTANCE
            // gives "Instance1".
            return usageIndex == 0 ? name : name + usageIndex;
        }

        public byte getUsageIndex()
        {
            return usageIndex;
        }

        /// <summary>
        /// Compares only name and usage index, so two usages that differ in size or format through
        /// clone still count as equal; a null argument throws NullReferenceException.
        /// </summary>
        public bool Equals(BCVertexUsage usage)
        {
            if (name.Equals(usage.name) && usageIndex == usage.usageIndex)
            {
                return true;
            }
            return false;
        }
    }
}
