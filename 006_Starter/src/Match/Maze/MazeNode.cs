/*
 * One cell of a 3D grid maze, placed at a world position and linked to neighbours through a graph.
 * initMeshes checks the six grid neighbours for graph edges and picks, per face, either a
 * connecting piece or a cap from a named part dictionary. It adds the parts' vertex and index
 * counts to running totals the caller uses to size buffers. addMeshVertices then copies those
 * parts, shifted to the node's position, into shared vertex and index containers, while draw
 * renders the six parts on their own under a translation. Parts are kept in the fixed face order
 * +X, −X, +Y, −Y, +Z, −Z.
 */
using SyveVel.Common;
using SyveVel.Common.Index;
using SyveVel.Common.Vertex;
using SyveVel.Effects;
using SyveVel.Environment.Mesh;
using SyveVel.Util;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util.Sort.Graph;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Starter.Match.Maze
{
    public class MazeNode : BCNode
    {
        public Vector3 position;
        private Matrix transform;
        /// <summary>
        /// Grid coordinates x, y, z, used to find neighbours in nodeMaze.
        /// </summary>
        private int[] indexInMaze = new int[3];

        private BCMeshPart[] parts = new BCMeshPart[6];

        public MazeNode(Vector3 position, int mazeIndex_X, int mazeIndex_Y, int mazeIndex_Z)
        {
            this.position = position;
            transform = Matrix.CreateTranslation(position);
            indexInMaze[0] = mazeIndex_X;
            indexInMaze[1] = mazeIndex_Y;
            indexInMaze[2] = mazeIndex_Z;
        }

        public void initMeshes(Dictionary<string, BCMeshPart> partsDictionary, int myNodeId, BCGraph<MazeNode, float> mazeGraph, BCGraphNode<MazeNode, float>[][][] nodeMaze,
            int xSize, int ySize, int zSize, ref int meshVertexSize, ref int meshIndexSize)
        {
            int x = indexInMaze[0];
            int y = indexInMaze[1];
            int z = indexInMaze[2];

            bool[] connections = new bool[6];

            // Each test below checks the grid bound first, and && skips the array access for
            // out-of-range neighbours, so a node at x = 0 always gets the −X cap.
            BCGraphNode<MazeNode, float> start = mazeGraph.getNode(myNodeId);
            //X+
            if (x + 1 < xSize && hasConnection(start, nodeMaze[x + 1][y][z]))
                connections[0] = true;

            //X-
            if (x - 1 > -1 && hasConnection(start, nodeMaze[x - 1][y][z]))
                connections[1] = true;

            //Y+
            if (y + 1 < ySize && hasConnection(start, nodeMaze[x][y + 1][z]))
                connections[2] = true;

            //Y-
            if (y - 1 > -1 && hasConnection(start, nodeMaze[x][y - 1][z]))
                connections[3] = true;

            //Z+
            if (z + 1 < zSize && hasConnection(start, nodeMaze[x][y][z + 1]))
                connections[4] = true;

            //Z-
            if (z - 1 > -1 && hasConnection(start, nodeMaze[x][y][z - 1]))
                connections[5] = true;

            initMeshes(partsDictionary, connections[0], connections[1], connections[2], connections[3], connections[4], connections[5],
                ref meshVertexSize, ref meshIndexSize);
        }

        private bool hasConnection(BCGraphNode<MazeNode, float> node_a, BCGraphNode<MazeNode, float> node_b)
        {
            // The iterator comes from a pool on the node and is pushed back on both the found and
            // not-found paths.
            BCPooledListIterator<BCGraphEdge<float>> iter = node_a.popEdgeIterator();
            while (!iter.hasEnded())
            {
                // Edge direction does not matter; matching either endpoint counts as a connection.
                if (iter.getValue().getSource() == node_b.getId() || iter.getValue().getDestination() == node_b.getId())
                {
                    node_a.pushEdgeIterator(iter);
                    return true; //Has Connection
                }
                iter.next();
            }
            node_a.pushEdgeIterator(iter);
            return false; //No Connection
        }

        private void initMeshes(Dictionary<string, BCMeshPart> partsDictionary,
            bool pX, bool nX, bool pY, bool nY, bool pZ, bool nZ, ref int meshVertexSize, ref int meshIndexSize)
        {
            if (pX)
            {
                parts[0] = partsDictionary.getValues("connect_pX");
            }
            else
            {
                parts[0] = partsDictionary.getValues("cap_pX");
            }

            if (nX)
            {
                parts[1] = partsDictionary.getValues("connect_nX");
            }
            else
            {
                parts[1] = partsDictionary.getValues("cap_nX");
            }

            if (pY)
            {
                parts[2] = partsDictionary.getValues("connect_pY");
            }
            else
            {
                parts[2] = partsDictionary.getValues("cap_pY");
            }

            if (nY)
            {
                parts[3] = partsDictionary.getValues("connect_nY");
            }
            else
            {
                parts[3] = partsDictionary.getValues("cap_nY");
            }

            if (pZ)
            {
                parts[4] = partsDictionary.getValues("connect_pZ");
            }
            else
            {
                parts[4] = partsDictionary.getValues("cap_pZ");
            }

            if (nZ)
            {
                parts[5] = partsDictionary.getValues("connect_nZ");
            }
            else
            {
                parts[5] = partsDictionary.getValues("cap_nZ");
            }

            // The totals are passed by ref and accumulate across every node the caller processes,
            // starting from the caller's initial values.
            for (int i = 0; i < parts.Length; i++)
            {
                meshVertexSize += parts[i].vertices.getSize();
                meshIndexSize += parts[i].indices.Length;
            }
        }

        /// <summary>
        /// indexOffset is the number of vertices already written and serves as the base for this
        /// node's indices. indexCount is the next free slot in indexContainer. Both carry over
        /// between nodes.
        /// </summary>
        public void addMeshVertices(BCVertexContainer vertexContainer, BCIndexContainer indexContainer, ref int indexOffset, ref int indexCount)
        {
            int v_count = 0;
            int i_count = 0;

            for (int i = 0; i < parts.Length; i++)
            {
                for (int v = 0; v < parts[i].vertices.getSize(); v++)
                {
                    BCVertexComponent[] vertex = parts[i].vertices.getVertex(v);

                    for (int j = 0; j < vertex.Length; j++)
                    {
                        // Only the first POSITION component is shifted by the node position, which
                        // bakes the translation into the shared mesh.
                        if (vertex[j].usage == BCVertexUsage.POSITION)
                        {
                            vertex[j].data[0] += position.X;
                            vertex[j].data[1] += position.Y;
                            vertex[j].data[2] += position.Z;
                            break;
                        }
                    }

                    vertexContainer.addVertex(vertex);

                    v_count++;
                }

                for (int j = 0; j < parts[i].indices.Length; j++)
                {
                    // Local indices are rebased by indexOffset. If part 0 has 4 vertices and 6
                    // indices and both counters start at 0, it fills slots 0–5, and the next
                    // part's index 0 becomes vertex 4 at slot 6.
                    indexContainer[j + indexCount] = parts[i].indices[j] + indexOffset;

                    i_count++;
                }

                indexOffset += v_count;
                indexCount += i_count;
                v_count = 0;
                i_count = 0;
            }
        }

        public void draw(GameTime gameTime, BCEffect effect)
        {
            // Sets global matrix slot 0 to this node's translation before the effect is fed.
            BCGlobalInfo.instance.setMatrix(0, transform);

            // Effect parameters are fed from the first part only and committed once before all six
            // parts draw in each pass.
            effect.updateFeed(parts[0]);

            effect.getEffect().CommitChanges();
            effect.getEffect().Begin();

            EffectPassCollection passes = effect.getEffect().CurrentTechnique.Passes;
            for (int pass = 0; pass < passes.Count; pass++)
            {
                passes[pass].Begin();

                for (int i = 0; i < parts.Length; i++)
                    parts[i].noEffectDraw(gameTime);

                passes[pass].End();
            }

            effect.getEffect().End();
        }

        public Matrix getTransform()
        {
            return transform;
        }
    }
}
