/*
 * Runs the player-joining screen of a custom game as four panels in a 2x2 grid. The first panel is
 * for the main player, and the other three are extra slots that show no player, AI or a specific
 * controller. Join and leave presses go through addPlayer and removePlayer, which keep an ordered
 * list of extra controllers and redraw the panels, and getExtraPlayer later reads that list by
 * slot. update blinks the "press A" prompts, and reset, called on entering the screen, redraws
 * everything from the chosen player count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Texture;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SyveVel.Util;

namespace Starter.Menu
{
    public class ChoosePlayers
    {
        public MenuState menuState;
        public BCComponent mainComponent;

        public BCComponent pressA_1;
        public BCTextureMultiComponent background1;

        /// <summary>
        /// The display flags say which extra slots still invite a join. update blinks a slot's
        /// prompt only while its flag is true, and keeps it hidden otherwise.
        /// </summary>
        public bool display_PessA_2;
        public BCComponent pressA_2;
        public BCTextureMultiComponent background2;

        public bool display_PessA_3;
        public BCComponent pressA_3;
        public BCTextureMultiComponent background3;

        public bool display_PessA_4;
        public BCComponent pressA_4;
        public BCTextureMultiComponent background4;

        /// <summary>
        /// Current blink level of the prompts, kept in the range 0 to 1 and moved by delta per
        /// second.
        /// </summary>
        private float alpha = 0f;

        /// <summary>
        /// Controllers that joined beyond the main one, in join order. A controller's position in
        /// the list decides which panel, counting from panel 2, shows it.
        /// </summary>
        BCPooledLinkedList<PlayerIndex> extraPlayers = new BCPooledLinkedList<PlayerIndex>();

        /// <summary>
        /// Carries the join (A) and leave (B) listeners attached in the constructor.
        /// </summary>
        public BCComponent playerAddition = new BCContainer(new BCFlowLayoutManager());

        /// <summary>
        /// Either +1 or -1, the direction alpha is moving. It flips at each end, so a full fade in
        /// or out takes about one second.
        /// </summary>
        private float delta = 1f;

        public ChoosePlayers(MenuState menuState)
        {
            this.menuState = menuState;

            BCContainer choosePlayersContainer = new BCContainer(new BCGridLayoutManager(2, 2));

            // Each panel hands back its prompt and background through out parameters, which are
            // stored in the matching fields for later texture and alpha changes.
            choosePlayersContainer.addComponent(createPart("ToBegin", out pressA_1, out background1));
            choosePlayersContainer.addComponent(createPart("ToJoin", out pressA_2, out background2));
            choosePlayersContainer.addComponent(createPart("ToJoin", out pressA_3, out background3));
            choosePlayersContainer.addComponent(createPart("ToJoin", out pressA_4, out background4));

            BCContainer choosePlayersDisplay = new BCContainer(new BCPercentageDisplayLayoutManager(.5f));
            choosePlayersDisplay.addComponent(choosePlayersContainer);
            mainComponent = choosePlayersDisplay;

            // Pressing A on the custom game's next button fades to this screen with pressA_1
            // focused, and that transition calls reset on arrival.
            menuState.customGame.next.addGamePadActivationListener(
                new ChoosePlayersFadeTransition(menuState.fadeLayout, menuState.customGame.next, mainComponent, pressA_1, this), BCGamePadGesture.A);

            // From the first panel, B fades back to the custom game screen's first component,
            // while A starts the game.
            pressA_1.addGamePadActivationListener(
                new GamePadFadeTransitionListener(menuState, MenuState.BACK_SOUND, menuState.fadeLayout,
                                                pressA_1, menuState.customGame.mainComponent, menuState.customGame.firstComponent), BCGamePadGesture.B);

            pressA_1.addGamePadActivationListener(new StartCustomGameListener(menuState), BCGamePadGesture.A);
           

            // Both listeners act only while this screen is the presented one.
            playerAddition.addGamePadActivationListener(new JoinGameListener(this), BCGamePadGesture.A);
            playerAddition.addGamePadActivationListener(new LeaveGameListener(this), BCGamePadGesture.B);
        }

        /// <summary>
        /// pos is 1-based into the join list. A pos past the list's end yields PlayerIndex.One with
        /// AI set to true. Otherwise the method walks pos - 1 links from the first entry. For
        /// example, with joins [Three, Two], pos 2 gives Two as a human player and pos 3 gives an
        /// AI.
        /// </summary>
        public void getExtraPlayer(int pos, out PlayerIndex playerIndex, out bool AI)
        {
            if (pos > extraPlayers.Count())
            {
                playerIndex = PlayerIndex.One;
                AI = true;
            }
            else
            {
                pos--;
                var current = extraPlayers.First();
                while (pos > 0)
                {
                    current = current.Next;
                    pos--;
                }
                playerIndex = current.Value;
                AI = false;
            }
        }

        /// <summary>
        /// Returns true only if the controller was not yet listed and the list had room for
        /// numberOfPlayers - 1 extras, since the main player takes one place. The local added holds
        /// the inverse, so false there means the controller was appended. A duplicate or a full
        /// list returns false but still redraws the panels. For example, with 3 players, two extras
        /// fit and a third join fails.
        /// </summary>
        public bool addPlayer(PlayerIndex player)
        {
            bool added = true;
            int max = menuState.customGame.numberOfPlayers.getValue();
            // addPlayer and removePlayer both lock this object, so each search and change finishes
            // before the other call starts.
            lock (this)
            {
                
                var current = extraPlayers.First();
                while (current != null)
                {
                    if (current.Value == player)
                    {
                        break;
                    }
                    current = current.Next;
                }
                if (current == null && extraPlayers.Count() < max - 1)
                {
                    extraPlayers.AddLast(player);
                    added = false;
                }

                this.updateImages();
                return !added;
            }
            
        }

        /// <summary>
        /// Returns true if the controller was listed and has been removed. Later joiners then move
        /// one panel down, because updateImages renumbers from panel 2.
        /// </summary>
        public bool removePlayer(PlayerIndex player)
        {
            bool removed = false;
            int max = menuState.customGame.numberOfPlayers.getValue();
            lock (this)
            {
               
                var current = extraPlayers.First();
                while (current != null)
                {
                    if (current.Value == player)
                    {
                        break;
                    }
                    current = current.Next;
                }

                if (current != null)
                {
                    removed = true;
                    extraPlayers.Remove(current);
                }

                this.updateImages();
                return removed;
            }
            
        }

        /// <summary>
        /// First resets the slots to AI or empty from the player count, then paints each joined
        /// controller into panels 2, 3 and 4 in list order. For example, a count of 4 with one
        /// joiner Two shows PLAYER_2, AI, AI, and the prompts keep blinking only on panels 3 and 4.
        /// </summary>
        private void updateImages()
        {
            resetExtraPlayerImages(menuState.customGame.numberOfPlayers.getValue());
            var current = extraPlayers.First();
            int index = 2;
            while (current != null)
            {
                updateImage(index, current.Value);
                index++;
                current = current.Next;
            }
        }

        /// <summary>
        /// An index outside 2 to 4 changes nothing, so joiners beyond the third panel are not
        /// drawn. Clearing the flag stops that slot's prompt from blinking.
        /// </summary>
        private void updateImage(int index, PlayerIndex playerIndex)
        {
            if (index == 2)
            {
                display_PessA_2 = false;
                background2.setCurrentTexture(getTextureName(playerIndex));
            }
            if (index == 3)
            {
                display_PessA_3= false;
                background3.setCurrentTexture(getTextureName(playerIndex));
            }
            if (index == 4)
            {
                display_PessA_4 = false;
                background4.setCurrentTexture(getTextureName(playerIndex));
            }
        }

        /// <summary>
        /// These keys match the ones registered in createBackground.
        /// </summary>
        private string getTextureName(PlayerIndex playerIndex)
        {
            if (playerIndex == PlayerIndex.One) return "PLAYER_1";
            if (playerIndex == PlayerIndex.Two) return "PLAYER_2";
            if (playerIndex == PlayerIndex.Three) return "PLAYER_3";
            if (playerIndex == PlayerIndex.Four) return "PLAYER_4";
            return null;
        }

        /// <summary>
        /// Builds one panel: a two-row prompt ("Press" with the A button icon, then the toKey text)
        /// laid over a switchable background. The prompt is returned as pressA, already selected
        /// and without transitions, and the background is returned separately so later code can
        /// change each one.
        /// </summary>
        private BCComponent createPart(string toKey, 
                                        out BCComponent pressA,
                                        out BCTextureMultiComponent background)
        {
            BCContainer STACK = new BCContainer(new BCFlowLayoutManager());
            BCContainer rows = new BCContainer(new BCGridLayoutManager(2, 1));
            STACK.addComponent(rows);

            BCContainer firstRow = new BCContainer(new BCFlowLayoutManager());
            rows.addComponent(firstRow);

            firstRow.addComponent(menuState.menuUtil.createTextComponent("Press"));

            BCTextureComponent aButton = (BCTextureComponent)menuState.menuUtil.createStaticTextureComponent("Content/gameAssets/Menu/Buttons/A");
            firstRow.addComponent(menuState.menuUtil.createFontHeightComponent(aButton));

            BCContainer secondRow = new BCContainer(new BCFlowLayoutManager());
            rows.addComponent(secondRow);

            secondRow.addComponent(menuState.menuUtil.createTextComponent(toKey));

            pressA = STACK;
            pressA.select();
            pressA.setUseTransition(false);

            background = createBackground();

            BCContainer composed = new BCContainer(new BCForegrounfAndBackgroundLayoutManager(true));
            composed.addComponent(menuState.menuUtil.addStaticForeground(background), BCForegroundAndBackgroundType.BACKGROUND);
            composed.addComponent(pressA, BCForegroundAndBackgroundType.FOREGROUND);

            return composed;
        }

        /// <summary>
        /// Starts on "NO". The class only ever switches to the keys registered here: NO, AI and
        /// PLAYER_1 to PLAYER_4.
        /// </summary>
        private BCTextureMultiComponent createBackground()
        {
            BCTextureMultiComponent textureSwitcher = (BCTextureMultiComponent)menuState.menuUtil.createMultiTextureComponent();

            textureSwitcher.addTexture("NO", "Content/gameAssets/Menu/ChoosePlayer/noPlayer");
            textureSwitcher.addTexture("AI", "Content/gameAssets/Menu/ChoosePlayer/AI");
            textureSwitcher.addTexture("PLAYER_1", "Content/gameAssets/Menu/ChoosePlayer/player_1");
            textureSwitcher.addTexture("PLAYER_2", "Content/gameAssets/Menu/ChoosePlayer/player_2");
            textureSwitcher.addTexture("PLAYER_3", "Content/gameAssets/Menu/ChoosePlayer/player_3");
            textureSwitcher.addTexture("PLAYER_4", "Content/gameAssets/Menu/ChoosePlayer/player_4");
            textureSwitcher.setCurrentTexture("NO");
            return textureSwitcher;
        }

        /// <summary>
        /// Each frame hides the three extra prompts, then advances alpha and applies it to pressA_1
        /// and to each extra prompt whose flag is set.
        /// </summary>
        public void update(GameTime gameTime)
        {
            pressA_2.setMaxAlpha(0f);
            pressA_3.setMaxAlpha(0f);
            pressA_4.setMaxAlpha(0f);

            // With delta +1 and a 0.25 s frame, alpha 0.9 would reach 1.15. It is clamped to 1 and
            // delta turns to -1, so alpha falls back toward 0 from the next frame on.
            alpha = alpha + delta * (float) gameTime.ElapsedGameTime.TotalSeconds;
            if (alpha > 1f)
            {
                alpha = 1f;
                delta = -1f;
            }
            if (alpha < 0f)
            {
                alpha = 0f;
                delta = 1f;
            }
            pressA_1.setMaxAlpha(alpha);

            if (display_PessA_2) pressA_2.setMaxAlpha(alpha);
            if (display_PessA_3) pressA_3.setMaxAlpha(alpha);
            if (display_PessA_4) pressA_4.setMaxAlpha(alpha);


        }

        /// <summary>
        /// Sets the first panel to the main gamepad's player and redraws the extra slots. The join
        /// list itself is kept, so earlier joiners appear again.
        /// </summary>
        public void reset()
        {
            PlayerIndex mainPlayer = menuState.gamePadInput_1.getPlayerIndex();
            int playerCount = menuState.customGame.numberOfPlayers.getValue();

            background1.setCurrentTexture(getTextureName(mainPlayer));

            resetExtraPlayerImages(playerCount);
            updateImages();
        }

        /// <summary>
        /// A playerCount of n shows n - 1 slots as AI with a blinking prompt and leaves the rest
        /// empty. A count outside 1 to 4 leaves every slot unchanged.
        /// </summary>
        private void resetExtraPlayerImages(int playerCount)
        {
            if (playerCount == 1)
            {
                display_PessA_2 = false;
                display_PessA_3 = false;
                display_PessA_4 = false;
                
                background2.setCurrentTexture("NO");
                background3.setCurrentTexture("NO");
                background4.setCurrentTexture("NO");
            }
            if (playerCount == 2)
            {
                display_PessA_2 = true;
                display_PessA_3 = false;
                display_PessA_4 = false;
                
                background2.setCurrentTexture("AI");
                background3.setCurrentTexture("NO");
                background4.setCurrentTexture("NO");
            }
            if (playerCount == 3)
            {
                display_PessA_2 = true;
                display_PessA_3 = true;
                display_PessA_4 = false;
                
                background2.setCurrentTexture("AI");
                background3.setCurrentTexture("AI");
                background4.setCurrentTexture("NO");
            }
            if (playerCount == 4)
            {
                display_PessA_2 = true;
                display_PessA_3 = true;
                display_PessA_4 = true;
                
                background2.setCurrentTexture("AI");
                background3.setCurrentTexture("AI");
                background4.setCurrentTexture("AI");
            }
          
        }
    }
}
