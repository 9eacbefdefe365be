/*
 * Rewrites a shader header for the textures an effect feeder configures. adaptHeader reads the
 * source file in marker-delimited sections. It wraps each texture definition in an include guard
 * and drops the old sampler block. In its place, fillNewSamplers and addSampler emit one sampler
 * per texture from the feeder's "Tex" parameters, building a name suffix from the settings. The
 * result goes to the generated-headers folder under the suffixed name, and the relative include
 * path is returned.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SyveVel.Util.GlobalInfo;
using SyveVel.Environment.Texture.Feeder;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.Texture
{
	public class BCTexFunctionStrategy : BCFunctionStrategy
	{
		/// <summary>
		/// Sections are consumed in a fixed order: texture markers, then sampler markers, then the
		/// rest. If a marker is absent, the loops simply run to end of file and later sections stay
		/// empty.
		/// </summary>
		public string adaptHeader(String file, BCEffectFeeder feeder)
		{
			Dictionary<string, BCSampler> samplers = (Dictionary<string, BCSampler>)feeder.getAdaptParameters("Tex");
			
			List<BCInstruction> instructions = new List<BCInstruction>();
			List<String> texNames = new List<String>();
			
			StreamReader reader = new StreamReader(@file);
			String instruction = reader.ReadLine();
			while (instruction!=null && !instruction.StartsWith("//BC_tex_begin_def")) {
				// Lines starting with BC_Extras=Tex are dropped here because the adapted header
				// replaces them.
				if (!instruction.StartsWith("BC_Extras=Tex")) {
					//Skip texture definitions, as they will be overwritten
					instructions.Add(new BCInstruction(instruction));
				}
				instruction = reader.ReadLine();
			}
			// Skips the begin marker itself, which is not copied to the output.
			instruction = reader.ReadLine();
			while (instruction!=null && !instruction.StartsWith("//BC_tex_end_def")) {
				//Torno a escriure les textures ja trobades
				String texName = instruction.Split('=')[1].Trim();
				texNames.Add(texName);
				instructions.Add(new BCInstruction("#ifndef _tex"+texName));
				instructions.Add(new BCInstruction("#define _tex"+texName));
				instructions.Add(new BCInstruction(instruction));
				instructions.Add(new BCInstruction("#endif"));
				instruction = reader.ReadLine();
			}
			instruction = reader.ReadLine();
			while (instruction!=null && !instruction.StartsWith("//BC_samp_begin_def")) {
				//Copio tot fins al samplers
				instructions.Add(new BCInstruction(instruction));
				instruction = reader.ReadLine();
			}
			// The loop starts on the sampler begin marker, so that marker and every old sampler
			// line up to the end marker are discarded.
			while (instruction!=null && !instruction.StartsWith("//BC_samp_end_def")) {
				//Salto els samplers ja trobats
				instruction = reader.ReadLine();
			}
			instruction = reader.ReadLine();
			//Afegeixo els nous samplers
			String suffix = fillNewSamplers(texNames, samplers, instructions);
			instructions.Add(new BCInstruction(""));
			//I afegeixo la resta
			while (instruction!=null) {
				instructions.Add(new BCInstruction(instruction));
				instruction = reader.ReadLine();
			}
			reader.Close();
			
			// The suffix keeps differently sampled variants apart: light.fxh with texture Diffuse
			// and filters Linear/Linear/Point, address Wrap/Wrap, becomes lightDiffuseLLPWW.fxh.
			String newFile = (new FileInfo(@file)).Name.Replace(".fxh", "")+suffix+".fxh";
			String path = BCGlobalInfo.instance.effectCompositionConfig.getString("generated-headers-folder")+newFile;
			
			// Only the first BC_include= line is redirected to the generated file, and any later
			// ones keep their text.
			for (int i=0; i<instructions.Count; i++) {
				if (instructions[i].instruction.StartsWith("BC_include=")) {
					instructions[i].instruction = "BC_include=./Include/"+newFile;
					break;
				}
			}
			
			createFile(instructions, path);
			return "./Include/"+newFile;
		}
		
		private void createFile(List<BCInstruction> instructions, String fileName)
		{
			StreamWriter outFile = new StreamWriter(fileName);
			foreach (BCInstruction instruction in instructions) {
				outFile.WriteLine(instruction.instruction);
			}
			outFile.Close();
		}
		

		private String fillNewSamplers(List<String> texNames, Dictionary<string, BCSampler> samplers, List<BCInstruction> instructions)
		{
			String suffix = "";
			for (int i=0; i<texNames.Count; i++) {
				String texture = texNames[i];
				// Textures with no entry in the feeder's dictionary fall back to
				// BCSampler.DEFAULT.
				BCSampler usedSampler = BCSampler.DEFAULT;
				if (samplers.ContainsKey(texture)) {
					samplers.TryGetValue(texture, out usedSampler);
				}
				suffix += addSampler(usedSampler, texture, instructions);
			}
			return suffix;
		}
		
		private String addSampler(BCSampler sampler, String texture, List<BCInstruction> instructions)
		{
			String suffix = "";
			instructions.Add(new BCInstruction("#ifndef _samp"+texture));
			instructions.Add(new BCInstruction("#define _samp"+texture));
			instructions.Add(new BCInstruction("sampler "+texture+"Sampler = sampler_state"));
			suffix += texture; //To avoid collisions, I add texture to context (if there are two same textures with different samplers, different functions must be created)
			instructions.Add(new BCInstruction("{"));
			instructions.Add(new BCInstruction("    Texture=<"+texture+">;"));
			instructions.Add(new BCInstruction("    MinFilter="+sampler.MinFilter+";"));
			// Each filter and address value must be non-empty, because Substring(0,1) throws on an
			// empty string.
			suffix += sampler.MinFilter.Substring(0,1).ToUpper();
			instructions.Add(new BCInstruction("    MagFilter="+sampler.MagFilter+";"));
			suffix += sampler.MagFilter.Substring(0,1).ToUpper();
			instructions.Add(new BCInstruction("    MipFilter="+sampler.MipFilter+";"));
			suffix += sampler.MipFilter.Substring(0,1).ToUpper();
			// MaxAnisotropy is written only when the min or mag filter is Anisotropic (any case), and the
			// border colour only when an address mode is BORDER, so the suffix changes only in
			// those cases.
			if (sampler.MinFilter.Equals("Anisotropic", StringComparison.OrdinalIgnoreCase) || sampler.MagFilter.Equals("Anisotropic", StringComparison.OrdinalIgnoreCase)) {
				instructions.Add(new BCInstruction("    MaxAnisotropy="+sampler.anisotropicLevel+";"));
				suffix += sampler.anisotropicLevel.Substring(0, 1).ToUpper();
			}
			instructions.Add(new BCInstruction("    AddressU="+sampler.AddressU+";"));
			suffix += sampler.AddressU.Substring(0,1).ToUpper();
			instructions.Add(new BCInstruction("    AddressV="+sampler.AddressV+";"));
			suffix += sampler.AddressV.Substring(0,1).ToUpper();
			// Unlike the anisotropic test, this comparison is case-sensitive.
			if (sampler.AddressU.Equals("BORDER") || sampler.AddressV.Equals("BORDER")) {
				instructions.Add(new BCInstruction("    BorderColor="+sampler.BorderColor+";"));
				// The whole border colour string, uppercased, goes into the suffix, not just its
				// first letter.
				suffix += sampler.BorderColor.ToUpper();
			}
			instructions.Add(new BCInstruction("};"));
			instructions.Add(new BCInstruction("#endif"));
			return suffix;
		}
	}
}
