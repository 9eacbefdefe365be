/*
 * Callback that receives a Texture2D along with an untyped extraInfo object.
 */
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SyveVel.Util.Menu.Texture
{
    public interface BCTextureReadyListener
    {
        void onTextureReady(Object extraInfo, Texture2D texture);
    }
}
