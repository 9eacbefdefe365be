/*
 * Loads the effect registry as three dictionaries read in a fixed order: feeder info by function
 * ID, function info by feeder class, then feeder use by feeder class.
 */
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Configuration.Content.EffectRegistry
{
    public class BCEffectRegistryReader : ContentTypeReader<SyveVel.Configuration.EffectRegistry.BCEffectRegistry>
    {
        protected override SyveVel.Configuration.EffectRegistry.BCEffectRegistry Read(ContentReader input, SyveVel.Configuration.EffectRegistry.BCEffectRegistry existingInstance)
        {
            return readRegistry(input);
        }

        /// <summary>
        /// Public and static so the same field order can be read outside the Read override;
        /// reordering these three reads would misalign everything that follows in the stream.
        /// </summary>
        public static SyveVel.Configuration.EffectRegistry.BCEffectRegistry readRegistry(ContentReader input)
        {
            SyveVel.Configuration.EffectRegistry.BCEffectRegistry returned = new SyveVel.Configuration.EffectRegistry.BCEffectRegistry();
            
            returned.feederInfoByFunctionID = input.ReadObject<System.Collections.Generic.Dictionary<string,string[]>>();
            returned.functionInfoByFeederClass = input.ReadObject<System.Collections.Generic.Dictionary<string,System.Collections.Generic.Dictionary<string,string[]>>>();
            returned.feederUseByFeederClass = input.ReadObject<System.Collections.Generic.Dictionary<string,string>>();
            
            return returned;
        }
    }
}
