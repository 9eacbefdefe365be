using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Effects
{
    /// <summary>
    /// Compiled effect bytecode keyed by name, sharing one pool so shared parameters are common to
    /// all effects built from it.
    /// </summary>
    public class BCEffectStore
    {
        public EffectPool storePool = new EffectPool();
        public Dictionary<String, byte[]> store = new Dictionary<String, byte[]>();

        public void add(String effectName, byte[] code)
        {
            // The first code stored for a name is kept; later adds with the same name are ignored.
            if (!store.ContainsKey(effectName)) {
                store.Add(effectName, code);
            }
        }
        /***
         *  where to put the compiled effects for easier access in the future
         */
    }
}
