/*
 * Obtains a compiled effect for a chain of functions by key lookup rather than compilation: the
 * functions' descriptions are joined into a descriptor string, and the bytes stored under it in
 * the global effect store become the Effect. If the entry is missing, the result is null, a global
 * flag is raised and the descriptor is added once to a global newline-separated list. createFile
 * writes the built source of a chain to an .fx file.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Effects.Composer.Engine
{
    public class BCEffectEngine
    {
        public static void createEffect(GraphicsDevice device, BCFunction[] functions, BCParamAdapter adapter, out Effect effect)
        {
            effect = getEffectFromDescription(device, functions);
        }

        private static string getEffectDescriptor(BCFunction[] functions)
        {
            string descriptor = "";

            int i = 1;
            foreach (BCFunction func in functions)
            {
                string delta = "&";
                // There is no separator after the last function: descriptions "a" and "b" give
                // "a&b\n", which is looked up as "a&b".
                if (i == functions.Length)
                {
                    delta = "";
                }
                descriptor = descriptor + func.generateDescription() + delta;
                i++;
            }

            descriptor += "\n";

            return descriptor;
        }

        private static Effect getEffectFromDescription(GraphicsDevice device, BCFunction[] functions)
        {
            String descriptor = getEffectDescriptor(functions);

            byte[] content;
            BCGlobalInfo.instance.effectStore.store.TryGetValue(descriptor.Trim(), out content);

            if (content == null)
            {
                BCGlobalInfo.instance.gatheringEffectDescriptors = true;
                // Wrapping both sides in newlines matches whole lines only, so a descriptor
                // already in the list, including the first line, is not added again.
                if (!("\n" + BCGlobalInfo.instance.effetContentException).Contains("\n" + descriptor + "\n"))
                {
                    BCGlobalInfo.instance.effetContentException = BCGlobalInfo.instance.effetContentException + descriptor + "\n";
                }
                return null;
            }

            return new Effect(device, content, CompilerOptions.None, BCGlobalInfo.instance.effectStore.storePool);
        }

        public static void createFile(BCFunction[] functions, BCParamAdapter adapter, string name)
        {
            // The configured folder is joined by plain concatenation, so it needs its trailing
            // separator for the file to land inside it.
            System.IO.StreamWriter file = new System.IO.StreamWriter(BCGlobalInfo.instance.effectCompositionConfig.getString("generated-effects-folder") + name + ".fx");
            BCEffectSource source = BCEffectBuilder.build(functions, adapter);
            foreach (BCInstruction inst in source.source.instructions)
            {
                file.WriteLine(inst.instruction);
            }
            file.Close();
        }
    }
}
