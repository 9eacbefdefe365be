/*
 * Picks a random cube-map background from a fixed list of asset paths and caches each texture
 * after its first load, so a later pick of the same index reuses it. The single instance is
 * created by init, which must run before instane is used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System;

using SyveVel.Util.FileSystem;

namespace Starter
{
    public class BackgroundManager
    {
        /// <summary>
        /// Asset paths handed to the file-system loader; the array length sets both the range of
        /// random picks and the size of the cache.
        /// </summary>
        private String[] environments = {
                                            "Content/gameAssets/backgrounds/art",
                                            "Content/gameAssets/backgrounds/bokeh",
                                            "Content/gameAssets/backgrounds/breeze",
                                            "Content/gameAssets/backgrounds/flowers",
                                            "Content/gameAssets/backgrounds/polka",
                                            "Content/gameAssets/backgrounds/stars",
                                            "Content/gameAssets/backgrounds/tiles",
                                            "Content/gameAssets/backgrounds/truchet",
                                            "Content/gameAssets/backgrounds/zebra",
                                            "Content/gameAssets/backgrounds/zigzag"
                                        };
        /// <summary>
        /// Cache that runs alongside environments: slot i holds the texture for environments[i]
        /// once loaded, and null until then.
        /// </summary>
        private TextureCube[] loadedEnvironments;

        public static BackgroundManager instane;

        public static void init()
        {
            instane = new BackgroundManager();
        }

        private BackgroundManager()
        {
        }

        public TextureCube getBackground()
        {
            // The cache array is created on the first call, so nothing is loaded until a
            // background is requested.
            if (loadedEnvironments == null)
            {
                loadedEnvironments = new TextureCube[environments.Length];
            }

            Random r = new Random();
            // Next(Length) returns 0 to Length-1, which is 0 to 9 for the ten paths, so pos always
            // indexes both arrays.
            int pos = r.Next(environments.Length);

            // Only the chosen slot is loaded; the other slots stay null until they are picked.
            if (loadedEnvironments[pos] == null)
            {
                loadedEnvironments[pos] = BCFileSystem.instance.Load<TextureCube>(environments[pos]);
            }

            return loadedEnvironments[pos];
        }
    }
}
