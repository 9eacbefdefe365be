/*
 * Adds a dictionary lookup that returns the stored value, or the default value of T (null for
 * reference types) when the key is absent, instead of throwing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util
{
    public static class BCGeneralUtil
    {
        public static T getValues<T>(this Dictionary<String,T> dictionary, String key)
        {
            T result;
            dictionary.TryGetValue(key, out result);
            return result;
            
        }
    }
}
