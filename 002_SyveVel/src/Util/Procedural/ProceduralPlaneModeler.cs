/*
 * Builds a flat grid in the XZ plane with upward normals. The vertex container is filled row by
 * row, and the index list has two triangles per cell. The second overload wraps the result in a
 * mesh with a single part.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SyveVel.Common.Vertex;
using SyveVel.Common.Index;
using SyveVel.Environment.Mesh;

namespace SyveVel.Util.Procedural
{
    public class ProceduralPlaneModeler
    {
      public void createPlane(int numVertCols, int numVertRows, float dx, float dz, Vector3 center, BCVertexContainer container, float texScale, out BCIndexContainer indices)
        {
            // A side with N vertices has N-1 cells; for example, 3 columns by 3 rows gives 9
            // vertices, 4 cells, 8 triangles and 24 indices.
            int numCellRows    = numVertRows - 1;
            int numCellCols    = numVertCols - 1;
            
            int numVertices    = numVertRows * numVertCols;
            int numTriangles   = numCellRows * numCellCols * 2;
            int numIndices     = numTriangles * 3;

            container.init(numVertices);
            

            float width = numCellCols * dx;
            float height = numCellRows * dz;

            // The grid is first centred on the origin with its upper-left corner at (-width/2,
            // height/2), and each row i moves toward negative Z; every vertex is then moved by
            // center.
            float upperLeftX = -(width * 0.5f);
            float upperLeftZ = height * 0.5f;

            BCVertexComponent position, normal, texCoord;
            for (int i = 0; i < numVertRows; i++)
            {
                for (int j = 0; j < numVertCols; j++)
                {
                    Vector3 pos = new Vector3(j * dx + upperLeftX, 0.0f, -i * dz + upperLeftZ);
                    
                    Matrix translation = Matrix.CreateTranslation ( center.X,center.Y,center.Z);
                    pos = Vector3.Transform( pos, translation );

                    position = BCVertexComponent.init(BCVertexUsage.POSITION, pos.X, pos.Y, pos.Z);
                    normal   = BCVertexComponent.init(BCVertexUsage.NORMAL, 0.0f, 1.0f, 0.0f);
                    // Both texture coordinates run from 0 to texScale across the plane, the first
                    // along rows and the second along columns, so a texScale of 2 repeats the
                    // texture twice.
                    texCoord = BCVertexComponent.init(BCVertexUsage.TEXTURE, texScale * i * dz / height, texScale * j * dx / width);

                    container.addVertex(position, normal, texCoord);
                }
            }

            indices = new BCIndexContainer(numIndices, numVertices);
            int iIndex = 0;
            for (int i = 0; i < numCellRows; i++)
            {
                for (int j = 0; j < numCellCols; j++)
                {
                    // i*numVertCols+j is the cell's upper-left vertex. The cell is cut along the
                    // diagonal from its upper-right corner (j+1) to its lower-left corner (next
                    // row), and both triangles share one winding; for the last cell of a 3x3 grid
                    // this gives 4,5,7 and 7,5,8.
                    indices[iIndex + 0] = i * numVertCols + j;
                    indices[iIndex + 1] = i * numVertCols + j + 1;
                    indices[iIndex + 2] = (i + 1) * numVertCols + j;

                    indices[iIndex + 3] = (i + 1) * numVertCols + j;
                    indices[iIndex + 4] = i * numVertCols + j + 1;
                    indices[iIndex + 5] = (i + 1) * numVertCols + j + 1;
                    
                    iIndex += 6;
                    
                }
            }
       
         }

        /// <summary>
        /// The given container is filled in place and shared with the returned mesh part.
        /// </summary>
        public BCMesh createPlane(int numVertCols, int numVertRows, float dx, float dz, Vector3 center, BCVertexContainer container, float texScale)
        {
            BCIndexContainer indices;
            createPlane( numVertCols, numVertRows, dx, dz, center, container, texScale, out indices);

            BCMesh mesh = new BCMesh();
            BCMeshPart myMeshPart = new BCMeshPart(mesh, container, indices);
            mesh.addPart(myMeshPart);
            return mesh;
        }
       
    }
}
