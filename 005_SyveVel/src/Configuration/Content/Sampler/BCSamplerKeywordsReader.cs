/*
 * Reads the sampler keyword tables, two string-to-string dictionaries, shortByLong first and
 * longByShort second.
 */
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Configuration.Content.Sampler
{
    public class BCSamplerKeywordsReader : ContentTypeReader<SyveVel.Configuration.Sampler.BCSamplerKeywords>
    {
        protected override SyveVel.Configuration.Sampler.BCSamplerKeywords Read(ContentReader input, SyveVel.Configuration.Sampler.BCSamplerKeywords existingInstance)
        {        
            SyveVel.Configuration.Sampler.BCSamplerKeywords returned = new SyveVel.Configuration.Sampler.BCSamplerKeywords();
            returned.shortByLong = input.ReadObject<System.Collections.Generic.Dictionary<string,string>>();
            // Both maps are read independently, so only the stored data decides whether they
            // mirror each other.
            returned.longByShort = input.ReadObject<System.Collections.Generic.Dictionary<string,string>>();
            return returned;
        }
    }
}
