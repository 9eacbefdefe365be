/*
 * Sets up global configuration at start-up: it points the file system at the content manager,
 * loads the config directory, assigns the effect registry and sampler keywords to static fields,
 * then reads the effect composition property script. Three folder entries in that script are
 * rewritten to absolute paths before the effect store is loaded.
 */
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SyveVel.Configuration.EffectRegistry;
using SyveVel.Configuration.Sampler;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using SyveVel.Util.FileSystem;


namespace SyveVel.Util.GlobalInfo.Content
{
    public class BCInitializationManager
    {
        public static void initialize(ContentManager content)
        {
            // Must come first, because every Load below goes through this file system.
            BCFileSystem.instance.setContentManager(content);
            BCFileSystem.instance.loadDirectory("Content/SyveVel/Config");

            BCEffectFeeder.effectRegistry = BCFileSystem.instance.Load<BCEffectRegistry>("Content/SyveVel/Config/effectRegistryConfig");
            BCSampler.keywords = BCFileSystem.instance.Load<BCSamplerKeywords>("Content/SyveVel/Config/samplerKewordsConfig");

            BCGlobalInfo.instance.effectCompositionConfig = new BCPropertyScript("Content/SyveVel/Config/effectCompositionConfig");

            string[] infoEntries = new string[]{"common-headers-folder", "generated-effects-folder", "generated-headers-folder"};
            for (int i = 0; i < infoEntries.Length; i++)
            {
                // DirectoryInfo resolves a relative path against the process's current directory,
                // so the stored FullName is absolute.
                DirectoryInfo directory = new DirectoryInfo(BCGlobalInfo.instance.effectCompositionConfig.getString(infoEntries[i]));
                BCGlobalInfo.instance.effectCompositionConfig.setValue(infoEntries[i], directory.FullName);
            }

            //We need to load it afterwards because it depends on effectCompositionConfig to be loaded
            BCGlobalInfo.instance.effectStore = BCFileSystem.instance.Load<BCEffectStore>("Content/SyveVel/effectStore");
        }
    }
}
