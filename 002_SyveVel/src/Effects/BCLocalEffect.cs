/*
 * Wraps an XNA Effect built from compiled bytes held in the global effect store. It keeps an
 * ordered list of feeders that set the effect's parameters, and 64 slots where feeders cache
 * per-effect data. When the bytes are missing, loading marks the global info as gathering effect
 * descriptors, records the store key in its exception text and leaves the effect null. getEffect
 * then asks the global info to validate that exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util;

namespace SyveVel.Effects
{
    /**
     * A wrapping effect. Not so strongly recommended to use. Has some minor problems of loading and usage. It is better to
     * use the general effect because of its availability to cache and system control.
     * 
     * @see BCEffect
     */
    public class BCLocalEffect: BCEffect
    {
        protected BCPooledLinkedList<BCEffectFeeder> feeders = new BCPooledLinkedList<BCEffectFeeder>(20);

        List<Object> parameterHolders;

        protected Effect effect;

        /// <summary>
        /// Fills 64 null slots so feeders can index them directly; a slot stays null until a feeder
        /// stores its cached parameters there.
        /// </summary>
        void initParameterHolders()
        {
            parameterHolders = new List<object>(64);
            for (int i = 0; i < 64; i++) {
                parameterHolders.Add(null);
            }
        }

        public List<Object> getParametersList()
        {
            return parameterHolders;
        }

        protected BCLocalEffect()
        {
            initParameterHolders();
        }

        public BCLocalEffect(GraphicsDevice device, String fileName)
        {
            initParameterHolders();
            effect = getEffectFromStore(device, fileName);
        }

        private Effect getEffectFromStore(GraphicsDevice device, String filename)
        {
            Byte[] code;
            // Store key for a file effect; the same key is written into the exception text when
            // its code is absent.
            String id = "fileEffect$" + filename;
            BCGlobalInfo.instance.effectStore.store.TryGetValue(id, out code);
            if (code == null) {
                BCGlobalInfo.instance.gatheringEffectDescriptors = true;
                // The check searches the accumulated text, so a missing key is appended only once.
                if (!BCGlobalInfo.instance.effetContentException.Contains(id))
                {
                    BCGlobalInfo.instance.effetContentException += id + "\n";
                }
                return null;
            }
            return new Effect(device, code, CompilerOptions.None, BCGlobalInfo.instance.effectStore.storePool);
        }

        public LinkedListNode<BCEffectFeeder> addFeeder(BCEffectFeeder feeder)
        {
            return feeders.AddLast(feeder);
        }

        public void updateFeed(BCParameterHolder caller)
        {
            // Feeders run in the order they were added, and each is given this effect and the
            // caller.
            for (LinkedListNode<BCEffectFeeder> node = feeders.First(); node != null; node = node.Next) {
                node.Value.feed(this, caller);
            }
        }

        public virtual Effect getEffect()
        {
            if (effect == null)
            {
                BCGlobalInfo.instance.validateEffectsException();
            }
            return effect;
        }

        public string getTranslatedName(string name)
        {
            return name;
        }
    }
}
