/*
 * Expands a shader header once per prefix. Lines outside the marked block are copied as they are.
 * The block between //bc_indexed_prefix_start and //bc_indexed_prefix_end is emitted once for each
 * prefix, with ${INDEX} and ${PREFIX} filled in. The result goes to the generated-headers folder
 * under a name built from the prefixes, and its first BC_include= line is pointed at that file.
 * The method returns that file's include path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.Prefix
{
    public class BCIndexedPrefixFunctionStrategy : BCFunctionStrategy
    {
        public string adaptHeader(string file, BCEffectFeeder feeder)
        {
            
            string[] prefixes = (string[])feeder.getAdaptParameters("Prefixes");
            

            List<BCInstruction> outInstructs = new List<BCInstruction>();

            //the streamreader to read the file passed by parameter
            StreamReader reader = new StreamReader(file);

            string cur = reader.ReadLine();
            while (cur != null)
            {
                //search for the start of the tag //bc_indexed_prefix_start
                // while reading, copy all the lines because they may be usefull
                // (except the BC_Extras tag line)
                while (cur != null && !cur.Contains("//bc_indexed_prefix_start"))
                {
                    // The header's BC_Extras=IndexedPrefixes line is left out of the output, but
                    // only outside the block; block lines are not checked for it.
                    if (!cur.Contains("BC_Extras=IndexedPrefixes"))
                    {
                        outInstructs.Add(new BCInstruction(cur));
                    }
                    cur = reader.ReadLine();
                }

                //put the indexed_prefix insructions between to tags in a list
                List<BCInstruction> indexedPrefixes = new List<BCInstruction>();
                // The block begins with the start-marker line itself, so that line is repeated for
                // each prefix; the end-marker line stops this loop and is then copied once by the
                // loop above.
                while (cur != null && !cur.Contains("//bc_indexed_prefix_end"))
                {
                    indexedPrefixes.Add(new BCInstruction(cur));
                    cur = reader.ReadLine();
                }
                //replace the ${INDEX} and ${PREFIX} tags 
                for (int i = 0; i < prefixes.Length; i++)
                {
                    // Output order is the whole block for prefix 0, then the whole block for
                    // prefix 1. With prefixes A and B, "float4 ${PREFIX}Color${INDEX};" yields
                    // "float4 AColor0;" then "float4 BColor1;". With no prefixes the block is
                    // dropped.
                    for (int j = 0; j < indexedPrefixes.Count; j++)
                    {
                        outInstructs.Add(new BCInstruction(
                            indexedPrefixes[j].instruction.Replace("${INDEX}", i + "").Replace("${PREFIX}", prefixes[i])
                             ));
                    }
                }
            }


            reader.Close();

            //create the file name
            String prefix = "";
            foreach (string pr in prefixes)
            {
                prefix += pr;
            }
            // Prefixes are joined onto the base name, so Light.fxh with A and B becomes
            // LightAB.fxh.
            String name = (new FileInfo(file).Name.Replace(".fxh", "")) + prefix;
            String newFile = name + ".fxh";
            // The folder setting is joined by plain concatenation, so it must end with a path
            // separator.
            String fileName = BCGlobalInfo.instance.effectCompositionConfig.getString("generated-headers-folder") + newFile;

            //adapt the include header
            for (int i = 0; i < outInstructs.Count; i++)
            {
                // Only the first BC_include= line is rewritten, and it matches the path returned
                // below.
                if (outInstructs[i].instruction.StartsWith("BC_include="))
                {
                    outInstructs[i].instruction = "BC_include=./Include/"+ newFile;
                    break;
                }
            }


            
            createFile(outInstructs, fileName);



            return "./Include/" + newFile;
        }

        private void createFile(List<BCInstruction> instructions, string fileName)
        {
            // Writes one line per instruction and replaces any existing file of that name.
            StreamWriter writer = new StreamWriter(fileName);
            foreach (BCInstruction instru in instructions)
            {
                writer.WriteLine(instru.instruction);
            }
            writer.Close();
        }
    }
}
