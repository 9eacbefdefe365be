/*
 * Maps a depth format name to the matching XNA DepthFormat by exact, case-sensitive comparison
 * with the enum member names, and throws for anything else. For example, "Depth24Stencil8" gives
 * DepthFormat.Depth24Stencil8, while "depth24" throws.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

namespace Insulin.Scene.Util
{
    public class INDepthFormatResolver
    {
        //Resolve depth format by string
        public static DepthFormat resolveFormat(string format)
        {
            // A null name throws NullReferenceException here, because Equals is called on it.
            if (format.Equals("Depth15Stencil1"))
            {
                return DepthFormat.Depth15Stencil1;
            }
            else if (format.Equals("Depth16"))
            {
                return DepthFormat.Depth16;
            }
            else if (format.Equals("Depth24"))
            {
                return DepthFormat.Depth24;
            }
            else if (format.Equals("Depth24Stencil4"))
            {
                return DepthFormat.Depth24Stencil4;
            }
            else if (format.Equals("Depth24Stencil8"))
            {
                return DepthFormat.Depth24Stencil8;
            }
            else if (format.Equals("Depth24Stencil8Single"))
            {
                return DepthFormat.Depth24Stencil8Single;
            }
            else if (format.Equals("Depth32"))
            {
                return DepthFormat.Depth32;
            }
            else if (format.Equals("Unknown"))
            {
                // "Unknown" is an accepted name that returns the Unknown member; it does not lead
                // to the exception below.
                return DepthFormat.Unknown;
            }
            else
            {
                // The message includes the rejected name.
                throw new Exception("unknown depth format: " + format);
            }
        }
    }
}
