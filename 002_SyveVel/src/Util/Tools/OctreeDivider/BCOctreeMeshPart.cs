/*
 * Collects the triangles that fall in one octree leaf as an indexed list with merged vertices.
 * addFace looks up each corner among the stored vertices, matching positions within a squared
 * distance of 0.01 and components within 0.01 per value. It reuses the index of a match or appends
 * the corner as a new vertex. createPart turns the collected data into a BCMeshPart with an
 * identity transform, or returns null when nothing was added.
 */
using System.Collections.Generic;
using System.Linq;
using SyveVel.Environment.Mesh;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework;
using SyveVel.Common.Index;
using SyveVel.Environment.Texture;
using SyveVel.Effects;

namespace SyveVel.Util.Tools.OctreeDivider
{
    public class BCOctreeMeshPart
    {
        public List<int> indices = new List<int>();
        public List<Vector3> vertices = new List<Vector3>();
        public List<BCVertexComponent[]> vertexComponents = new List<BCVertexComponent[]>();

        /// <summary>
        /// Compares the two sets slot by slot in set1's order: each usage must be equal and each
        /// data value within 0.01. It reads set2 at every index of set1, so set2 must be at least
        /// as long as set1. Extra trailing entries in set2 are not checked.
        /// </summary>
        private bool areTheSame(BCVertexComponent[] set1, BCVertexComponent[] set2)
        {
            for (int i = 0; i < set1.Length; i++)
            {
                if (set1[i].usage.Equals(set2[i].usage))
                {
                    for (int j = 0; j < set1[i].data.Length; j++)
                    {
                        if (System.Math.Abs(set1[i].data[j] - set2[i].data[j]) > 0.01f)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        
        public void addFace(Vector3 v1, BCVertexComponent[] v1c, Vector3 v2, BCVertexComponent[] v2c, Vector3 v3, BCVertexComponent[] v3c)
        {
            int vv1 = -1;
            int vv2 = -1;
            int vv3 = -1;

            // The whole list is scanned without stopping early, so when several stored vertices
            // match, the highest index wins. A squared distance under 0.01 means positions less
            // than 0.1 apart.
            for(int a=0; a<vertices.Count; a++)
            {
                if (Vector3.DistanceSquared(vertices[a], v1) < 0.01f && areTheSame(vertexComponents[a], v1c))
                {
                    vv1 = a;
                }

                if (Vector3.DistanceSquared(vertices[a], v2) < 0.01f && areTheSame(vertexComponents[a], v2c))
                {
                    vv2 = a;
                }

                if (Vector3.DistanceSquared(vertices[a], v3) < 0.01f && areTheSame(vertexComponents[a], v3c))
                {
                    vv3 = a;
                }
            }

            // Matching runs before any corner is appended, so two identical new corners in the
            // same face are each appended as separate vertices.
            if (vv1 == -1)
            {
                vv1 = vertices.Count;
                vertices.Add(v1);
                vertexComponents.Add(v1c);
            }

            if (vv2 == -1)
            {
                vv2 = vertices.Count;
                vertices.Add(v2);
                vertexComponents.Add(v2c);
            }

            if (vv3 == -1)
            {
                vv3 = vertices.Count;
                vertices.Add(v3);
                vertexComponents.Add(v3c);
            }

            // Indices are added in the order v1, v2, v3, so the triangle keeps its original
            // winding.
            indices.Add(vv1);
            indices.Add(vv2);
            indices.Add(vv3);
        } 

        public BCMeshPart createPart(BCMesh parent, BCVertexContainer container, string texturesDescription, BCEffect effect, BCMaterialBase material, Dictionary<string, BCTextureStrategy> strategies)
        {
            if(vertices.Count == 0)
            {
                return null;
            }

            // The container is reset to exactly the number of collected vertices before filling.
            // The addition order matches the indices stored by addFace.
            container.init(vertexComponents.Count);
            
            foreach (BCVertexComponent[] component in vertexComponents)
            {
                container.addVertex(component);
            }

            BCIndexContainer indexContainer = new BCIndexContainer(indices.Count, vertexComponents.Count);

            for (int a = 0; a < indices.Count; a++)
            {
                indexContainer[a] = indices[a];
            }

            BCMeshPart part = new BCMeshPart(parent, container, indexContainer);
            part.effect = effect;
            // The part gets an identity transform, so the vertex data copied into it is used as
            // given.
            part.localTransform = Matrix.Identity;
            part.material = material;
            
            part.strategies = strategies;
            part.texturesDescription = texturesDescription;

            return part;
        }
    }
}
