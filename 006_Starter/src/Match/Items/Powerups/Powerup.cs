/*
 * Base for every powerup: the constructor loads the icon texture from the given path through the
 * shared file system. Subclasses implement execute for an executer, a victim and a strength.
 */
using System;

using Starter.Match.Players;

using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.FileSystem;

namespace Starter.Match.Items.Powerups
{
    public abstract class Powerup
    {
        public const int MAX_POWERUP_STRENGTH = 5;

        private Texture2D icon;

        public Powerup(String iconFile)
        {
            icon = BCFileSystem.instance.Load<Texture2D>(iconFile);
        }

        public abstract void execute(Player executer, Player victim, int power);

        public Texture2D getIcon()
        {
            return icon;
        }
    }
}
