/*
 * Renames marked parameters in a shader header by appending the feeder's prefix, then writes the
 * result as a new header. The names listed as comment lines between //BC_rep_def_start and
 * //BC_rep_def_end become the parameters to rename. Every other line is kept, apart from the
 * BC_Extras=Rep line and the two markers. Each kept line has the names suffixed, and the first
 * BC_include= line is pointed at the new file. The method returns that file's include path.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SyveVel.Util.GlobalInfo;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.Repeat
{
    public class BCRepFunctionStrategy : BCFunctionStrategy
    {
        
        private string[] specialCharacters = {" ","<", ">", ",", ";", ":", "  ", "\t", "\r", "\n", "(", ")", "=", "\"", "'", "|" };

        public string adaptHeader(string file, BCEffectFeeder feeder)
        {
            // Only a BCParamPrefixer supplies a prefix; any other feeder gets the original path
            // back and no file is written.
            if(!(feeder is BCParamPrefixer))
            {
                return file;
            }
            BCParamPrefixer paramFeed = (BCParamPrefixer)feeder;

            string prefix = paramFeed.getPrefix();

            
            List<BCInstruction> instructions = new List<BCInstruction>();
            List<string> parametersToChange = new List<string>();
            StreamReader reader = new StreamReader(file);

            //read up until the editting section
            string cur = reader.ReadLine();
            // The loop stops on the start marker, and the ReadLine that follows skips it, so the
            // marker is not kept.
            while (cur != null && !cur.StartsWith("//BC_rep_def_start"))
            {
                
                if (!cur.StartsWith("BC_Extras=Rep"))
                {
                    // add instruction that could be usefull
                    instructions.Add(new BCInstruction(cur));
                }
                cur  = reader.ReadLine();
            }

            // read the inner secion of the code that will be changed
            cur = reader.ReadLine();

            while (cur != null && !cur.StartsWith("//BC_rep_def_end"))
            {
                // Each block line names one parameter with its comment slashes removed and spaces
                // trimmed, so "// Color" gives Color.
                parametersToChange.Add(cur.Replace("//","").Trim());
                cur = reader.ReadLine();
            }

            // read the rest of the file
            cur = reader.ReadLine();
            while (cur != null)
            {
                instructions.Add(new BCInstruction(cur));
                cur = reader.ReadLine();
            }
            

            reader.Close();

            // Renaming runs over every kept line, both before and after the block.
            for (int i = 0; i < instructions.Count; i++)
            {
                instructions[i].instruction = replace(instructions[i].instruction, parametersToChange, prefix);
            }
            
            
            //createFile
            String name = (new FileInfo(file).Name.Replace(".fxh", "")) + prefix;
            String newFile = name + ".fxh";
            // The output name is the base name plus the prefix: Light.fxh with prefix A becomes
            // LightA.fxh.
            String fileName = BCGlobalInfo.instance.effectCompositionConfig.getString("generated-headers-folder") + newFile;

            //adapt the include header
            for (int i = 0; i < instructions.Count; i++)
            {
                if (instructions[i].instruction.StartsWith("BC_include="))
                {
                    instructions[i].instruction = "BC_include=./Include/"+ newFile;
                    break;
                }
            }

            createFile(instructions, fileName);

            return "./Include/" + newFile;
        }

        /// <summary>
        /// Appends the prefix to each parameter wherever it is followed by one of the separator
        /// characters. With parameter Color and prefix A, "float4 Color;" becomes "float4 ColorA;".
        /// Matching is by text, so "DiffuseColor;" also becomes "DiffuseColorA;".
        /// </summary>
        private string replace(string line, List<string> parametersToChange, string prefix)
        {
            foreach (string param in parametersToChange)
            {
                foreach (string escape in specialCharacters)
                {
                    line = line.Replace(param + escape, param + prefix + escape);
                }

                // A name at the very end of a line has no following character, so the separator
                // pass above cannot match it.
                if (line.EndsWith(param))
                {
                    line = line.Substring(0, line.Length - param.Length) + param + prefix;
                }
                
            }


            return line;
        }

        /// <summary>
        /// Writes one line per instruction and replaces any existing file of that name.
        /// </summary>
        private void createFile(List<BCInstruction> instructions, string fileName)
        {
            StreamWriter writer = new StreamWriter(fileName);
            foreach (BCInstruction instru in instructions)
            {
                writer.WriteLine(instru.instruction);
            }
            writer.Close();
        }

    }
}
