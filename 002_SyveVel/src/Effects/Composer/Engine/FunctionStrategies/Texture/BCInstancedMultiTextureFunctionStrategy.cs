/*
 * Rewrites a shader header for instanced multi-texturing and saves the result as a new header
 * file. adaptHeader streams the source once and copies the text around two marked regions. It
 * replaces the texture-definition region with one generated sampler block per feeder sampler. It
 * replaces the sampling region with per-instance branches that choose a texture by instance.x.
 * Sampler settings are abbreviated into a suffix that names the new file, and the include line
 * inside the file is pointed at it.
 */
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Util.GlobalInfo;
using System;
using System.Collections.Generic;
using System.IO;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.Texture
{
    public class BCInstancedMultiTextureFunctionStrategy : BCFunctionStrategy
    {
        public string adaptHeader(string file, BCEffectFeeder feeder)
        {
            // The feeder must return a BCSampler array under "samplers"; its order fixes the
            // instance index each texture is bound to.
            BCSampler[] samplers = ((BCSampler[])feeder.getAdaptParameters("samplers"));
            List<BCInstruction> instructions = new List<BCInstruction>();

            StreamReader reader = new StreamReader(file);
            string line = reader.ReadLine();
            while (line != null)
            {
                // The begin-marker line itself is dropped, as are lines starting with
                // "BC_Extras=Tex"; every other line before it is kept.
                if (line.StartsWith("//BC_multi_tex_begin_def"))
                {
                    break;
                }
                else if (!line.StartsWith("BC_Extras=Tex"))
                {
                    instructions.Add(new BCInstruction(line));
                }
                line = reader.ReadLine();
            }
            // Skips the definition region up to the end marker; if the file ended early, line
            // stays null and the later copy loops add nothing.
            line = reader.ReadLine();

            while (line != null)
            {
                if (line.StartsWith("//BC_multi_tex_end_def"))
                {
                    break;
                }
                line = reader.ReadLine();
            }

            string suffix = "";
            // Sampler blocks take the place of the skipped region, and their postfixes build the
            // file-name suffix in instance order.
            for (int i = 0; i < samplers.Length; i++)
            {
                suffix += addSampler(samplers[i], i, instructions);
            }

            line = reader.ReadLine();
            while (line != null)
            {
                if (line.StartsWith("//BC_multi_sample_begin_def"))
                {
                    break;
                }
                instructions.Add(new BCInstruction(line));
                line = reader.ReadLine();
            }

            // Drops the original sampling region from its begin marker to its end marker, which
            // the read below then steps past.
            while (line != null)
            {
                if (line.StartsWith("//BC_multi_sample_end_def"))
                {
                    break;
                }
                line = reader.ReadLine();
            }
            
            for (int i = 0; i < samplers.Length; i++)
            {
                // instance.x is a float, so the match allows 0.1 either way; e.g. sampler 2
                // applies when instance.x lies between 1.9 and 2.1.
                instructions.Add(new BCInstruction("    if(abs(instance.x - " + i + ") < 0.1)"));
                instructions.Add(new BCInstruction("    {"));
                instructions.Add(new BCInstruction("        color *= tex2D(instance" + i + "Sampler, tex);"));
                instructions.Add(new BCInstruction("    }"));
            }

            line = reader.ReadLine();

            // Copies the rest of the file; a second sampling begin marker would stop copying
            // there.
            while (line != null)
            {
                if (line.StartsWith("//BC_multi_sample_begin_def"))
                {
                    break;
                }
                instructions.Add(new BCInstruction(line));
                line = reader.ReadLine();
            }
        
            reader.Close();
            // E.g. "Lighting.fxh" with suffix "LLPWC" becomes "LightingLLPWC.fxh"; the folder
            // value is joined directly, so it must end with a separator.
            string newName = new FileInfo(file).Name.Replace(".fxh","")+suffix + ".fxh";
            string newFile = BCGlobalInfo.instance.effectCompositionConfig.getString("generated-headers-folder") + newName;
            
            for (int i = 0; i < instructions.Count; i++)
            {
                // Only the first BC_include line is redirected, to the generated header.
                if (instructions[i].instruction.StartsWith("BC_include="))
                {
                    instructions[i].instruction = "BC_include=./Include/" + newName;
                    break;
                }
            }
            createFile(instructions,newFile);

            return "./Include/" + newName;
        }

        private void createFile(List<BCInstruction> instructions, String fileName)
        {
            StreamWriter writer = new StreamWriter(fileName);
            foreach (BCInstruction instruction in instructions)
            {
                writer.WriteLine(instruction.instruction);
            }
            writer.Close();
        }

        private string addSampler(BCSampler sampler, int instance, List<BCInstruction> instructions)
        {
            String postfix = "";
            instructions.Add(new BCInstruction("#ifndef _instance" + instance + "Texture"));
            instructions.Add(new BCInstruction("#define _instance" + instance + "Texture"));
            instructions.Add(new BCInstruction("uniform extern texture instance" + instance + "Texture;"));
            instructions.Add(new BCInstruction("sampler instance" + instance + "Sampler = sampler_state"));
            instructions.Add(new BCInstruction("{"));
            instructions.Add(new BCInstruction("    Texture=<instance" + instance + "Texture>;"));
            instructions.Add(new BCInstruction("    MinFilter=" + sampler.MinFilter + ";"));
            // Each setting adds its first letter in upper case, so every filter and address value
            // must be non-empty or Substring throws; e.g. Linear, Linear, Point, Wrap, Clamp give
            // "LLPWC".
            postfix += sampler.MinFilter.Substring(0,1).ToUpper();
            instructions.Add(new BCInstruction("    MagFilter=" + sampler.MagFilter + ";"));
            postfix += sampler.MagFilter.Substring(0, 1).ToUpper();
            instructions.Add(new BCInstruction("    MipFilter=" + sampler.MipFilter + ";"));
            postfix += sampler.MipFilter.Substring(0, 1).ToUpper();

            // MaxAnisotropy is written only when a filter is "Anisotropic" (any case); anisotropicLevel is
            // read only in that case.
            if (sampler.MinFilter.Equals("Anisotropic", StringComparison.OrdinalIgnoreCase) || sampler.MagFilter.Equals("Anisotropic", StringComparison.OrdinalIgnoreCase))
            {
                instructions.Add(new BCInstruction("    MaxAnisotropy=" + sampler.anisotropicLevel + ";"));
                postfix += sampler.anisotropicLevel.Substring(0, 1).ToUpper();
            }

            instructions.Add(new BCInstruction("    AddressU=" + sampler.AddressU + ";"));
            postfix += sampler.AddressU.Substring(0, 1).ToUpper();
            instructions.Add(new BCInstruction("    AddressV=" + sampler.AddressV + ";"));
            postfix += sampler.AddressV.Substring(0, 1).ToUpper();
            // This test is case-sensitive, and the border colour adds its whole upper-cased text
            // to the suffix.
            if (sampler.AddressU.Equals("BORDER") || sampler.AddressV.Equals("BORDER"))
            {
                instructions.Add(new BCInstruction("    BorderColor=" + sampler.BorderColor + ";"));
                postfix += sampler.BorderColor.ToUpper();
            }
            instructions.Add(new BCInstruction("};"));
            instructions.Add(new BCInstruction("#endif"));

            return postfix;
        }
    }
}
