/*
 * Supplies a Texture2D and its file name, along with a Vector2 scale that can be set and read
 * back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SyveVel.Environment.Texture
{
    public interface BCTextureStrategy
    {
        Texture2D getTexture();
        void setScale(Vector2 scale);
        Vector2 getScale();
        string getFileName();
    }
}
