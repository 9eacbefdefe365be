using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Effects.Composer;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects.Composer.Engine;
using SyveVel.Effects.Composer.Engine.Adapters;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Effects
{
    /**
     * General dynamic effect type. Uses the function system and the code-generation with the help of the engine. The shader is not feasible to be caught in the
     * local caching system (BCEffectStore), because the local caching system works with previous created effects that are good for performance in general, but
     * this one is not because is generated in runtime. We cannot use a general approach to a caching system (maybe using a string hashed by md5 and the semantics) because
     * the hash would be too expensive to be calculated in runtime.
     * 
     * @see BCLocalEffect
     * @see BCEffectStore
     * @see BCEffect
     * @see BCFunction
     * 
     */
    public class BCDynamicEffect : BCLocalEffect
    {
        /// <summary>
        /// Default desired position for constructor-added functions, so they go as late as the
        /// ordering rules allow.
        /// </summary>
        public static int MAX_FUNCTIONS = 100; /**< Maximum number of functions to be plugged in (check time may be to demanding) */

        private List<BCFunction> functions = new List<BCFunction>();
        private GraphicsDevice device;
        private LinkedListNode<BCEffectFeeder> currentGlobalFeeder;
        /// <summary>
        /// Starts true so the first getEffect compiles.
        /// </summary>
        private bool needsCompilation = true;

        public BCParamAdapter paramAdapter = new FXComposerParamAdapter();

        public BCDynamicEffect(GraphicsDevice device, params BCFunction[] functions)
        {
            this.device = device;
            for (int i = 0; i < functions.Length; i++) {
                addFunction(functions[i], BCDynamicEffect.MAX_FUNCTIONS);
            }
        }

        /// <summary>
        /// Inserts at a position where every function before it may precede it and it may precede
        /// every function after it; returns false when no such position exists.
        /// </summary>
        private bool addFunction(BCFunction function, int desiredPos)
        {
            needsCompilation = true;
            if (functions.Count == 0) {
                functions.Add(function);
                return true;
            }

            int maxValid = -1, i;
            bool check;
            bool checkValid, checkValidBefore;

            // Count+1 positions are tried, including appending at the end.
            for (i = 0; i < functions.Count+1; i++)
            {
                checkValidBefore = check = true;
                for(int k=0; k<i; k++) {
                    BCFunction func = functions[k];
                    checkValidBefore &= isValidBefore(func, function); 
                }
                for (int j = i; j < functions.Count; j++)
                {
                    BCFunction func = functions[j];
                    check &= isValidBefore(function, func);
                }
                checkValid = checkValidBefore && check;

                if (checkValid)
                {
                    maxValid = i;
                    // Takes the first valid position at or after desiredPos; otherwise the last
                    // valid position before it.
                    if (i >= desiredPos)
                    {
                        break;
                    }
                }
            }

            if(maxValid != -1) {
                functions.Insert(maxValid, function);
                return true;
            }
            return false;
        }

        /// <summary>
        /// False when current outputs a parameter that before already outputs or reads and writes,
        /// in either the vertex or the pixel stage.
        /// </summary>
        private bool isValidBefore(BCFunction before, BCFunction current)
        {
            if (before.vsComponent != null && current.vsComponent != null && current.vsComponent.outParams != null)
            {
                foreach (BCParam param2 in current.vsComponent.outParams)
                {
                    if (before.vsComponent.inoutParams != null && before.vsComponent.inoutParams.Contains(param2))
                    {
                        return false;
                    }

                    if (before.vsComponent.outParams != null && before.vsComponent.outParams.Contains(param2))
                    {
                        return false;
                    }
                }
            }

            if (before.psComponent != null && current.psComponent != null && current.psComponent.outParams != null)
            {
                foreach (BCParam param2 in current.psComponent.outParams)
                {
                    if (before.psComponent.inoutParams != null && before.psComponent.inoutParams.Contains(param2))
                    {
                        return false;
                    }

                    if (before.psComponent.outParams != null && before.psComponent.outParams.Contains(param2))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /**
         * Plugin a function into the shader
         */
        public bool pluginFunction(BCFunction function, int desiredPos)
        {
            return addFunction(function, desiredPos);
        }

        /**
         * Compile the effect (generate the code)
         */
        public void compileEffect()
        {
            if (needsCompilation)
            {
                // Regenerates the effect from the current function order; plugging in a function
                // sets needsCompilation again.
                BCEffectEngine.createEffect(device, functions.ToArray(), paramAdapter, out effect);

                // ----- SET THE ADDITIONAL STRATEGIES

                // put the feeder in the global list to ease the maintenance of the feeding of the effect when it is updated or rendered (BCEffect.updateFeeders)
                // every skinned mesh renderer will register a skinning feeder
                if (currentGlobalFeeder != null)
                {
                    // The old global feeder is removed first, so exactly one global feeder stays
                    // registered per compiled effect.
                    feeders.Remove(currentGlobalFeeder);
                }

                BCEffectFeeder feeder = BCGlobalInfo.instance.createGlobalFeeder(this);
                currentGlobalFeeder = feeders.AddLast(feeder);

                needsCompilation = false;
            }
        }

        public override Effect getEffect()
        {
            if (effect == null)
            {
                // Compiles lazily on first access; a failed compile leaves effect null for the
                // base check.
                compileEffect();
            }
            return base.getEffect();
        }
    }
}
