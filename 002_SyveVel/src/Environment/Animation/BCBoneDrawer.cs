/*
 * Draws a bone hierarchy as lines, each from a bone's position to the average position of its
 * direct children, recursing through the whole tree. prepareForDrawing must run first, because
 * Draw uses the shared line drawer it creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Animation
{
    public class BCBoneDrawer
    {
        private static BCGraphicBone graphicBone;
        public static void prepareForDrawing(GraphicsDevice device, Color color)
        {
            graphicBone = new BCGraphicBone(device,color);
        }

        public static void Draw(BCBoneBase bone, GameTime time)
        {

            // A bone's position is the translation of its inverted offset matrix, found by
            // transforming the origin.
            Matrix offsetMatrix = Matrix.Invert(bone.offset);
            Vector3 pos = Vector3.Transform(new Vector3(0, 0, 0), offsetMatrix);
            Vector3 child = new Vector3(0, 0, 0);

            int count = 0;
            // With children at (0,2,0) and (2,0,0), the sum is (2,2,0) and the average below is
            // (1,1,0).
            for (int i = 0; i < bone.children.Count; i++, count++)
            {
                Matrix childOffset = Matrix.Invert(bone.children[i].offset);
                child += Vector3.Transform(new Vector3(0, 0, 0), childOffset);
            }
            // A leaf bone has no children to average, so it draws no line.
            child = Vector3.Multiply(child, 1f / count);
            if (count > 0)
                graphicBone.drawBone(pos, child, time);

            for (int i = 0; i < bone.children.Count; i++)
            {
                Draw(bone.children[i], time);
            }
        }
    }
}
