/*
 * Writes matrix parameters into an effect from the global store: for each stored index, the global
 * name is passed through the effect's name translation, and the matching matrix from BCGlobalInfo
 * is set on that parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;

using SyveVel.Effects;
using SyveVel.Effects.Composer;

namespace SyveVel.Util.GlobalInfo {
    public class BCGenericGlobalFeeder : BCEffectFeeder {
        private int[] needed;
        public BCGenericGlobalFeeder(List<int> needed) {
            // ToArray makes a new array, so later changes to the caller's list do not change which
            // indices are fed.
            this.needed = needed.ToArray();
        }

        public override void feed(BCEffect effect, BCParameterHolder caller) {
            for (int i = 0; i < needed.Length; i++) {
                String name = effect.getTranslatedName(BCGlobalInfo.instance.names[needed[i]]);

                effect.getEffect().Parameters[name].SetValue(BCGlobalInfo.instance.getMatrix(needed[i]));
            }
        }

        public override BCFunction getFunction(string name) {
            return null;
        }
    }
}
