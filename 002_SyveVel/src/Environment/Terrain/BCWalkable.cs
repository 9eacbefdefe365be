/*
 * Height query that takes the position by ref, so an implementation may rewrite it, and returns a
 * bool.
 */
using Microsoft.Xna.Framework;
using System;

namespace SyveVel.Environment.Terrain
{
    public interface BCWalkable
    {
        bool getHeight(ref Vector3 position);
    }
}
