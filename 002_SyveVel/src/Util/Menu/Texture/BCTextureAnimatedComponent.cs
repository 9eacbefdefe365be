/*
 * Texture component that loads a numbered frame sequence when constructed and picks a frame by
 * selection status. Selecting plays the frames forward and unselecting plays them back.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Util.FileSystem;

namespace SyveVel.Util.Menu.Texture
{
    public class BCTextureAnimatedComponent : BCTextureComponent
    {
        private const int FILE_NAME_LENGTH = 4;

        private Texture2D[] animation;
        
        public BCTextureAnimatedComponent(float selectionRate, float unselectionRate, Color selectedColor, Color unselectedColor, 
            String animationDirectory, int frameCount)
            : base(selectionRate, unselectionRate, selectedColor, unselectedColor)
        {
            animation = new Texture2D[frameCount];

            for (int i = 0; i < frameCount; i++)
            {
                // Frames are numbered from 1 and zero-padded to four digits, so index 0 loads
                // "0001" and index 11 loads "0012"; numbers over four digits are used unpadded.
                String fileName = (i+1).ToString();
                while (fileName.Length < FILE_NAME_LENGTH)
                {
                    fileName = "0" + fileName;
                }

                animation[i] = BCFileSystem.instance.Load<Texture2D>(animationDirectory + "/" + fileName);
            }
        }
        public override Texture2D getTexture(float selectionStatus)
        {
            // The status scales the last index and truncates, e.g. 10 frames at 0.5 gives (int)(9
            // * 0.5) = 4 and 1.0 gives frame 9; the status must lie in [0, 1] to stay in range.
            return animation[(int)((animation.Length - 1) * selectionStatus)];
        }
    }
}
