/*
 * Picks a function strategy from the leading text of a function name: it tests a fixed series of
 * prefixes and returns a new strategy instance for the first match, or null when none matches.
 */
using System;
using SyveVel.Effects.Composer;
using SyveVel.Effects.Composer.Engine.FunctionStrategies.Texture;
using SyveVel.Effects.Composer.Engine.FunctionStrategies.Repeat;
using SyveVel.Effects.Composer.Engine.FunctionStrategies.BufferSize;
using SyveVel.Effects.Composer.Engine.FunctionStrategies.Prefix;
using SyveVel.Effects.Composer.Engine.FunctionStrategies.Removable;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies
{
    public class BCFunctionStrategyFactory
    {
        public static BCFunctionStrategy getStrategy(string name)
        {
            // Prefix tests are case-sensitive and the first match wins, so any name starting with
            // "Tex", such as "TexBlend", gets the texture strategy. No listed prefix begins
            // another, so the order does not change any result: "MultiBufferSize2" fails
            // "BufferSize" and reaches its own branch. A null name throws NullReferenceException.
            if(name.StartsWith("Tex")){
                return new BCTexFunctionStrategy();
            }
            else if(name.StartsWith("Rep")){
                return new BCRepFunctionStrategy();
            }
            else if (name.StartsWith("BufferSize"))
            {
                return new BCBufferSizeFunctionStrategy();
            }
            else if (name.StartsWith("MultiBufferSize"))
            {
                return new BCMultiBufferSizeFunctionStrategy();
            }
            else if (name.StartsWith("InstLghts"))
            {
                return new BCInstanceLightningFunctionStrategy();
            }
            else if (name.StartsWith("IndexedPrefixes"))
            {
                return new BCIndexedPrefixFunctionStrategy();
            }
            else if (name.StartsWith("Prefixes"))
            {
                return new BCPrefixFunctionStrategy();
            }
            else if (name.StartsWith("Removable"))
            {
                return new BCRemovableFunctionStrategy();
            }
            else if (name.StartsWith("InstMultiTex"))
            {
                return new BCInstancedMultiTextureFunctionStrategy();
            }
            return null;
        }
    }
}
