/*
 * Displays an integer as a fixed number of digit components in one grid row, padded with leading
 * zeros. Its preferred size is the font's width of "0" times the column count, by the glyph
 * height, as a fraction of the viewport.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Menu.Texture;

namespace SyveVel.Util.Menu.Texture
{
    public class BCTextureNumberComponent : BCContainer
    {
        private Vector2 size;
        private BCTextureDigitComponent[] digits;
        private int value;

        public BCTextureNumberComponent(GraphicsDevice device, SpriteFont font, int maxColumns,
            float selectionRate, float unselectionRate,
            Color selectedColor, Color unselectedColor) : base(new BCGridLayoutManager(1, maxColumns))
        {
            this.size = font.MeasureString("0");
            this.size.X *= maxColumns;
            this.digits = new BCTextureDigitComponent[maxColumns];
            for (int i = 0; i < maxColumns; i++)
            {
                this.digits[i] = new BCTextureDigitComponent(device, font, selectedColor, unselectedColor,
                    selectionRate, unselectionRate);
                this.addComponent(this.digits[i]);
            }
        }

        public void setValue(int value)
        {
            this.value = value;
            // Fills from the rightmost column, taking value - value / 10 * 10 as the last digit.
            // Example: 42 in four columns shows 0042, and 12345 shows 2345 because higher digits
            // are dropped. A negative value gives negative digits, which the digit components
            // cannot index.
            for (int i = this.digits.Length - 1; i >= 0; i--)
            {
                this.digits[i].setDigit(value - value / 10 * 10);
                value = value / 10;
            }
        }      

        public override Vector2 getRelativePreferredSize(Viewport mainViewport)
        {
            return new Vector2(this.size.X / mainViewport.Width, this.size.Y / mainViewport.Height);
        }

        public int getValue()
        {
            return this.value;
        }

    }
}
