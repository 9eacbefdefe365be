/*
 * Reads a vertex container stored inline in a mesh stream: a list of component usage names, then a
 * vertex count, then for each vertex one float array per component, in the same order as the
 * names. It is a static helper rather than a registered content reader, so the caller must invoke
 * it at the right stream position.
 */
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Common.Vertex.Content
{
    public class BCVertexContainerReader
    {
        public static BCVertexContainer Read(ContentReader input)
        {
            int compNumber = input.ReadInt32();
            string[] usages = new string[compNumber];

            BCVertexUsage[] usageEnums = new BCVertexUsage[compNumber];
            for (int i = 0; i < usageEnums.Length; i++)
            {
                usages[i] = input.ReadString();
                usageEnums[i] = BCVertexContainerFactory.getUsage(usages[i]);
            }

            BCVertexContainer returned = BCVertexContainerFactory.buildContainer(usages);

            int vertexNumber = input.ReadInt32();
            returned.init(vertexNumber);

            for (int i = 0; i < vertexNumber; i++)
            {
                BCVertexComponent[] components = new BCVertexComponent[usageEnums.Length];
                for (int j = 0; j < usageEnums.Length; j++)
                {
                    // Each component's floats arrive as a separate object and are tagged with the
                    // usage at the same position j.
                    float[] data = input.ReadObject<float[]>();
                    BCVertexComponent component = new BCVertexComponent();
                    component.data = data;
                    component.usage = usageEnums[j];
                    components[j] = component;
                }
                returned.addVertex(components);
            }

            return returned;
        }
    }
}
