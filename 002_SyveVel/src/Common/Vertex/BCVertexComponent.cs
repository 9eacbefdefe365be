/*
 * Pairs a vertex usage with its float values: the init overloads build a component from an
 * existing array or from two or three floats, and ToString prints the usage name with the values.
 */
namespace SyveVel.Common.Vertex
{
    public struct BCVertexComponent
    {
        public float[] data;
        public BCVertexUsage usage;

        public static BCVertexComponent init(BCVertexUsage usage, float[] data)
        {
            BCVertexComponent comp;
            comp.usage = usage;
            comp.data = data;
            return comp;
        }

        public static BCVertexComponent init(BCVertexUsage usage, float x, float y)
        {
            return init(usage, new float[] { x, y });
        }

        public static BCVertexComponent init(BCVertexUsage usage, float x, float y, float z)
        {
            return init(usage, new float[] { x, y, z });
        }

        public override string ToString()
        {
            if (data.Length == 1)
            {
                return "{" + usage.getName() + "; [" + data[0] + "]"+"}";
            }
            else if (data.Length == 2)
            {
                return "{" + usage.getName() + "; [" + data[0]+", "+data[1] + "]"+"}";
            }
            else if (data.Length == 3)
            {
                return "{" + usage.getName() + "; [" + data[0] + ", " + data[1] + ", "+data[2] + "]" + "}";
            }
            // Any length other than one, two or three falls through to here and prints the first
            // four values, so an empty array throws IndexOutOfRangeException.
            return "{" + usage.getName() + "; [" + data[0] + ", " + data[1] + ", "+data[2] + ", "+data[3] + "]" + "}";
        }
    }
}
