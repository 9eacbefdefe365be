/*
 * Rebuilds an index container from compiled content, where a leading flag says whether the indices
 * were stored as 32-bit ints or 16-bit shorts. The matching array is read and copied element by
 * element into a container of the same length.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Common.Index.Content
{
    public class BCIndexContainerReader : ContentTypeReader<BCIndexContainer>
    {
        protected override BCIndexContainer Read(ContentReader input, BCIndexContainer existingInstance)
        {
        	BCIndexContainer returned = null;
            bool hasIntegerIndices = input.ReadBoolean();
            if (hasIntegerIndices)
            {
                int[] indices = input.ReadObject<int[]>();
                returned = new BCIndexContainer(indices.Length, 32768);
                for(int i = 0; i < indices.Length; i++)
                	returned[i] = indices[i];
            }
            else
            {
                short[] indices = input.ReadObject<short[]>();
                returned = new BCIndexContainer(indices.Length, 0);
                for(int i = 0; i < indices.Length; i++)
                    returned[i] = indices[i];
            }
            return returned;
        }
    }
}
