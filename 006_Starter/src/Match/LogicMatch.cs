/*
 * Runs one match as a game state. init builds the win banner and loads the in-game songs, and it
 * must run before recreateMaze. recreateMaze then builds a new maze and one Player per PlayerData
 * entry, each with an AI or human commander. On the first update after the state is entered or
 * activated, the screen is split among the drawn players. After that, each frame advances the maze
 * and every player, and draw renders the human views, then the AI views. setWinner and pause lock
 * this instance. A pending pause becomes a switch to the PAUSE state in atFrameEnd, and a set
 * winner fades in the banner before the end listener is told.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Blob;
using Starter.Match.Maze;
using Starter.Match.Players;
using SyveVel.Environment;
using SyveVel.Environment.Camera;
using SyveVel.Util;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Texture;
using Starter.Match.Players.Controls;
using Starter.Pause;
using Starter.Match.Players.AI;
using Starter.Match.Items.Homing;
using SyveVel.Util.Drawing.Viewports;
using SyveVel.Util.FileSystem;
using Microsoft.Xna.Framework.Media;

namespace Starter.Match
{
    public class LogicMatch : State
    {
        /// <summary>
        /// getPlayer uses its color argument directly as an index into players, so these values
        /// pick players by their position in the playersData array given to recreateMaze.
        /// </summary>
        public const int RED_PLAYER = 0;
        public const int BLUE_PLAYER = 1;
        public const int GREEN_PLAYER = 2;
        public const int YELLOW_PLAYER = 3;

        /// <summary>
        /// Seconds after a winner is set before matchEndListener is notified. Banner alpha is
        /// capped at 1 after the first second, so the banner stays fully shown for roughly four
        /// more seconds.
        /// </summary>
        private const float MAX_WIN_ALPHA = 5f;

        /// <summary>
        /// Background cube fetched again on every recreateMaze and handed to the maze and each
        /// player.
        /// </summary>
        TextureCube environment;

        LogicMaze maze;

        /// <summary>
        /// The number of players that must be drawn to screen.
        /// (The sum of real players and AI players)
        /// </summary>
        int playersToDraw;

        /// <summary>
        /// playersData and players are parallel arrays: update, draw and viewport assignment read
        /// playersData[i].isAIPlayer to decide what to do with players[i].
        /// </summary>
        PlayerData[] playersData;
        Player[] players;

        GraphicsDevice device;

        /// <summary>
        /// When true, AI players are counted in playersToDraw, given viewports and drawn; otherwise
        /// only human views appear.
        /// </summary>
        bool viewAIPlayers;

        /// <summary>
        /// Cleared after atMatchEnd is called so the listener fires once per match.
        /// </summary>
        MatchEndListener matchEndListener;

        /// <summary>
        /// Null while the match is running; set only by the first setWinner call after
        /// recreateMaze.
        /// </summary>
        Player winner;
        /// <summary>
        /// Seconds since the winner was set, advanced in draw; it is both the banner fade value and
        /// the end timer.
        /// </summary>
        float winAlpha;
        /// <summary>
        /// Root of the banner tree built in init; its max alpha is driven by winAlpha.
        /// </summary>
        BCComponent winComponent;
        BCTextureMultiTextComponent winMessage;

        /// <summary>
        /// Set by pause and consumed in atFrameEnd, so the state switch happens at the end of the
        /// frame rather than inside the caller.
        /// </summary>
        bool pauseIssued;
        /// <summary>
        /// Non-null while a pause is held; it blocks further pause requests until releasePause
        /// clears it.
        /// </summary>
        Player pausingPlayer;

        Song[] gameSongs;
        /// <summary>
        /// Chosen at random from gameSongs on each recreateMaze and returned by getSong; null
        /// before the first match.
        /// </summary>
        Song currentSong;
        /// <summary>
        /// True makes the next update redistribute viewports; it starts true and is set again by
        /// onActivated and enterState.
        /// </summary>
        bool activatePlayers = true;

        /// <summary>
        /// Static, so every LogicMatch draws songs from the same generator.
        /// </summary>
        static Random random = new Random();

        public LogicMatch(Game1 game)
            : base(game)
        {
        }

        /// <summary>
        /// Builds the banner and song list once. setWinner needs winMessage and recreateMaze needs
        /// gameSongs, so this must run before either.
        /// </summary>
        public override void init(GraphicsDevice device)
        {
            this.device = device;

            environment = BackgroundManager.instane.getBackground();
            
            // Banner nesting: a fixed layout with a (.5, .5) argument holds a force-aspect
            // container. That holds a background/foreground container with the winBackground image
            // behind a second force-aspect container carrying the text.
            BCContainer fixedContainer = new BCContainer(new BCFixedLayoutManager(new Vector2(.5f, .5f)));
            
            BCContainer forceContainer = new BCContainer(new BCForceAspectLayoutManager());
            fixedContainer.addComponent(forceContainer);

            BCContainer container = new BCContainer(new BCForegrounfAndBackgroundLayoutManager(true));
            forceContainer.addComponent(container);

            BCComponent component = new BCTextureStaticComponent(BCFileSystem.instance.Load<Texture2D>("Content/gameAssets/winBackground"), 1, 1, Color.White, Color.White);
            container.addComponent(component, BCForegroundAndBackgroundType.BACKGROUND);

            BCContainer forceContainer2 = new BCContainer(new BCForceAspectLayoutManager());
            container.addComponent(forceContainer2, BCForegroundAndBackgroundType.FOREGROUND);
            winMessage = new BCTextureMultiTextComponent(device, game.menuFont, game.resourceManager,
            1, 1, Color.White, Color.White, 1);
            // Candidate messages; setWinner selects one with the winner's getWinMessage value.
            winMessage.setMessages(new string[] { "RedWins", "BlueWins", "GreenWins", "YellowWins" });
            forceContainer2.addComponent(winMessage);

            // Lays the banner out once over the whole unit area of the viewport current at init
            // time.
            fixedContainer.layoutComponents(device.Viewport, new Vector4(0, 0, 1, 1));

            winComponent = fixedContainer;

            // Four songs; recreateMaze picks one uniformly at random per match.
            gameSongs = new Song[] {
                BCFileSystem.instance.Load<Song>("Content/gameAssets/Sounds/Music/in_game_1"),
                BCFileSystem.instance.Load<Song>("Content/gameAssets/Sounds/Music/in_game_2"),
                BCFileSystem.instance.Load<Song>("Content/gameAssets/Sounds/Music/in_game_3"),
                BCFileSystem.instance.Load<Song>("Content/gameAssets/Sounds/Music/in_game_4")
            };
        }

        /// <summary>
        /// Resets all per-match state. Each PlayerData start and end holds three indices into
        /// maze.nodeMaze, and the node there is turned into the id the Player receives.
        /// </summary>
        public void recreateMaze(int xSize, int ySize, int zSize, PlayerData[] playersData, bool viewAIPlayers, MatchEndListener matchEndListener, bool usePowerups)
        {
            // Recycles the homing powerup repository before the new maze is built.
            HomingPowerupRepository.instance.recycle();

            environment = BackgroundManager.instane.getBackground();
            // Counts every human and, only when viewAIPlayers is true, every AI. Example: one
            // human and three AI with viewAIPlayers false gives 1, so update gives the human the
            // full screen.
            playersToDraw = 0;
            this.viewAIPlayers = viewAIPlayers;
            this.playersData = playersData;

            maze = new LogicMaze(xSize, ySize, zSize, environment, usePowerups, device);

            players = new Player[playersData.Length];

            for (int i = 0; i < players.Length; i++)
            {
                if (playersData[i].isAIPlayer)
                {
                    if (viewAIPlayers)
                    {
                        playersToDraw++;
                    }

                    // The commander is created first and initialized after the Player exists,
                    // because init takes the player.
                    AIDecisionCommander comander = new AIDecisionCommander();

                    players[i] = new Player(
                        maze.nodeMaze[playersData[i].start[0]][playersData[i].start[1]][playersData[i].start[2]].getId(),
                        maze.nodeMaze[playersData[i].end[0]][playersData[i].end[1]][playersData[i].end[2]].getId(),
                        playersData[i].color, playersData[i].winMessage, environment, this, maze, comander, device);

                    // Difficulty 0 to 4 picks the init parameters. As difficulty rises the first
                    // value goes 4, 6, 10, 15, 20, while the second and third fall (8 to 2, 4 to
                    // 0). The fourth is 8 at every level.
                    switch(game.getDifficulty())
                    {
                        case 0:
                            comander.init(players[i], 4, 8, 4, 8);
                            break;
                        case 1:
                            comander.init(players[i], 6, 6, 3, 8);
                            break;
                        case 2:
                            comander.init(players[i], 10, 5, 2, 8);
                            break;
                        case 3:
                            comander.init(players[i], 15, 4, 1, 8);
                            break;
                        case 4:
                            comander.init(players[i], 20, 2, 0, 8);
                            break;
                    }
                }
                else
                {
                    // Human players always count toward playersToDraw and are driven by a
                    // HumanCommander wrapping their control.
                    playersToDraw++;
                    players[i] =
                        new Player(
                        maze.nodeMaze[playersData[i].start[0]][playersData[i].start[1]][playersData[i].start[2]].getId(),
                        maze.nodeMaze[playersData[i].end[0]][playersData[i].end[1]][playersData[i].end[2]].getId(),
                        playersData[i].color, playersData[i].winMessage, environment, this, maze, new HumanCommander(playersData[i].control), device);
                }
            }

            // Cleared so setWinner accepts a winner for the new match.
            winner = null;

            this.matchEndListener = matchEndListener;
            pauseIssued = false;
            pausingPlayer = null;
            currentSong = gameSongs[random.Next(gameSongs.Length)];
        }

        /// <summary>
        /// Under the lock, the first call wins and later calls are ignored until recreateMaze
        /// clears winner. It restarts the fade and tints the message with the winner's blob color.
        /// </summary>
        public void setWinner(Player player)
        {
            lock (this)
            {
                if (winner == null)
                {
                    winner = player;
                    winAlpha = 0;
                    winMessage.setCurrentMessage(player.getWinMessage());
                    winMessage.setSelectedColor(new Color(player.getBlob().getColor()));
                    winMessage.setUnselectedColor(new Color(player.getBlob().getColor()));
                }
            }
        }

        /// <summary>
        /// Ignored once a winner exists or while another pause is held; it only records the request
        /// for atFrameEnd.
        /// </summary>
        public void pause(Player pausingPlayer)
        {
            lock (this)
            {
                if (winner == null && this.pausingPlayer == null)
                {
                    pauseIssued = true;
                    this.pausingPlayer = pausingPlayer;
                }
            }
        }

        /// <summary>
        /// Clears the holder without taking the lock, allowing the next pause request.
        /// </summary>
        public void releasePause()
        {
            pausingPlayer = null;
        }

        public override void onActivated()
        {
            activatePlayers = true;
        }

        public override void enterState()
        {
            activatePlayers = true;
        }

        public override void exitState()
        {
        }

        /// <summary>
        /// The viewport setup runs only on the first frame after activation; the maze and all
        /// players then update every frame.
        /// </summary>
        public override void update(GameTime gameTime)
        {
            if (activatePlayers)
            {
                activatePlayers = false;

                BCViewportDivider divider = null;

                // With one drawn player, every player, undrawn AI included, is activated with the
                // full device viewport.
                if (playersToDraw == 1)
                {
                    for (int i = 0; i < players.Length; i++)
                    {
                        players[i].OnActivated(device.Viewport);
                    }
                }
                else
                {
                    // Two drawn players split the screen with the horizontal divider. Three or
                    // more get a vertical split with each half split horizontally, giving four
                    // regions, so with three players one region is unused.
                    if (playersToDraw == 2)
                    {
                        divider = BCHorizontalViewportDivider.instance;
                    }
                    else
                    {
                        divider = new BCTreeViewportDivider(
                            BCVerticalViewportDivider.instance,
                            new BCTreeViewportDivider(
                                BCHorizontalViewportDivider.instance, null, null),
                            new BCTreeViewportDivider(
                                BCHorizontalViewportDivider.instance, null, null));
                    }

                    BCViewport viewport = new BCViewport(device.Viewport, Vector4.Zero);
                    divider.divideViewport(viewport, 4, Vector2.Zero);

                    // Leaf viewports are handed out in order: humans first in array order, then AI
                    // players only if viewAIPlayers. In this branch, AI players that are not shown
                    // get no OnActivated call.
                    BCPooledLinkedList<BCViewport> decemdants = viewport.getLastDecentants();
                    LinkedListNode<BCViewport> node;

                    for (int i = 0; i < players.Length; i++)
                    {
                        if (!playersData[i].isAIPlayer)
                        {
                            node = decemdants.First();
                            players[i].OnActivated(node.Value.viewport);
                            decemdants.Remove(node);
                        }
                    }

                    if (viewAIPlayers)
                    {
                        for (int i = 0; i < players.Length; i++)
                        {
                            if (playersData[i].isAIPlayer)
                            {
                                node = decemdants.First();
                                players[i].OnActivated(node.Value.viewport);
                                decemdants.Remove(node);
                            }
                        }
                    }
                }
            }

            // The maze is updated before the players each frame.
            maze.update(gameTime);

            for(int i = 0; i < players.Length; i++)
            {
                players[i].update(gameTime, device);
            }
        }

        public override void draw(GameTime gameTime)
        {
            // Saved so it can be restored after the per-player draws, and the banner is drawn in
            // this viewport.
            Viewport viewport = device.Viewport;

            for (int i = 0; i < players.Length; i++)
            {
                if (!playersData[i].isAIPlayer)
                {
                    players[i].draw(gameTime, device);
                }
            }

            if (viewAIPlayers)
            {
                for (int i = 0; i < players.Length; i++)
                {
                    if (playersData[i].isAIPlayer)
                    {
                        players[i].draw(gameTime, device);
                    }
                }
            }

            device.Viewport = viewport;

            if (winner != null)
            {
                // Fade example: 0.5 s after the win, alpha is 0.5; from 1 s on it stays at 1
                // because of Math.Min.
                winAlpha += (float)gameTime.ElapsedGameTime.TotalSeconds;
                winComponent.setMaxAlpha(Math.Min(winAlpha, 1));

                winComponent.update(gameTime);
                winComponent.registerForDraw(new Vector4(0, 0, 1, 1));
                BCTextureComponentDrawer.instance.draw(gameTime);

                // Fires on the first frame where winAlpha exceeds 5 seconds; nulling the listener
                // stops repeats.
                if (matchEndListener != null && winAlpha > MAX_WIN_ALPHA)
                {
                    matchEndListener.atMatchEnd(winner);
                    matchEndListener = null;
                }
            }
        }

        /// <summary>
        /// Acts on a pause recorded during the frame. The pausing player must have a HumanCommander
        /// whose control is a GamePadControl, otherwise the casts throw.
        /// </summary>
        public override void atFrameEnd()
        {
            base.atFrameEnd();

            maze.atFrameEnd();

            if (pauseIssued)
            {
                PauseState pauseState = (PauseState)game.stateMachine.getState("PAUSE");
                GamePadControl gamePadControl = (GamePadControl)((HumanCommander)pausingPlayer.getCommander()).getControl();

                // The pause screen is reset with the pausing pad's player index before the state
                // switch.
                pauseState.reset(gamePadControl.getPlayerIndex());

                game.stateMachine.setState("PAUSE");
                pauseIssued = false;
            }
        }

        /// <summary>
        /// Returns null when color is not below the player count.
        /// </summary>
        public Player getPlayer(int color)
        {
            if (players.Length > color)
            {
                return players[color];
            }

            return null;
        }

        public override Song getSong()
        {
            return currentSong;
        }
    }
}
