using SyveVel.Script;
using SyveVel.Util.RenderStates;
using System;
using System.Linq;

namespace Insulin.Scene.Util
{
    /// <summary>
    /// Resolves a render strategy form a BCPropertyScript.
    /// 
    /// By now, if supports:
    /// - alpha-greater: No
    /// - additive-alpha: Yes
    /// - inverse-source-alpha: Yes
    /// - substract-alpha: Yes
    /// - draw-over: No
    /// - invert-cull: No
    /// - no-cull: Yes
    /// - transparency: Yes
    /// - draw-wire: Yes
    /// 
    /// If render-strategies is specified, an "|" separated list of render state strategies is expected from it.
    /// If the value of render-strategies is "NONE", no render strategy will be resolved and an empty array will be returned.
    /// 
    /// In the other hand, render-strategy may be specified, in which only one render state strategy is expected fron it.
    /// </summary>
    public class INRenderStrategyResolver
    {
        /// <summary>
        /// Resolves a set of render strategies from the property script.
        /// </summary>
        /// <param name="script">The script containing render strategy options</param>
        /// <param name="prefix">The prefix for every render strategy</param>
        /// <returns>An array, possibly empty, containing the appropriate render state strategies</returns>
        public static BCRenderStateSetStrategy[] resolveRenderStrategies(BCPropertyScript script, string prefix)
        {
            // A non-empty prefix gets a dash so keys read as "prefix-render-strategies"; an empty
            // prefix leaves the bare key names.
            if (!prefix.Equals(""))
            {
                prefix += "-";
            }

            String renderStrategiesString = script.getString(prefix + "render-strategies");
            // Split always yields at least one element, so strategies[0] exists even for an empty
            // string.
            String[] strategies = renderStrategiesString.Split('|');

            // Only the first entry is checked, so "NONE" anywhere but first is treated as a
            // strategy name and throws below.
            if (strategies[0].Equals("NONE"))
            {
                return new BCRenderStateSetStrategy[] { };
            }

            // One strategy per entry, in the order listed; duplicates are resolved twice and kept.
            BCRenderStateSetStrategy[] result = new BCRenderStateSetStrategy[strategies.Length];

            for (int i = 0; i < strategies.Length; i++)
            {
                // The dashed prefix is passed on, so strategy options are read under the same
                // prefix, e.g. "water-minimum-alpha".
                result[i] = resolveRenderStrategy(strategies[i], script, prefix);
            }

            return result;
        }

        /// <summary>
        /// Resolves a render strategy form teh property script
        /// </summary>
        /// <param name="script">The script containing render strategy options</param>
        /// <returns>The resolved render state strategy</returns>
        public static BCRenderStateSetStrategy resolveRenderStrategy(BCPropertyScript script)
        {
            String strategy = script.getString("render-strategy");
            // With an empty prefix, option keys are read unprefixed, e.g. "minimum-alpha".
            return resolveRenderStrategy(strategy, script, "");
        }

        /// <summary>
        /// Resolves a render strategy from a string and configurations contained in a script
        /// </summary>
        /// <param name="type">The string that determines the render strategy</param>
        /// <param name="script">The script containing configuraion details for this strategy.</param>
        /// <param name="prefix">Prefix for this render strategy configuration</param>
        /// <returns>The resolved render state strategy</returns>
        private static BCRenderStateSetStrategy resolveRenderStrategy(String type, BCPropertyScript script, String prefix)
        {
            // Names are matched exactly and case-sensitively; surrounding spaces from the split
            // are not trimmed.
            if (type.Equals("additive-alpha"))
            {
                return new BCAdditiveAlphaRenderStrategy();
            }
            else if (type.Equals("alpha-greater"))
            {
                BCAlphaGreaterRenderStrategy result = new BCAlphaGreaterRenderStrategy();
                // Only the strategies that need extra options read them from the script, under the
                // same prefix as the strategy list.
                result.minimumAlpha = script.getInt(prefix + "minimum-alpha");
                return result;
            }
            else if (type.Equals("inverse-source-alpha"))
            {
                return new BCInvSrcAlphaRenderStrategy();
            }
            else if (type.Equals("substract-alpha"))
            {
                return new BCSubstractAlphaRenderStrategy();
            }
            else if (type.Equals("draw-over"))
            {
                return new BCDrawOverGeometryRenderStrategy(script.getFloat(prefix + "draw-over-difference"));
            }
            else if (type.Equals("invert-cull"))
            {
                return new BCInvertCullRenderStrategy();
            }
            else if (type.Equals("no-cull"))
            {
                return new BCNoCullRenderStrategy();
            }
            else if (type.Equals("transparency"))
            {
                return new BCTransparencyRenderStrategy(script.getBoolean(prefix + "transparency-write-depth"));
            }
            else if (type.Equals("draw-wire"))
            {
                return new BCWireFrameRenderStrategy();
            }

            // Any unmatched name, including an empty string, ends here; the message carries the
            // prefix to show which key set it came from.
            throw new Exception("unknown render strategy: " + prefix + type);
        }

    }
}
