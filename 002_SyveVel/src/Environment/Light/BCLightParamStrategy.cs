/*
 * Supplies a light's vector as a Vector3 and its spot direction as a Vector4.
 */
using Microsoft.Xna.Framework;
using System;

namespace SyveVel.Environment.Light
{
    public interface BCLightParamStrategy
    {
        Vector3 getLightVector();
        Vector4 getSpotDir();
    }
}
