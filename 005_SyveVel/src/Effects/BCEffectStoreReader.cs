/*
 * Reads the effect store as a single dictionary from string keys to raw byte arrays, with no
 * further processing of the bytes.
 */
using Microsoft.Xna.Framework.Content;


namespace SyveVel.Effects
{
    public class BCEffectStoreReader : ContentTypeReader<BCEffectStore>
    {
        protected override BCEffectStore Read(ContentReader input, BCEffectStore existingInstance)
        {
            BCEffectStore returned = new BCEffectStore();

            returned.store = input.ReadObject<System.Collections.Generic.Dictionary<string,byte[]>>();
                
            return returned;
        }
        
    }
}
