/*
 * Generates a copy of an effect header specialised for a list of buffer sizes. adaptHeader reads
 * the header in three stretches. Lines before //BC_buffer_begin_def are copied. Lines up to
 * //BC_buffer_end_def get each ${BUFFER_i_SIZE} placeholder replaced with the i-th entry of the
 * feeder's "BufferSizes" parameter. The rest is copied unchanged, and the two marker lines
 * themselves are dropped. The result is written to the configured generated-headers folder under a
 * name that encodes the sizes, and its ./Include/ path is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.BufferSize{
    public class BCMultiBufferSizeFunctionStrategy : BCFunctionStrategy{


        public string adaptHeader(string file, BCEffectFeeder feeder){
            int[] sizes = (int[])feeder.getAdaptParameters("BufferSizes");
            List<BCInstruction> file2 = new List<BCInstruction>();
            StreamReader reader = new StreamReader(file);
            string current = reader.ReadLine();
            while (current != null && !current.StartsWith("//BC_buffer_begin_def")){                
                //quitamos la instrucción especial que había puesto el que hizo la función
                if (!current.StartsWith("BC_Extras=MultiBufferSize")){
                    file2.Add(new BCInstruction(current));
                }
                current = reader.ReadLine();
            }
            //ahora tenemos que leer las definiciones "genérica"
            current = reader.ReadLine();
            int i;
            // Placeholders are replaced in index order. ${BUFFER_1_SIZE} cannot match inside
            // ${BUFFER_10_SIZE}, because the _SIZE} tail must follow the digit directly.
            while (current != null && !current.StartsWith("//BC_buffer_end_def")){
                //generación de las variables de forma genérica
                for (i = 0; i < sizes.Length; i++){
                    current = current.Replace("${BUFFER_"+i+"_SIZE}", sizes[i].ToString());
                }
                if (!current.StartsWith("BC_Extras=MultiBufferSize")){
                    file2.Add(new BCInstruction(current));
                }
                current = reader.ReadLine();
            }
            //ahora añadimos el resto
            current = reader.ReadLine();
            while (current != null){
                file2.Add(new BCInstruction(current));
                current = reader.ReadLine();
            }
            reader.Close();
            //ahora habría que componer la cadena especial del fichero
            string suffix = new FileInfo(file).Name.Replace(".fxh", "");
            for (i = 0; i < sizes.Length; i++){
                suffix += "_"+sizes[i];
            }
            suffix += ".fxh";
            // The folder setting is concatenated directly, so it has to end with a path separator.
            string file2Name = BCGlobalInfo.instance.effectCompositionConfig.getString("generated-headers-folder") + suffix;
            //buscamos si hay alguna instrucción de inclusión
            for (int j = 0; j < file2.Count; j++){
                // Only the first BC_include= line is rewritten, so that it points at the generated
                // header under ./Include/.
                if (file2[j].instruction.StartsWith("BC_include=")){
                    file2[j].instruction = "BC_include=./Include/"+suffix;
                    break;
                }
            }
            createFile(file2, file2Name);
            return "./Include/" + suffix;
        }

        /// <summary>
        /// Writes one line per instruction, replacing any existing file of that name.
        /// </summary>
        private void createFile(List<BCInstruction> instructions, string fileName) {
            StreamWriter file = new StreamWriter(fileName);
            foreach (BCInstruction instruction in instructions) {
                file.WriteLine(instruction.instruction);
            }
            file.Close();
        }

    }
}
