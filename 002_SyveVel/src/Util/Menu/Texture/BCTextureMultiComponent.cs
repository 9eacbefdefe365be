/*
 * Menu texture component that keeps named textures loaded from files and shows whichever one
 * setCurrentTexture last picked, whatever the selection status. Until a texture is picked,
 * getTexture returns null.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SyveVel.Util.FileSystem;

namespace SyveVel.Util.Menu.Texture {
    public class BCTextureMultiComponent : BCTextureComponent {
        private string currentTextureName;
        private Texture2D currentTexture;
        private Dictionary<string, Texture2D> textures = new Dictionary<string,Texture2D>();

        public BCTextureMultiComponent(float selectionRate, float unselectionRate, Color selectedColor, Color unselectedColor)
            : base(selectionRate, unselectionRate, selectedColor, unselectedColor) {
        }

        public void setCurrentTexture(string name) {
            this.currentTextureName = name;
            this.currentTexture = BCGeneralUtil.getValues(textures, name);
        }

        public string getCurrentTexture() {
            return currentTextureName;
        }

        /// <summary>
        /// Dictionary.Add throws on a name already added, so each name can be loaded only once.
        /// </summary>
        public void addTexture(string name, string file) {
            textures.Add(name, BCFileSystem.instance.Load<Texture2D>(file));
        }

        public override Texture2D getTexture(float selectionStatus) {
            return currentTexture;
        }
    }
}
