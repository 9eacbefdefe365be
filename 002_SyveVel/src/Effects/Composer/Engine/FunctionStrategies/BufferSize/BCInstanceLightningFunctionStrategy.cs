/*
 * Rewrites a shader header so its per-light buffer and per-light data lines repeat once for each
 * light prefix with a given buffer size, then writes the result as a new header and returns its
 * include path. It streams the source file once, in order: it copies lines up to a buffers marker,
 * expands three template lines per prefix, copies up to a per-light-data marker, expands five
 * template lines per prefix, then copies the rest. The prefixes and size come from the feeder's
 * adapt parameters and also name the generated file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Effects.Composer.Engine;
using SyveVel.Util.GlobalInfo;
using System.IO;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.BufferSize
{
    public class BCInstanceLightningFunctionStrategy : BCFunctionStrategy
    {
        public string adaptHeader(string file, BCEffectFeeder feeder)
        {
            // Both adapt parameters are cast directly, so the feeder must supply an int under
            // BufferSize and a string array under Prefixes.
            int size = (int)feeder.getAdaptParameters("BufferSize");
            String[] prefixes = (String[])feeder.getAdaptParameters("Prefixes");
            List<BCInstruction> list = new List<BCInstruction>();

            StreamReader reader = new StreamReader(file);

            String buffer = reader.ReadLine();
            while (buffer!= null && !buffer.Contains("//BC_buffers_begin_def"))
            {
                // Lines carrying this marker are dropped from the generated header; the buffers
                // marker line itself is not copied either.
                if (!buffer.Contains("BC_Extras=InstLghts"))
                {
                    list.Add(new BCInstruction(buffer));
                }
                buffer = reader.ReadLine();
            }

            //Variables to change Buffer size
            String[] repeat = new String[3];
            // The three lines after the marker are templates; the file must contain them or
            // Replace fails on a null line.
            repeat[0] = reader.ReadLine();
            repeat[1] = reader.ReadLine();
            repeat[2] = reader.ReadLine();

            
           
            String aux;
            foreach (String p in prefixes)
            {
                for (int i = 0; i < repeat.Length; i++)
                {
                    // For prefix p and size 8, each template gets p in place of the prefix token
                    // and 8 in place of the size token, and the three lines repeat in prefix
                    // order.
                    aux = repeat[i].Replace("${LIGHT_PREFIX}", p);
                    aux = aux.Replace("${BUFFER_SIZE}", size + "");
                    list.Add(new BCInstruction(aux));
                }
            }

            // The line read here is not copied; each following line, up to and including the
            // per-light-data marker, is.
            buffer = reader.ReadLine();
            while (buffer != null && !buffer.Contains("//BC_start_per_light_data"))
            {
                buffer = reader.ReadLine();
                list.Add(new BCInstruction(buffer));
            }

            //Variables to calculate light mul
            String[] repeat2 = new String[5];
            // Five template lines, expanded per prefix with only the prefix token replaced.
            repeat2[0] = reader.ReadLine();
            repeat2[1] = reader.ReadLine();
            repeat2[2] = reader.ReadLine();
            repeat2[3] = reader.ReadLine();
            repeat2[4] = reader.ReadLine();
            foreach (String p in prefixes)
            {
                for (int i= 0;i<repeat2.Length;i++)
                {
                    aux = repeat2[i].Replace("${LIGHT_PREFIX}",p);
                    list.Add(new BCInstruction(aux));
                }
            }

            // The line right after the five templates is skipped; copying resumes with the next
            // one and runs to the end of the file.
            buffer = reader.ReadLine();
            buffer = reader.ReadLine();
            while (buffer != null)
            {
                list.Add(new BCInstruction(buffer));
                buffer = reader.ReadLine();
            }
            reader.Close();

            String pref ="";
            foreach(String p in prefixes){
                pref+=p;
            }
            // For file Lights.fxh, prefixes A and B and size 8, the name is LightsAB_8.fxh, so
            // each combination of prefixes and size gets its own file.
            String newFile = new FileInfo(file).Name.Replace(".fxh","")+pref+"_"+size+".fxh";

            // The configured folder is joined by plain concatenation, so it must end with a path
            // separator.
            String fileName = BCGlobalInfo.instance.effectCompositionConfig.getString("generated-headers-folder") + newFile;

            for (int i = 0; i < list.Count; i++ )
            {
                // Only the first include line is redirected to the generated file.
                if (list[i].instruction.StartsWith("BC_include="))
                {
                    list[i].instruction = "BC_include=./Include/" + newFile;
                    break;
                }
            }

            createFile(list,fileName);
            
            return "./Include/"+newFile;
        }

        /// <summary>
        /// Writes one line per instruction and overwrites any existing file of that name.
        /// </summary>
        private void createFile(List<BCInstruction> instructions, String fileName)
        {
            StreamWriter writer = new StreamWriter(fileName);
            foreach (BCInstruction instruction in instructions)
            {
                writer.WriteLine(instruction.instruction);
            }
            writer.Close();
        }
    }
}
