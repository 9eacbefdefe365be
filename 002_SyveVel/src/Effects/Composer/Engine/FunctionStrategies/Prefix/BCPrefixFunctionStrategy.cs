using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using SyveVel.Util.GlobalInfo;
using SyveVel.Effects.Composer.Engine;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.Prefix
{
    /**
     * Strategy to support the use of prefixing:
     * 
     *  float4x4 ${PREFIX}matWorld; 
     *  float4x4 ${PREFIX}matProj; 
     *  then call with getEffect().Parameters("Phong_") <br>
     * or <br>
     *  getEffect().CurrentTechnique = getEffect().Techniques["Phong_RenderScene"]
     * 
     * The value for ${PREFIX} is: one item for normal adapting and two for prefix adapting. To separate the adapting of a specific function
     * using the normal strategy use: order-followed-by-colon as parameter the function prefix. See the example below. This strategy should be put the last one, to avoid
     * conflicts with others like Freestyle (by the ##)
     * 
     * //BC_Extras=Prefixes[] - it shows in fxcomposer the descriptor of the full strategy
     * //BC_Extras=Prefixes[Phong_;Pom_;0_:Main_]
     */
    public class BCPrefixFunctionStrategy : BCFunctionStrategy
    {
        /// <summary>
        /// Expands each block between //BC_prefixes_start and //BC_prefixes_end once per prefix,
        /// writes the result to the generated-headers folder, and returns its include path.
        /// </summary>
        public String adaptHeader(String file, BCEffectFeeder feeder)
        {
            // The feeder must return a string array for "Prefixes"; with null the expansion loop
            // throws.
            String[] prefixes = (String[])feeder.getAdaptParameters("Prefixes");
            List<BCInstruction> insts = new List<BCInstruction>();
            
            StreamReader reader = new StreamReader(file);
            String line;

            line = reader.ReadLine();
            while (line != null)
            {
                // copy the code before the prefix fragment, leaving out the extra options
                while (line != null && !line.Contains("//BC_prefixes_start"))
                {
                    // The Prefixes descriptor line is dropped outside blocks only, so the
                    // generated header does not get expanded again.
                    if (!line.Contains("BC_Extras=Prefixes"))
                    {
                        insts.Add(new BCInstruction(line));
                    }
                    line = reader.ReadLine();
                }

                // copy prefix fragment to check
                List<BCInstruction> fragment = new List<BCInstruction>();
                // The start marker line itself goes into the fragment and is copied once per
                // prefix.
                while (line != null && !line.Contains("//BC_prefixes_end"))
                {
                    fragment.Add(new BCInstruction(line));
                    line = reader.ReadLine();
                }

                // create prefixed code
                for (int i = 0; i < prefixes.Length; i++)
                {
                    // With an empty prefix array every block is dropped entirely.
                    for (int j = 0; j < fragment.Count; j++) {
                        insts.Add(new BCInstruction(fragment[j].instruction.Replace("${PREFIX}", prefixes[i])));
                    }
                }

                // skip the end of the prefix fragment
                line = reader.ReadLine();
            }

            reader.Close();

            // ---- Create a new file
            String values = "";
            foreach (String prefix in prefixes) {
                values += prefix;
            }
            // The file name joins the prefixes in order, for example Base.fxh with Phong_ and Pom_
            // becomes BasePhong_Pom_.fxh.
            String fileName = new FileInfo(file).Name.Replace(".fxh", "")+values+".fxh";
            String path = BCGlobalInfo.instance.effectCompositionConfig.getString("generated-headers-folder") + fileName;

            // fix the include filename
            for (int i = 0; i < insts.Count; i++) {
                // Only the first BC_include line is rewritten to point at the generated file.
                if (insts[i].instruction.StartsWith("BC_include=")) {
                    insts[i].instruction = "BC_include=./Include/"+fileName;
                    break;
                }
            }

            // create the file
            createFile(insts, path);

            // return the new file (same path as that one that is going to be compiled)
            return "./Include/" + fileName;
        }

        private void createFile(List<BCInstruction> instructions, String fileName) {
            StreamWriter creater = new StreamWriter(fileName);

            foreach (BCInstruction instruction in instructions) {
                creater.WriteLine(instruction.instruction);
            }
            creater.Close();
        }
    }
}
