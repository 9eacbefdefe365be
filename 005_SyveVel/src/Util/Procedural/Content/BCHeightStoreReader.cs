/*
 * Reads a height store as an integer width, an integer height and a list of byte heights, in that
 * order.
 */
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Util.Procedural.Content
{
    public class BCHeightStoreReader : ContentTypeReader<BCHeightStore>
    {
        protected override BCHeightStore Read(ContentReader input, BCHeightStore existingInstance)
        {
            BCHeightStore returned = new BCHeightStore();
            returned.width = input.ReadInt32();
            returned.height = input.ReadInt32();            
            // The list comes through the pipeline as one object, taken as stored.
            returned.heights = input.ReadObject<System.Collections.Generic.List<byte>>();
            return returned;
        }
    }
}
