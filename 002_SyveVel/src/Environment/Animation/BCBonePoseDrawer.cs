using System;
using System.Linq;
using SyveVel.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Animation
{
    /// <summary>
    /// Debugging tool that allows you to visualize bone poses. Bones are
    /// drawn as lines on the screen.
    /// </summary>
    public class BCBonePoseDrawer
    {
        /// <summary>
        /// Shared by every caller, so all bones drawn after one prepareForDrawing call use the same
        /// color; Draw fails on a null reference if prepareForDrawing was never called.
        /// </summary>
        private static BCGraphicBone graphicBone;

        /// <summary>
        /// Every call to the BCBonePoseDrawer will draw bones with a specific color.
        /// Before making any calls to the BCBonePoseDrawer, call prepareForDrawing()
        /// and supply it a Color object to use as the color for drawing.
        /// </summary>
        /// <param name="device">The XNA GraphicsDevice to be used for drawing.</param>
        /// <param name="color">The XNA Color object to use for bones.</param>
        public static void prepareForDrawing(GraphicsDevice device, Color color)
        {
            graphicBone = new BCGraphicBone(device, color);
        }

        /// <summary>
        /// Draw the bones contained in the specified bone pose.
        /// </summary>
        /// <param name="pose">BCBonePose object containing the bone matrices to draw.</param>
        /// <param name="time">XNA GameTime, passed in to Draw(). Provides a sense of time.</param>
        public static void Draw(BCBoneBase bone, BCBonePose pose, GameTime time, Matrix toRoot)
        {
            
            // Leaf bones draw nothing, since each line runs from a bone toward the average of its
            // children.
            if (bone.children != null && bone.children.Count > 0)
            {
                Vector3 start = BCMathUtil.extractPosition(toRoot);
                Vector3 end = new Vector3(0f, 0f, 0f);
                for (int i = 0; i < bone.children.Count; i++)
                {
                    // Sums the pose positions of the children.
                    end += BCMathUtil.extractPosition(pose.getPoseMatices()[bone.children[i].index]);
                }
                // Averages the summed positions; with two children whose positions are (2,0,0) and
                // (4,0,0) the end point would be (3,0,0).
                end = Vector3.Multiply(end, 1.0f / bone.children.Count);
                graphicBone.drawBone(start, end, time);
                for (int i = 0; i < bone.children.Count; i++)
                {
                    // Each child's line starts at its own pose position.
                    Draw(bone.children[i], pose, time, pose.getPoseMatices()[bone.children[i].index]);
                }
            }
        }
    }
}
