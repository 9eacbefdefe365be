/*
 * Reads a collision model as a counted list of parts. Each part has an optional neighbour and
 * plane-equation block flagged by a closed bit, followed by indices, vertices, a center and a
 * max/min box that becomes its cube bounding.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SyveVel.Common.Vertex;
using SyveVel.Common.Bounding.Cube;

namespace SyveVel.Environment.Mesh.Collision.Content
{
    public class BCCollisionModelReader : ContentTypeReader<BCCollisionModel>
    {
        protected override BCCollisionModel Read(ContentReader input, BCCollisionModel existingInstance)
        {
            int partCount = input.ReadInt32();
            BCCollisionModel returned = new BCCollisionModel(partCount);

            // Declared outside the loop, so a part whose closed flag is false receives the arrays
            // from the most recent closed part, or null if none came before.
            int[][] neighbors = null;
            Vector4[] planeEquations = null;

            for(int i = 0; i < partCount; i++)
            {
                bool closed = input.ReadBoolean();
                if(closed)
                {
                    neighbors = input.ReadObject<int[][]>();
                    planeEquations = input.ReadObject<Vector4[]>();
                }
                int[] indices = input.ReadObject<int[]>();
                Vector3[] vertices = input.ReadObject<Vector3[]>();
                Vector3 center = input.ReadVector3();
                Vector3 max = input.ReadVector3();
                Vector3 min = input.ReadVector3();

                BCCubeBounding bounding = new BCCubeBounding(max, min, null);

                returned.parts[i] = new BCCollisionModelPart(closed, neighbors, planeEquations, vertices, indices, center, bounding);
            
            }  

            return returned;
        }
    }
}
