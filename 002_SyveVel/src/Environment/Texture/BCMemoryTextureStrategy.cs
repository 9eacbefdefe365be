/*
 * Keeps a Texture2D for the texture strategy. The texture is either loaded through a
 * ContentManager by asset name, in which case the name is remembered, or wrapped as given. A scale
 * is stored alongside it and starts at Vector2.One.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyveVel.Environment.Texture
{
    /// <summary>
    /// Implementation of the texture strategy that stores a texture in memory.
    /// </summary>
    public class BCMemoryTextureStrategy : BCTextureStrategy
    {
        public Texture2D texture;
        private string fileName;
        private Vector2 scale = Vector2.One;

        public BCMemoryTextureStrategy(string fileName, ContentManager content)
        {
            texture = content.Load<Texture2D>(fileName);
            this.fileName = fileName;
        }

        /// <summary>
        /// With this constructor fileName is never set, so getFileName returns null.
        /// </summary>
        public BCMemoryTextureStrategy(Texture2D texture)
        {
            this.texture = texture;
        }

        public Texture2D getTexture()
        {
            return texture;
        }

        public string getFileName()
        {
            return fileName;
        }

        /// <summary>
        /// The scale is only stored here; nothing in this class applies it to the texture.
        /// </summary>
        public void setScale(Vector2 scale)
        {
            this.scale = scale;
        }

        public Vector2 getScale()
        {
            return scale;
        }
    }
}
