/*
 * Builds a terrain mesh. It loads a list of byte heights through the content manager and creates a
 * flat grid of vertCols by vertRows vertices in the supplied vertex container. It then sets each
 * vertex's y to the average of the height samples within depth grid steps, adds the offset,
 * optionally passes the value through the height modifier, and scales it. Smooth normals are
 * computed last. Each stage is reported to BCTaskStateManager between addTask and
 * removeCurrentTask. The neighbourhood is gathered recursively through eight neighbour lookups
 * that return -1 off the grid.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using SyveVel.Util.FileSystem;
using SyveVel.Common.Index;
using SyveVel.Common.Vertex;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Util;
using SyveVel.Common.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Util.Procedural
{
    public class ProceduralHeightMapModeler
    {
        public BCMesh createHeightMap(GraphicsDevice device, string fileName, float dx, float dz,
            int vertCols, int vertRows, Vector3 center, float scale, float offset, float texScale, int depth,
            BCHeightModifier heightModifier, BCVertexContainer emptyContainer, ContentManager content)
        {
            BCHeightStore store = null;

            BCTaskStateManager.addTask("reading file data", 0.2f);
            store = content.Load<BCHeightStore>(fileName);
            BCTaskStateManager.removeCurrentTask();

            int heightCount = store.heights.Count;
            // A file with fewer samples than grid vertices yields null, e.g. a 100x100 grid needs
            // at least 10000 heights; the loading task is already closed at this point.
            if (vertRows * vertCols > heightCount)
            {
                return null;
            }
            BCTaskStateManager.addTask("creating plane", 0.2f);
            BCIndexContainer container;
            // createPlane fills emptyContainer with the grid vertices and hands back the index
            // container through the out parameter.
            ProceduralModelers.PLANE_MODELER.createPlane(vertCols, vertRows, dx, dz, center,
                emptyContainer, texScale, out container);
            BCTaskStateManager.removeCurrentTask();

            BCTaskStateManager.addTask("Asigning height to plane", 0.2f);
            // getAverage treats vertex i as a row-major grid index with vertCols vertices per row,
            // so its neighbours are found by index arithmetic.
            for (int i = 0; i < emptyContainer.getSize(); i++)
            {
                float[] data = emptyContainer.getVertexComponent(i, BCVertexUsage.POSITION);
                // Index 1 of the position component is the vertical coordinate.
                data[1] = getAverage(i, vertCols, vertRows, store.heights, depth);
                data[1] += offset;
                if (heightModifier != null)
                {
                    // The modifier receives the height and offset truncated to int, plus the
                    // scale; its result is still multiplied by scale on the next line.
                    data[1] = heightModifier.getHeight((int)(data[1]), (int)offset, scale);
                }
                data[1] = data[1] * scale;

                BCVertexComponent component = new BCVertexComponent();
                component.data = data;
                component.usage = BCVertexUsage.POSITION;
                emptyContainer.setVertexComponent(i, component);
                // Each vertex adds 100/size, so the loop reports 100 in total for this task.
                BCTaskStateManager.addCurrentProgress(100.0f/emptyContainer.getSize());
            }
            BCTaskStateManager.removeCurrentTask();

            BCMesh mesh = new BCMesh();
            BCMeshPart part = new BCMeshPart(mesh, emptyContainer, container);
            mesh.addPart(part);

            BCTaskStateManager.addTask("calculating plane normals", 0.2f);
            // The plane's normals were computed for a flat surface, so they are rebuilt after the
            // heights change.
            BCNormalProcessor.recreateNormalsSmooth(mesh, 0.0f);
            BCTaskStateManager.removeCurrentTask();
            return mesh;
        }
        private float getAverage(int pos, int colSize, int rowCount, List<byte> values, int depth)
        {
            List<int> positions = new List<int>();
            getAveragePositions(pos, colSize, rowCount, ref positions, depth);
            return getAverage(positions, values);
        }
        /// <summary>
        /// Positions at or beyond the sample count are skipped, and the sum is divided by the
        /// number of samples actually used.
        /// </summary>
        private float getAverage(List<int> positions, List<byte> values)
        {
            float av = 0.0f;
            int counter = 0;
            for (int i = 0; i < positions.Count; i++)
            {
                if (values.Count > positions[i])
                {
                    av += values[positions[i]];
                    counter++;
                }
            }
            return av / counter;
        }
        /// <summary>
        /// Filters the -1 off-grid marker and duplicates, so samples reached through overlapping
        /// neighbourhoods count once; Contains is a linear scan.
        /// </summary>
        private void addToResult(int pos, ref List<int> result)
        {
            if (pos != -1 && !result.Contains(pos))
            {
                result.Add(pos);
            }
        }
        /// <summary>
        /// Depth 1 collects the 3x3 block around pos and depth 2 the 5x5 block, with fewer at
        /// edges; each level recurses into all eight neighbours, so up to 8^depth calls per vertex.
        /// </summary>
        private void getAveragePositions(int pos, int colSize, int rowCount, ref List<int> result, int depth)
        {
            addToResult(pos, ref result);
            // The pos < 0 test stops recursion into the -1 returned for missing neighbours.
            if (depth <= 0 || pos < 0)
            {
                return;
            }

            // Example with colSize 4, rowCount 3, pos 5 (row 1, column 1): upper 0, 1, 2; sides 4,
            // 6; lower 8, 9, 10.
            int u00 = getUpperLeftPart(pos, colSize, rowCount);
            int u01 = getUpperCenterPart(pos, colSize, rowCount);
            int u02 = getUpperRightPart(pos, colSize, rowCount);

            int m00 = getCenterLeftPart(pos, colSize, rowCount);
            int m02 = getCenterRightPart(pos, colSize, rowCount);

            int l00 = getLowerLeftPart(pos, colSize, rowCount);
            int l01 = getLowerCenterPart(pos, colSize, rowCount);
            int l02 = getLowerRightPart(pos, colSize, rowCount);

            addToResult(u00, ref result);
            addToResult(u01, ref result);
            addToResult(u02, ref result);

            addToResult(m00, ref result);
            addToResult(m02, ref result);

            addToResult(l00, ref result);
            addToResult(l01, ref result);
            addToResult(l02, ref result);


            getAveragePositions(u00, colSize, rowCount, ref result, depth - 1);
            getAveragePositions(u01, colSize, rowCount, ref result, depth - 1);
            getAveragePositions(u02, colSize, rowCount, ref result, depth - 1);
            getAveragePositions(m00, colSize, rowCount, ref result, depth - 1);
            getAveragePositions(m02, colSize, rowCount, ref result, depth - 1);
            getAveragePositions(l00, colSize, rowCount, ref result, depth - 1);
            getAveragePositions(l01, colSize, rowCount, ref result, depth - 1);
            getAveragePositions(l02, colSize, rowCount, ref result, depth - 1);
        }
        private int validatePos(int pos, int colSize, int rowCount)
        {
            // Index 0 is the first vertex and counts like any other; -1 means off the grid.
            if (pos >= 0 && pos < colSize * rowCount)
            {
                return pos;
            }
            return -1;
        }
        private int getUpperLeftPart(int pos, int colSize, int rowCount)
        {
            // pos % colSize == 0 means the left column, which has no left neighbour. The pos >=
            // colSize test excludes the first row.
            if (pos % colSize != 0 && pos >= colSize)
            {
                return validatePos(pos - colSize - 1, colSize, rowCount);
            }
            return -1;
        }
        private int getUpperCenterPart(int pos, int colSize, int rowCount)
        {
            if (pos >= colSize)
            {
                return validatePos(pos - colSize, colSize, rowCount);
            }
            return -1;
        }
        /// <summary>
        /// pos % colSize == colSize - 1 marks the right column, which has no right neighbour.
        /// </summary>
        private int getUpperRightPart(int pos, int colSize, int rowCount)
        {
            if (pos % colSize != colSize - 1 && pos >= colSize)
            {
                return validatePos(pos - colSize + 1, colSize, rowCount);
            }
            return -1;
        }
        /// <summary>
        /// Left-column vertices have no left neighbour, so the previous index would wrap to the row
        /// above.
        /// </summary>
        private int getCenterLeftPart(int pos, int colSize, int rowCount)
        {
            if (pos % colSize != 0)
            {
                return validatePos(pos - 1, colSize, rowCount);
            }
            return -1;
        }
        /// <summary>
        /// Right-column vertices have no right neighbour, so the next index would wrap to the row
        /// below.
        /// </summary>
        private int getCenterRightPart(int pos, int colSize, int rowCount)
        {
            if (pos % colSize != colSize - 1)
            {
                return validatePos(pos + 1, colSize, rowCount);
            }
            return -1;
        }
        private int getLowerLeftPart(int pos, int colSize, int rowCount)
        {
            // colSize * (rowCount - 1) is the last row's start, which has no row below.
            if (pos % colSize != 0 && pos < colSize * (rowCount - 1))
            {
                return validatePos(pos + colSize - 1, colSize, rowCount);
            }
            return -1;
        }
        private int getLowerCenterPart(int pos, int colSize, int rowCount)
        {
            // Vertices in the last row have no row below.
            if (pos < colSize * (rowCount - 1))
            {
                return validatePos(pos + colSize, colSize, rowCount);
            }
            return -1;
        }
        private int getLowerRightPart(int pos, int colSize, int rowCount)
        {
            if (pos % colSize != colSize - 1 && pos < colSize * (rowCount - 1))
            {
                return validatePos(pos + colSize + 1, colSize, rowCount);
            }
            return -1;
        }
    }
}
