using System.Collections.Generic;

namespace SyveVel.Common.Vertex
{
    /// <summary>
    /// Factory for instantiating vertex containers objects.
    /// </summary>
    public class BCVertexContainerFactory
    {
        private static byte MAX_USAGE_INDEX = 20;

        /// <summary>
        /// Build a container with objects based on usage names.
        /// </summary>
        /// <param name="usageNames">Usage names.</param>
        /// <returns>new container.</returns>
        public static BCVertexContainer buildContainer(string[] usageNames)
        {
            BCVertexUsage[] usages = findUsages(usageNames);
            return new BCGeneralVertexContainer(usages);
        }

        /// <summary>
        /// Creates a list of vertex usages, based on names. 
        /// </summary>
        /// <param name="usageNames">names of the usages.</param>
        /// <returns>a list of usages.</returns>
        private static BCVertexUsage[] findUsages(string[] usageNames)
        {
            List<BCVertexUsage> foundUsages = new List<BCVertexUsage>();
            BCVertexUsage usage;
            foreach (string name in usageNames)
            {
                usage = getUsage(name);
                if (usage != null)
                    foundUsages.Add(usage);
            }

            BCVertexUsage[] retUsages = new BCVertexUsage[foundUsages.Count];
            for (int i = 0; i < foundUsages.Count; i++)
                retUsages[i] = foundUsages[i];    

            return retUsages;
        }

        /// <summary>
        /// Get the usage, from the string name with usage and index.
        /// </summary>
        /// <param name="completeName">complete usage name.</param>
        /// <returns>found usage.</returns>
        public static BCVertexUsage getUsage(string completeName)
        {
            // This searches from 20 down so that two-digit suffixes match before their last digit.
            // For example, "TEXCOORD12" is matched by 12, not by 2.
            byte index = MAX_USAGE_INDEX;

            for (; index > 0; index--)
            {
                if (completeName.EndsWith(index.ToString()))
                {
                    // Replace removes every occurrence of the digits, not just the suffix.
                    completeName = completeName.Replace(index.ToString(), "").Trim();
                    break;
                }
            }

            // When no suffix from 1 to 20 matches, the loop ends with index 0 and the name is
            // unchanged.
            return BCVertexUsage.getVertexUsage(completeName, index);
        }
    }
}
