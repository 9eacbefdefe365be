/*
 * Produces a header variant with named optional sections stripped out. For each name in the
 * feeder's "ToRemove" array, it builds inline markers "[name_use_start_il]" / "[name_use_end_il]"
 * and block markers "//name_use_start" / "//name_use_end". Inline pairs for those names are cut
 * out of their line. Lines between block markers are dropped when the start line names a removed
 * parameter, and kept otherwise. The output goes to the generated-headers folder with the names
 * appended, its first BC_include line redirected, and the new include path returned.
 * constructToRemove builds the name array from name/usage pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SyveVel.Util;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.Removable
{
    public class BCRemovableFunctionStrategy : BCFunctionStrategy
    {
        public string adaptHeader(string file, BCEffectFeeder feeder)
        {

            //Get parameter, create an array filled with flagged instructions.
            String[] parameters = (String[])feeder.getAdaptParameters("ToRemove");
            // The four marker arrays run parallel to parameters, so index j refers to the same
            // name in each.
            String[] startLines = new String[parameters.Length];
            String[] endLines = new String[parameters.Length];
            String[] startStates = new String[parameters.Length];
            String[] endStates = new String[parameters.Length];
            int i;

            for (i = 0; i < parameters.Length; i++)
            {
                // Example: parameter "fog" gives "[fog_use_start_il]", "[fog_use_end_il]",
                // "//fog_use_start" and "//fog_use_end".
                startLines[i] = "[" + parameters[i] + "_use_start_il]";
                endLines[i] = "[" + parameters[i] + "_use_end_il]";
                startStates[i] = "//" + parameters[i] + "_use_start";
                endStates[i] = "//" + parameters[i] + "_use_end";
            }

            List<BCInstruction> instructions = new List<BCInstruction>();
            StreamReader reader = new StreamReader(file);

            String line = reader.ReadLine();
            while (line != null)
            {
                // Lines with inline markers are added below, after stripping. A block start line
                // such as "//fog_use_start" passes this test, so the marker line itself is kept in
                // the output.
                if (!line.Contains("BC_Extras=Removable") && !line.Contains("_use_start_il]"))
                {
                    instructions.Add(new BCInstruction(line));
                }
                //Remove inline
                if (line.Contains("_use_start_il]"))
                {
                    for (int j = 0; j < parameters.Length; j++)
                    {
                        // A parameter whose inline pair is not on the line is skipped.
                        int startPos = line.IndexOf(startLines[j]);
                        // The cut runs from the start of the start marker through the end of the
                        // end marker. Example: "a[fog_use_start_il]b[fog_use_end_il]c" becomes
                        // "ac".
                        int endPos = line.IndexOf(endLines[j]) + endLines[j].Length;
                        if (startPos == -1)
                        {
                            continue;
                        }
                        // Each parameter removes only the first occurrence of its inline pair on
                        // the line.
                        line = line.Substring(0, startPos) + line.Substring(endPos, line.Length - endPos);
                    }
                    instructions.Add(new BCInstruction(line));
                }
                //Remove
                else if (line.Contains("_use_start"))
                {
                    // A block is kept unless its start line contains the start marker of one of
                    // the parameters being removed.
                    bool use = true;
                    for (int j = 0; j < parameters.Length; j++)
                    {
                        if (line.Contains(startStates[j]))
                        {
                            use = false;
                            break;
                        }
                    }

                    // Reading continues after the start line, and the lines up to the block's end
                    // marker are kept or dropped together.
                    line = reader.ReadLine();
                    // Each block ends at the first "_use_end" line, its "//name_use_end" marker.
                    // The end markers themselves are never copied.
                    while (!line.Contains("_use_end"))
                    {
                        if (use)
                        {
                            instructions.Add(new BCInstruction(line));
                        }
                        line = reader.ReadLine();
                    }
                }
                // Moves past the current line, or past the end marker when a block was just
                // handled.
                line = reader.ReadLine();
            }
            reader.Close();

            // Example: parameters {"fog", "shadow"} turn "Effect.fxh" into "Effectfogshadow.fxh".
            // An empty array keeps the original file name, now in the generated folder.
            String postFix = "";

            foreach (String s in parameters)
            {
                postFix += s;
            }

            FileInfo fileInfo = new FileInfo(file);

            String newFileName = fileInfo.Name.Replace(".fxh", "") + postFix + ".fxh";
            String generatedFilename = BCGlobalInfo.instance.effectCompositionConfig.getString("generated-headers-folder") + newFileName;

            // Only the first BC_include line is redirected to the generated file.
            for (int j = 0; j < instructions.Count; j++)
            {
                if (instructions[j].instruction.StartsWith("BC_include="))
                {
                    instructions[j].instruction = "BC_include=./Include/" + newFileName;
                    break;
                }
            }
            
            createFile( instructions, generatedFilename);

            return "./Include/" + newFileName;
        }

        /// <summary>
        /// Dumps instruction to a new file.
        /// </summary>
        private void createFile(List<BCInstruction> instructions, String fileName)
        {
            StreamWriter writer = new StreamWriter(fileName);

            foreach (BCInstruction instruct in instructions)
            {
                writer.WriteLine(instruct.instruction);
            }
            writer.Close();
        }

        /// <summary>
        /// Constructs an array with the names of uniforms which uses is false.
        /// </summary>
        /// <param name="namesAndUses"></param>
        /// <returns></returns>
        public static String[] constructToRemove(params BCPair<String, bool>[] namesAndUses)
        {
            // Two passes over the pairs: first it counts the unused entries to size the array,
            // then it fills that array. Example: (a,true), (b,false), (c,false) gives ["b", "c"].
            int count = namesAndUses.Length;
            for (int i = 0; i < namesAndUses.Length; i++)
            {
                if (namesAndUses[i].b)
                {
                    count--;
                }
            }
            String[] names = new String[count];

            int n = 0;
            for (int i = 0; i < namesAndUses.Length; i++)
            {
                if (!namesAndUses[i].b)
                {
                    names[n] = namesAndUses[i].a;
                    n++;
                }
            }

            return names;
        }

    }
}
