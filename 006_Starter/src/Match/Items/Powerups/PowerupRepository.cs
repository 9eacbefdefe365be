/*
 * Singleton that owns one instance of each pickup powerup and returns one at random per request.
 * init must run before instance is used: it builds the six powerups, groups them into a two-item
 * single-player list and a six-item multiplayer list, and loads the default icon through the file
 * system singleton. setPlayerCount chooses which list getRandomPowerup draws from.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.FileSystem;
using Starter.Match.Items.Powerups.Domain;
using System;
using Starter.Match.Blob;
using Starter.Match.Items.Powerups.Rewind;
using Starter.Match.Items.Powerups.Speed;

namespace Starter.Match.Items.Powerups
{
    public class PowerupRepository
    {
        /// <summary>
        /// Null until init runs; calling init again replaces it with fresh objects.
        /// </summary>
        public static PowerupRepository instance;

        public Powerup powerup_domain;
        public Powerup powerup_speed;
        public Powerup powerup_rewind;
        public Powerup powerup_bomb;
        public Powerup powerup_slippery;
        public Powerup powerup_solve;

        public Powerup[] multiplayerPowerups;
        public Powerup[] singlePlayerPowerups;
        private Texture2D defaultIcon;

        private Random random = new Random();
        /// <summary>
        /// Starts at 0, so until setPlayerCount is called, draws come from the multiplayer list.
        /// </summary>
        private int playerCount;

        private PowerupRepository()
        {
            // Intentionally left blank so it cannot be instanced
        }

        public void setPlayerCount(int playerCount)
        {
            this.playerCount = playerCount;
        }

        public static void init()
        {
            instance = new PowerupRepository();
            instance.powerup_domain = new DomainPowerup();
            instance.powerup_speed = new SpeedPowerup();
            instance.powerup_rewind = new RewindPowerup();
            instance.powerup_bomb = new BombPowerup();
            instance.powerup_slippery = new SlipperyPowerup();
            instance.powerup_solve = new SolvePowerup();

            instance.singlePlayerPowerups = new Powerup[] { 
                instance.powerup_speed, 
                instance.powerup_solve };

            instance.multiplayerPowerups = new Powerup[] { 
                instance.powerup_domain,
                instance.powerup_speed, 
                instance.powerup_rewind, 
                instance.powerup_bomb, 
                instance.powerup_slippery, 
                instance.powerup_solve };

            instance.defaultIcon = BCFileSystem.instance.Load<Texture2D>("Content/gameAssets/Items/Icons/default");
        }

        public Powerup getRandomPowerup()
        {
            // Only a count of exactly one uses the single-player list. Each entry of the chosen
            // list is equally likely, for example one in six in multiplayer.
            if (playerCount == 1)
                return singlePlayerPowerups[random.Next(singlePlayerPowerups.Length)];
            else
                return multiplayerPowerups[random.Next(multiplayerPowerups.Length)];
        }

        public Texture2D getDefaultIcon()
        {
            return defaultIcon;
        }
    }
}
