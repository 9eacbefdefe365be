/*
 * Draws one decimal digit. It keeps ten prebuilt text components for the characters "0" to "9",
 * all sharing the same font, colours and selection rates, and returns the texture of the selected
 * one.
 */
using SyveVel.Util.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Menu.Texture;

namespace SyveVel.Util.Menu.Texture
{
    public class BCTextureDigitComponent : BCTextureComponent
    {
        private int selectedDigit = 0;
        private BCTextureTextComponent[] digits;

        public BCTextureDigitComponent(GraphicsDevice device, SpriteFont font, 
            Color selectedColor, Color unselectedColor, 
            float selectionRate, float unselectionRate) : base(selectionRate, unselectionRate, selectedColor, unselectedColor)
        {
            this.digits = new BCTextureTextComponent[10];
            for (int i = 0; i < this.digits.Length; i++)
            {
                digits[i] = new BCTextureTextComponent(device, font, null, selectedColor, unselectedColor,
                    i.ToString(), selectionRate, unselectionRate);
            }
        }

        /// <summary>
        /// Must be 0 to 9. getTexture indexes the ten-entry array with it, so an out-of-range value
        /// throws there, not here.
        /// </summary>
        public void setDigit(int digit)
        {
            this.selectedDigit = digit;
        }

        public override Texture2D getTexture(float selectionStatus)
        {
            return digits[selectedDigit].getTexture(selectionStatus);
        }
    }
}
