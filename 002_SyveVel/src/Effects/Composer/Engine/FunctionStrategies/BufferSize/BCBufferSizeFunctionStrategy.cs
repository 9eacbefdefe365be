/*
 * Generates a size-specific copy of a shader header. It reads the template line by line and drops
 * the "BC_Extras=BufferSize" marker. Inside the block between the begin and end markers it
 * substitutes the feeder's buffer size, and it copies every other line unchanged. The result is
 * written to the configured generated-headers folder with the size appended to the file name, and
 * its first BC_include line is repointed at that new file. adaptHeader returns the include path
 * the composer uses in place of the original.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.BufferSize
{
    public class BCBufferSizeFunctionStrategy : BCFunctionStrategy
    {
        public string adaptHeader(string file, BCEffectFeeder feeder)
        {

            // The feeder must hand back a boxed int for "BufferSize", because unboxing any other
            // type throws.
            int size = (int)feeder.getAdaptParameters("BufferSize");

            List<BCInstruction> instructions = new List<BCInstruction>();
            StreamReader reader = new StreamReader(file);

            String line = reader.ReadLine();
            // Lines before the begin marker are copied as they are. If the template has no begin
            // marker, this loop consumes the whole file and the two loops below copy nothing.
            while (line != null && !line.StartsWith("//BC_buffer_begin_def"))
            {
                if (!line.StartsWith("BC_Extras=BufferSize"))
                {
                    instructions.Add(new BCInstruction(line));
                }
                line = reader.ReadLine();
            }
            // Skips the begin marker line itself, so it does not appear in the generated header.
            line = reader.ReadLine();

            while (line != null && !line.StartsWith("//BC_buffer_end_def"))
            {
                // Example: with size 64, "float4 b[${BUFFER_SIZE}];" becomes "float4 b[64];".
                line = line.Replace("${BUFFER_SIZE}", size.ToString());
                instructions.Add(new BCInstruction(line));
                line = reader.ReadLine();
            }
            // Skips the end marker line; everything after it is copied verbatim.
            line = reader.ReadLine();

            while (line != null)
            {
                instructions.Add(new BCInstruction(line));
                line = reader.ReadLine();
            }

            reader.Close();

            //Prepare file names, create the generated file.
            FileInfo fileInfo = new FileInfo(file);
            // Example: "Skin.fxh" with size 64 becomes "Skin64.fxh", so each size gets its own
            // generated file.
            String newFileName = fileInfo.Name.Replace(".fxh", "") + size + ".fxh";
            String generatedFilename = BCGlobalInfo.instance.effectCompositionConfig.getString("generated-headers-folder") + newFileName;

            for (int i = 0; i < instructions.Count; i++)
            {
                // Only the first BC_include line is rewritten, so the generated header names
                // itself as its include.
                if (instructions[i].instruction.StartsWith("BC_include="))
                {
                    instructions[i].instruction = "BC_include=./Include/" + newFileName;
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
            // Overwrites any earlier generated file of the same name.
            StreamWriter writer = new StreamWriter(fileName);

            foreach (BCInstruction instruct in instructions)
            {
                writer.WriteLine(instruct.instruction);
            }
            writer.Close();
        }
    }
}
