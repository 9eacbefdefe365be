/*
 * Builds the player list and maze for a new match, either from challenge script data or from the
 * custom-game menu. Both paths call prepareStartEndList, which fills up to four start/end corner
 * pairs and sorts them by a random key. The order in which colours receive corners is therefore
 * shuffled each game. Player 0 is always red on the first gamepad. The list is then passed to
 * LogicMatch.recreateMaze together with a listener that decides what follows the match. The four
 * pair objects and the list are reused on every call.
 */
using System;
using Starter.Match;
using Starter.Match.Items.Powerups;
using Starter.Match.Players;
using Starter.Match.Players.Controls;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Util;

namespace Starter.Menu
{
    public class GameCreator
    {
        /// <summary>
        /// One start/end assignment. start and end hold x, y, z cell indices, and position is a
        /// random key in [0, 1) used only for ordering.
        /// </summary>
        private class StartEndPair
        {
            public float position;
            public int[] start = new int[3];
            public int[] end = new int[3];
        }
        
        /// <summary>
        /// Shared random source for the ordering keys.
        /// </summary>
        private static Random random = new Random();

        private MenuState menuState;

        /// <summary>
        /// At most four pairs exist, so no more than four players can be given corners.
        /// </summary>
        private StartEndPair startEndPair_1 = new StartEndPair();
        private StartEndPair startEndPair_2 = new StartEndPair();
        private StartEndPair startEndPair_3 = new StartEndPair();
        private StartEndPair startEndPair_4 = new StartEndPair();

        /// <summary>
        /// Cleared and refilled on each prepareStartEndList call; it holds the pairs in ascending
        /// key order.
        /// </summary>
        private BCPooledLinkedList<StartEndPair> startEndList = new BCPooledLinkedList<StartEndPair>();

        public GameCreator(MenuState menuState)
        {
            this.menuState = menuState;
        }

        /// <summary>
        /// Every pair starts on the bottom layer (yStart) and ends on the top layer (yEnd), at the
        /// diagonally opposite corner in x and z. For a 3×3×3 maze: (0,0,0)→(2,2,2),
        /// (2,0,0)→(0,2,2), (0,0,2)→(2,2,0), (2,0,2)→(0,2,0). The first pair is always added, even
        /// when count is below 1.
        /// </summary>
        private void prepareStartEndList(int count, int xStart, int xEnd, int yStart, int yEnd, int zStart, int zEnd)
        {
            startEndList.clear();

            startEndPair_1.start[0] = xStart;
            startEndPair_1.start[1] = yStart;
            startEndPair_1.start[2] = zStart;

            startEndPair_1.end[0] = xEnd;
            startEndPair_1.end[1] = yEnd;
            startEndPair_1.end[2] = zEnd;

            // The random key, not the fill order, decides which player later receives this pair.
            startEndPair_1.position = (float)random.NextDouble();

            addToStartEndListOrdered(startEndPair_1);
            
            if (count > 1)
            {
                startEndPair_2.start[0] = xEnd;
                startEndPair_2.start[1] = yStart;
                startEndPair_2.start[2] = zStart;

                startEndPair_2.end[0] = xStart;
                startEndPair_2.end[1] = yEnd;
                startEndPair_2.end[2] = zEnd;

                startEndPair_2.position = (float)random.NextDouble();

                addToStartEndListOrdered(startEndPair_2);
            }

            if (count > 2)
            {
                startEndPair_3.start[0] = xStart;
                startEndPair_3.start[1] = yStart;
                startEndPair_3.start[2] = zEnd;

                startEndPair_3.end[0] = xEnd;
                startEndPair_3.end[1] = yEnd;
                startEndPair_3.end[2] = zStart;

                startEndPair_3.position = (float)random.NextDouble();

                addToStartEndListOrdered(startEndPair_3);
            }

            if (count > 3)
            {
                startEndPair_4.start[0] = xEnd;
                startEndPair_4.start[1] = yStart;
                startEndPair_4.start[2] = zEnd;

                startEndPair_4.end[0] = xStart;
                startEndPair_4.end[1] = yEnd;
                startEndPair_4.end[2] = zStart;

                startEndPair_4.position = (float)random.NextDouble();

                addToStartEndListOrdered(startEndPair_4);
            }
        }

        /// <summary>
        /// Inserts the pair before the first node with a larger key, keeping the list sorted
        /// ascending. On an empty list, or when no larger key exists, the pair goes last. An equal
        /// key is placed after the existing one.
        /// </summary>
        private void addToStartEndListOrdered(StartEndPair startEndPair)
        {
            LinkedListNode<StartEndPair> node = startEndList.First();
            for (; node != null; node = node.Next)
            {
                if (node.Value.position > startEndPair.position)
                {
                    break;
                }
            }

            if (node != null)
            {
                startEndList.AddBefore(node, startEndPair);
            }
            else
            {
                startEndList.AddLast(startEndPair);
            }
        }
        
        public void createSinglePlayerGame()
        {
            // The match state is looked up by its state-machine name.
            LogicMatch match = (LogicMatch)menuState.game.stateMachine.getState("GAME");

            // The challenge vector gives maze size in cells as X, Y and Z, and player count as W.
            // For example, (4,3,4,2) gives end indices 3, 2, 3 and two players.
            Vector4 challenge = menuState.game.callengesScript.getVector4("challenge-" + menuState.game.getCurrentChallenge());

            int xStart = 0;
            // Subtracting one turns a size into the last cell index; recreateMaze adds it back.
            int xEnd = (int)challenge.X - 1; ;
            int yStart = 0;
            int yEnd = (int)challenge.Y - 1;
            int zStart = 0;
            int zEnd = (int)challenge.Z - 1;

            int playerCount = (int)challenge.W;

            prepareStartEndList(playerCount, xStart, xEnd, yStart, yEnd, zStart, zEnd);

            LinkedListNode<StartEndPair> node = startEndList.First();

            PlayerData[] playerList = new PlayerData[playerCount];
            // The powerup repository is told the player count before the match is rebuilt.
            PowerupRepository.instance.setPlayerCount(playerCount);

            // Player 0 is always red with gamepad control from the first gamepad input.
            playerList[0] = new PlayerData(node.Value.start, node.Value.end, Color.Red, "RedWins", new GamePadControl(menuState.gamePadInput_1.getPlayerIndex()));
            // Each player takes the next pair in sorted order. With counts 1 to 4 the list always
            // holds enough nodes for this walk.
            node = node.Next;

            if (playerCount > 1)
            {
                // Challenge opponents are created without a control, the same constructor
                // createPlayerData uses for AI players.
                playerList[1] = new PlayerData(node.Value.start, node.Value.end, Color.Blue, "BlueWins");
                node = node.Next;
            }

            if (playerCount > 2)
            {
                playerList[2] = new PlayerData(node.Value.start, node.Value.end, Color.Green, "GreenWins");
                node = node.Next;
            }

            if (playerCount > 3)
            {
                playerList[3] = new PlayerData(node.Value.start, node.Value.end, Color.Yellow, "YellowWins");
            }

            // AI visibility and powerup use are read from the menu selectors by comparing their
            // current entry with "YES". The challenge listener advances to the next challenge
            // after the match.
            match.recreateMaze(xEnd + 1, yEnd + 1, zEnd + 1, playerList, menuState.levelSelect.viewAIPlayers.getCurrentTexture().Equals("YES"), new NextChallengeMatchEndListener(menuState), menuState.levelSelect.usePowerups.getCurrentTexture().Equals("YES"));
        }

        public void createCustomGame()
        {
            LogicMatch match = (LogicMatch)menuState.game.stateMachine.getState("GAME");

            int xStart = 0;
            int xEnd = menuState.customGame.sizeX.getValue() - 1;
            int yStart = 0;
            int yEnd = menuState.customGame.sizeY.getValue() - 1;
            int zStart = 0;
            int zEnd = menuState.customGame.sizeZ.getValue() - 1;

            int playerCount = menuState.customGame.numberOfPlayers.getValue();

            prepareStartEndList(playerCount, xStart, xEnd, yStart, yEnd, zStart, zEnd);

            LinkedListNode<StartEndPair> node = startEndList.First();

			PlayerData[] playerList = new PlayerData[playerCount];
            PowerupRepository.instance.setPlayerCount(playerCount);

			playerList[0] = new PlayerData(node.Value.start , node.Value.end, Color.Red, "RedWins", new GamePadControl(menuState.gamePadInput_1.getPlayerIndex()));
            node = node.Next;

            PlayerIndex playerIndex;
            bool isPlayerAI;

            if (playerCount > 1)
            {
            	// Slot 1 of the player-choice screen supplies this player's gamepad and whether it
            	// is AI.
            	menuState.choosePlayers.getExtraPlayer(1, out playerIndex, out isPlayerAI);
                playerList[1] = createPlayerData(node.Value.start, node.Value.end, playerIndex, isPlayerAI, Color.Blue, "BlueWins");
                node = node.Next;
            }

            if (playerCount > 2)
            {
                menuState.choosePlayers.getExtraPlayer(2, out playerIndex, out isPlayerAI);
                playerList[2] = createPlayerData(node.Value.start, node.Value.end, playerIndex, isPlayerAI, Color.Green, "GreenWins");
                node = node.Next;
            }

            if (playerCount > 3)
            {
                menuState.choosePlayers.getExtraPlayer(3, out playerIndex, out isPlayerAI);
                playerList[3] = createPlayerData(node.Value.start, node.Value.end, playerIndex, isPlayerAI, Color.Yellow, "YellowWins");
            }

            // Custom matches end by returning to the player-choice screen instead of loading
            // another match.
            match.recreateMaze(xEnd + 1, yEnd + 1, zEnd + 1, playerList, menuState.customGame.viewAIPlayers.getCurrentTexture().Equals("YES"), new ReturnToCustomGameMatchEndListener(menuState.game), menuState.customGame.usePowerups.getCurrentTexture().Equals("YES"));
        }

        /// <summary>
        /// AI players get no control; human players get a GamePadControl for their gamepad.
        /// </summary>
        private PlayerData createPlayerData(int[] start, int[] end, PlayerIndex playerIndex, bool isPlayerAI, Color color, string winMessage)
        {
            if (isPlayerAI) return new PlayerData(start, end, color, winMessage);
            return new PlayerData(start, end, color, winMessage, new GamePadControl(playerIndex));
        }
    }
}
