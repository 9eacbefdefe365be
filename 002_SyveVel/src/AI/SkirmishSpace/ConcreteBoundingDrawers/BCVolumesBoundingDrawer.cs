/*
 * Keeps a list of drawable bounding volumes and draws them in the order they were added, preparing
 * each with the same device and color before its Draw call.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SyveVel.Common.Bounding;

namespace SyveVel.AI.SkirmishSpace.ConcreteBoundingDrawers
{
    public class BCVolumesBoundingDrawer : BCSkirmishSpaceBoundingDrawer
    {
        List<BCDrawableBounding> boundings = new List<BCDrawableBounding>();

        public void addBounding(BCDrawableBounding bounding)
        {
            boundings.Add(bounding);
        }

        public void draw(GraphicsDevice device, GameTime gameTime, Color color)
        {
            for (int i = 0; i < boundings.Count; ++i )
            {
                // Preparing right before Draw hands every bounding the device and color of this
                // call.
                boundings[i].prepareForDrawing(device, color);
                boundings[i].Draw(gameTime);
            }
        }
    }
}
