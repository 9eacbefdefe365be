using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Environment.Texture.Feeder;
namespace SyveVel.Environment.Texture
{
    /// <summary>
    /// The text format is name[descriptor] entries joined by '|', with no trailing separator.
    /// </summary>
    public class BCSamplerUtils
    {
        /// <summary>
        /// Geneates a description of the samplers inside this class. This description contains a resume
        /// of every sampler contained in this class.
        /// </summary>
        /// <seealso cref="generateSamplersFromDescription"/>
        /// <returns></returns>
        public static String generateDescriptionFromSamplers(Dictionary<String, BCSampler> samplers) {
            String result = "";
            int count = 1;
            foreach (String idx in samplers.Keys)
            {
                BCSampler current;
                samplers.TryGetValue(idx, out current);
                String separator = "|";
                // The last key gets no separator, so {a, b} produces "a[..]|b[..]".
                if (count == samplers.Keys.Count) {
                    separator = "";
                }
                // A sampler descriptor holding '|', '[' or ']' would produce text that
                // generateSamplersFromDescription splits wrongly.
                result += idx + "["+current.generateDescriptor()+"]" + separator;
                count++;
            }
            return result;
        }

        /// <summary>
        /// Gets the sampler values from an string created by generateDescriptionFromSamplers.
        /// This method is useful when you want to load a shader that has been modified from the texture stage 
        /// or sampler tool.
        /// </summary>
        /// <seealso cref="generateDescriptionFromSamplers"/>
        /// <param name="description">Descriptor of the samplers.</param>
        public static Dictionary<String, BCSampler> generateSamplersFromDescription(String description)
        {
            try
            {
                Dictionary<String, BCSampler> samplers = new Dictionary<String, BCSampler>();
                // An empty description holds no samplers and gives an empty dictionary.
                if (description.Length == 0)
                {
                    return samplers;
                }
                String[] elements = description.Split('|');
                foreach (String current in elements)
                {
                    String[] token = current.Split('[');
                    // Every ']' in the token is removed, not just the closing one; a duplicate
                    // name throws from Dictionary.Add.
                    samplers.Add(token[0], new BCSampler(token[1].Replace("]", "")));
                }

                return samplers;
            }
            catch (Exception e)
            {
                // The original exception is kept as InnerException, and the message quotes the
                // whole description.
                throw new Exception("'" + description + "' throw an exception while creating the samplers", e);
            }
        }
    }
}
