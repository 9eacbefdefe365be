/*
 * Holds the setup of one player for a match: start and end arrays, color, win message and an
 * optional control. The four-argument constructor marks the player as AI and leaves control null;
 * the five-argument constructor leaves isAIPlayer false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common.Bounding;
using Starter.Match.Players.Controls;

namespace Starter.Match.Players
{
    public class PlayerData
    {
        public bool isAIPlayer;
        public int[] start, end;
        public Color color;
        public Control control;
        public string winMessage;

        public PlayerData(int[] start, int[] end, 
                                            Color color, string winMessage) : this(start, end, color, winMessage, null)
        {
            this.isAIPlayer = true;
        }

        public PlayerData(int[] start, int[] end, 
                                            Color color, string winMessage, Control control)
        {
            this.start = start;
            this.end = end;
            this.color = color;
            this.winMessage = winMessage;
            this.control = control;

        }
    }
}
