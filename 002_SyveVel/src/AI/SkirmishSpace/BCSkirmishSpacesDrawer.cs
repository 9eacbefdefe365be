/*
 * Draws every registered skirmish space from directly above in one pass. draw asks each space to
 * prepare itself and report its bounds, and merges those bounds into one box. It then builds an
 * orthographic projection sized to that box and a top-down view over its center. It puts both
 * matrices in global matrix slots 2 (projection) and 1 (view) while the spaces draw, then restores
 * the previous values.
 */
#region using directives

using System.Collections.Generic;
using SyveVel.Util;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Util.GlobalInfo;
using SyveVel.Common;

#endregion

namespace SyveVel.AI.SkirmishSpace
{
    public class BCSkirmishSpacesDrawer
    {
        #region Fields
        /// <summary>
        /// Keyed by space name. In each pair, a is the space and b is its bounding drawer, which
        /// may be null.
        /// </summary>
        private Dictionary<string, BCPair<BCSkirmishSpace, BCSkirmishSpaceBoundingDrawer>>
            spaces = new Dictionary<string, BCPair<BCSkirmishSpace, BCSkirmishSpaceBoundingDrawer>>();

        // information about the orthographic matrix
        public Matrix orthographic;
        /// <summary>
        /// The top-down view from the most recent draw; it keeps its value after the global slots
        /// are restored.
        /// </summary>
        public Matrix lookDown;
        #endregion

        #region Methods
        public void addSkirmishSpace(BCSkirmishSpace skirmishSpace,
            BCSkirmishSpaceBoundingDrawer skirmishSpaceBounding)
        {
            // A name that is already present is ignored, so the first space added under that name
            // stays.
            if (!spaces.ContainsKey(skirmishSpace.getName()))
            {
                spaces.Add(skirmishSpace.getName(), 
                    new BCPair<BCSkirmishSpace, BCSkirmishSpaceBoundingDrawer>(
                    skirmishSpace, skirmishSpaceBounding));
            }
        }

        public void removeSkirmishSpace(string name)
        {
            spaces.Remove(name);
        }

        public void draw(GraphicsDevice device, GameTime time,
            float offset, float agentForceModulator)
        {
            // find the front-top-right location
            // find the back-bottom-left location
            Vector3 min = new Vector3(float.PositiveInfinity,
                float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity,
                float.NegativeInfinity, float.NegativeInfinity);

            foreach (BCPair<BCSkirmishSpace, BCSkirmishSpaceBoundingDrawer> space in spaces.Values)
            {
                Vector3 curMin, curMax;
                // Each space reports its own bounds here, and min and max widen per axis to
                // enclose them all.
                space.a.prepareForDrawing(out curMin, out curMax);

                if (curMin.X < min.X)
                {
                    min.X = curMin.X;
                }
                if (curMin.Y < min.Y)
                {
                    min.Y = curMin.Y;
                }
                if (curMin.Z < min.Z)
                {
                    min.Z = curMin.Z;
                }

                if (curMax.X > max.X)
                {
                    max.X = curMax.X;
                }
                if (curMax.Y > max.Y)
                {
                    max.Y = curMax.Y;
                }
                if (curMax.Z > max.Z)
                {
                    max.Z = curMax.Z;
                }
            }

            // calculate the width of the region
            float width = max.X - min.X + offset;

            // calculate the height of the region
            float height = max.Z - min.Z + offset;

            // calculate the ratio
            float ratio = width / height;

            // calculate the proper dimensions (maintainning the aspect ratio)
            {
            Viewport view;
            view = device.Viewport;
            int screenWidth = view.Width;
            int screenHeight = device.Viewport.Height;
            float screenRatio = (float)screenWidth / (float)screenHeight;

            float projWidth, projHeight;
            // width and height are the X and Z extents plus offset. The side that is relatively
            // larger than the screen's is kept, and the other side is stretched to the screen's
            // aspect ratio. Example: a 200 by 100 region on an 800 by 600 screen has ratio 2,
            // which is above 1.33, so the projection is 200 by 150.
            if (ratio > screenRatio)
            {
                projWidth = width;
                projHeight = (float)screenHeight * width / screenWidth;
            }
            else
            {
                projHeight = height;
                projWidth = screenWidth * height / screenHeight;
            }

            Vector3 middle = (max + min) / 2f;

            // The current view and projection are saved so they can be put back after the pass.
            Matrix viewMatrix = BCGlobalInfo.instance.getMatrix(1);
            Matrix projMatrix = BCGlobalInfo.instance.getMatrix(2);
            orthographic = Matrix.CreateOrthographic(projWidth, projHeight, -1000, 1000);
            // The eye sits over the center of the merged bounds at height 0.5 and looks down.
            lookDown = BCMathUtil.getViewMatrix(
                Vector3.Right, Vector3.Forward, Vector3.Down, 
                new Vector3(middle.X, 0.5f, middle.Z));
            BCGlobalInfo.instance.setMatrix(2, orthographic);
            BCGlobalInfo.instance.setMatrix(1, lookDown);

            foreach (BCPair<BCSkirmishSpace, BCSkirmishSpaceBoundingDrawer> space in spaces.Values)
            {
                if (space.b != null)
                {
                    // A space's outline is drawn in light gray before the space itself, and only
                    // when it has a drawer.
                    space.b.draw(device, time, Color.LightGray);
                }
                space.a.draw(device, time, agentForceModulator);
            }

            BCGlobalInfo.instance.setMatrix(2, projMatrix);
            BCGlobalInfo.instance.setMatrix(1, viewMatrix);
            }
        }
        #endregion
    }
}
