/*
 * Lays out menu components in a fixed grid. addComponent fills cells in row-major order and
 * ignores anything added once the grid is full. layoutComponents gives each filled cell a (centre
 * X, centre Y, half width, half height) rectangle inside the parent rectangle, with row 0 at the
 * highest Y, and recurses into child containers. getRelativePreferedSize sizes every cell to the
 * largest child. clear empties the cells and restarts filling at the top-left cell.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyveVel.Util.Menu.Container.LayoutManager
{
    public abstract class BCLayoutManager
    {
        public abstract void clear();
        public abstract void addComponent(BCComponentData componentData);
        public abstract void layoutComponents(Viewport mainViewport, Vector4 relativeCoordinates);
        public abstract Vector2 getRelativePreferedSize(Viewport mainViewport);

        public virtual void update(GameTime gameTime)
        {

        }
    }

    public class BCGridLayoutManager : BCLayoutManager
    {
        private int rows;
        private int columns;
        private BCComponentData[][] layout;
        private int currentRow;
        private int currentColumn;

        public BCGridLayoutManager(int rows, int columns)
        {
            this.rows = rows;
            this.columns = columns;
            this.layout = new BCComponentData[rows][];

            for (int a=0; a<layout.Length; a++)
            {
                layout[a] = new BCComponentData[columns];
            }
        }

        public override void clear()
        {
            for (int a = 0; a < layout.Length; a++)
            {
                for (int b = 0; b < layout[a].Length; b++)
                {
                    layout[a][b] = null;
                }
            }

            currentRow = 0;
            currentColumn = 0;
        }

        public override void addComponent(BCComponentData componentData)
        {
            // Once currentRow reaches rows, later calls are dropped. For example, in a 2 by 3 grid
            // the seventh component is ignored.
            if ((currentRow < rows) && (currentColumn < columns))
            {
                layout[currentRow][currentColumn] = componentData;
                currentColumn++;

                // Wraps to the first column of the next row. For example, with columns 3, filling
                // column 2 moves the cursor to row 1, column 0.
                if (currentColumn >= columns)
                {
                    currentColumn = 0;
                    currentRow++;
                }
            }
        }

        public override void layoutComponents(Viewport mainViewport, Vector4 relativeCoordinates)
        {
            //We calculate the width of a rect of the grid
            float cellWidth = relativeCoordinates.Z / columns;
            float cellHeight = relativeCoordinates.W / rows;

            //Now we have to calculate the separation of the grid from the top-left margin
            Vector2 gridSeparator = Vector2.Zero;
            // gridColumns and gridRows end up as the number of whole two-cell steps between the
            // parent centre and the first cell, not counting the separator.
            int gridRows = rows;
            int gridColumns = columns;

            //Check if we can do a grid separation or not in X
            if ((columns > 1) && ((columns % 2) == 0))
            {
                gridSeparator.X = cellWidth;
                gridColumns -= 2;
            }
            else
            {
                gridColumns--;
            }

            //Check if we can do a grid separation in Y
            if ((rows > 1) && ((rows % 2) == 0))
            {
                gridSeparator.Y = cellHeight;
                gridRows -= 2;
            }
            else
            {
                // With an odd count a cell sits on the centre. For example, rows 3 gives gridRows
                // (3-1)/2 = 1, so the first row centre is Y + 2ch and the rows fall at Y+2ch, Y
                // and Y-2ch.
                gridRows--;
            }

            //We keep a half of the remaining "columns" and "rows" to get the basis to the separation.
            gridColumns = gridColumns / 2;
            gridRows = gridRows / 2;

            //Now we calculate the topLeft corner of the grid.
            Vector2 center = new Vector2(relativeCoordinates.X - gridSeparator.X - (gridColumns * cellWidth) * 2, relativeCoordinates.Y + gridSeparator.Y + (gridRows * cellHeight) * 2);

            //We process every "cell" to get its local relative coordinates
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    if (layout[row][column] != null)
                    {
                        layout[row][column].relativeCoordinates = new Vector4(center.X + column * cellWidth * 2.0f, center.Y - row * cellHeight * 2.0f, cellWidth, cellHeight);

                        // A nested container is laid out inside its own cell rectangle, so the
                        // positions of deeper components depend on this cell being computed first.
                        if (layout[row][column].component is BCContainer)
                        {
                            ((BCContainer)(layout[row][column].component)).layoutComponents(mainViewport, layout[row][column].relativeCoordinates);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the largest child width and the largest child height separately, then multiplies
        /// by the grid size. For example, children of 0.2 by 0.1 and 0.1 by 0.3 in a 2 by 2 grid
        /// give (0.4, 0.6). An empty grid gives zero.
        /// </summary>
        public override Vector2 getRelativePreferedSize(Viewport mainViewport)
        {
            Vector2 maxSize = Vector2.Zero;

            for (int row = 0; row < layout.Length; row++)
            {
                for (int column = 0; column < layout[row].Length; column++)
                {
                    if (layout[row][column] != null)
                    {
                        Vector2 tmpSize = layout[row][column].component.getRelativePreferredSize(mainViewport);

                        if (tmpSize.X > maxSize.X)
                        {
                            maxSize.X = tmpSize.X;
                        }

                        if (tmpSize.Y > maxSize.Y)
                        {
                            maxSize.Y = tmpSize.Y;
                        }
                    }
                }
            }

            return new Vector2(maxSize.X * columns, maxSize.Y * rows);
        }
    }
}
