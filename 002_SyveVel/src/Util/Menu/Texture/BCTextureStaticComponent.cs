/*
 * Menu texture component that returns the single texture given at construction for every selection
 * status, passing rates and colours to the base class.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Menu.Texture {
    public class BCTextureStaticComponent : BCTextureComponent {
        private Texture2D texture;

        public BCTextureStaticComponent(Texture2D texture, float selectionRate, float unselectionRate, Color selectedColor, Color unselectedColor)
            : base(selectionRate, unselectionRate, selectedColor, unselectedColor) {
            this.texture = texture;
        }

        public override Texture2D getTexture(float selectionStatus) {
            return texture;
        }
    }
}
