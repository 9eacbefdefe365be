/*
 * Loads the powerup animation set once and looks up its "move" animation, then shares both through
 * a static instance so every homing powerup uses the same data. init must run before instance is
 * read, including before any HomingPowerupDrawer is built.
 */
using SyveVel.Util;
using SyveVel.Util.FileSystem;
using SyveVel.Environment.Animation;
using SyveVel.Environment.Mesh;
using SyveVel.Util.Sort.Graph;
using Microsoft.Xna.Framework;

namespace Starter.Match.Items.Homing
{
    public class CommonHomingAnimationHolder
    {
        public static CommonHomingAnimationHolder instance;

        private BCAnimationSetBase commonAnimationSet;
        private BCAnimationBase commonAnimation;

        private CommonHomingAnimationHolder()
        {
            commonAnimationSet = BCFileSystem.instance.Load<BCAnimationSetBase>(
                                                    "Content/gameAssets/Items/Powerups/powerupsAnim");
            // Looks up the "move" animation by name in the loaded set's animations; the drawer's
            // animation controllers play it.
            commonAnimation = BCGeneralUtil.getValues(commonAnimationSet.animations, "move");
        }

        public static void init()
        {
            instance = new CommonHomingAnimationHolder();
        }

        public BCAnimationBase getCommonAnimation()
        {
            return commonAnimation;
        }

        public BCAnimationSetBase getCommonAnimationSet()
        {
            return commonAnimationSet;
        }

    }
}
