/*
 * Builds the level-select menu screen and tracks the chosen level. The screen stacks a level row,
 * changed with left and right, yes/no toggles for AI players and powerups, and a Begin entry that
 * starts the challenge. Vertical focus moves through these four entries, and B on any of them
 * fades back to the main menu. The constructor also hooks A on the main menu's start entry to open
 * this screen, so the main menu must be built first. advanceLevel and reverseLevel keep the level
 * between 1 and the game's current challenge.
 */
using Microsoft.Xna.Framework;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Texture;
using Starter.Match.Players.Controls;
using SyveVel.Common.Bounding;

namespace Starter.Menu
{
    public class LevelSelect
    {
        public SyveVel.Util.Menu.BCComponent mainComponent;

        public SyveVel.Util.Menu.BCComponent selectLevelMessage;
        public BCTextureNumberComponent selectLevelNumber;
        private int level;

        public BCTextureMultiComponent viewAIPlayers;

        public BCTextureMultiComponent usePowerups;
        public MenuState menuState;

        public LevelSelect(MenuState menuState)
        {
            this.menuState = menuState;

            // Holds the four rows in the order they are added below: level, AI players, powerups,
            // Begin.
            BCContainer mainContainer = new BCContainer(new BCGridLayoutManager(4, 1));

            //SelectLevel
            BCContainer selectLevelTemporal = new BCContainer(new BCGridLayoutManager(1, 2));
            mainContainer.addComponent(selectLevelTemporal);

            selectLevelMessage = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("LevelSelect"));
            // Right and left on the label raise and lower the level through the two listeners.
            selectLevelMessage.addGamePadActivationListener(new AddLevelListener(this), BCGamePadGesture.RIGHT);
            selectLevelMessage.addGamePadActivationListener(new SubstractLevelListener(this), BCGamePadGesture.LEFT);
            selectLevelTemporal.addComponent(selectLevelMessage);

            // The cast depends on createNumberComponent returning a BCTextureNumberComponent.
            selectLevelNumber = (BCTextureNumberComponent)menuState.menuUtil.createNumberComponent(3);
            BCComponent numberForeground = menuState.menuUtil.addPercentageForeground(menuState.menuUtil.createNumberComponent(
                                                                                                            selectLevelNumber), 0.75f);

            // The displayed number starts at the current challenge.
            selectLevelNumber.setValue(menuState.game.getCurrentChallenge());

            // The number display is tied to the label's focus through a PairFocusListener.
            selectLevelMessage.addFocusListener(new PairFocusListener(numberForeground));
            selectLevelTemporal.addComponent(numberForeground);

            //viewAIPlayers
            BCContainer viewAIPlayerssTemporal = new BCContainer(new BCBorderLayoutManager());
            mainContainer.addComponent(viewAIPlayerssTemporal);

            BCComponent viewAIPlayersMessage = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("ViewAIPlayers"));
            viewAIPlayerssTemporal.addComponent(viewAIPlayersMessage, BCBorderLayoutPosition.LEFT);
            
            // Yes/no toggle that is flipped by A on its label through YesNoListener; the cast
            // depends on createYesNoComponent returning a BCTextureMultiComponent.
            viewAIPlayers = (BCTextureMultiComponent)menuState.menuUtil.createYesNoComponent();
            BCComponent viewAIPlayersForeground = menuState.menuUtil.addStaticForeground(viewAIPlayers);

            BCContainer viewAIPlayersForegroundTemporal = new BCContainer(new BCBorderLayoutManager());
            viewAIPlayersForegroundTemporal.addComponent(viewAIPlayersForeground, BCBorderLayoutPosition.LEFT);
            viewAIPlayerssTemporal.addComponent(viewAIPlayersForegroundTemporal, BCBorderLayoutPosition.CENTER);

            viewAIPlayersMessage.addGamePadActivationListener(new YesNoListener(viewAIPlayers, menuState), BCGamePadGesture.A);
            viewAIPlayersMessage.addFocusListener(new PairFocusListener(viewAIPlayersForegroundTemporal));

            //usePowerup
            BCContainer usePowerupstemporal = new BCContainer(new BCBorderLayoutManager());
            mainContainer.addComponent(usePowerupstemporal);

            BCComponent usePowerupsMessage = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("UsePowerups"));
            usePowerupstemporal.addComponent(usePowerupsMessage, BCBorderLayoutPosition.LEFT);
            
            usePowerups = (BCTextureMultiComponent)menuState.menuUtil.createYesNoComponent();
            BCComponent usePowerupsForeground = menuState.menuUtil.addStaticForeground(usePowerups);

            BCContainer usePowerupsForegroundTemporal = new BCContainer(new BCBorderLayoutManager());
            usePowerupsForegroundTemporal.addComponent(usePowerupsForeground, BCBorderLayoutPosition.LEFT);
            usePowerupstemporal.addComponent(usePowerupsForegroundTemporal, BCBorderLayoutPosition.CENTER);

            usePowerupsMessage.addGamePadActivationListener(new YesNoListener(usePowerups, menuState), BCGamePadGesture.A);
            usePowerupsMessage.addFocusListener(new PairFocusListener(usePowerupsForegroundTemporal));


            //Begin
            BCComponent beginMessage = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("Begin"), 1);
            mainContainer.addComponent(beginMessage);
            beginMessage.addGamePadActivationListener(new StartChallengeGameListener(menuState), BCGamePadGesture.A);

            //Define main component
            BCContainer main = new BCContainer(new BCFlowLayoutManager());
            main.addComponent(menuState.menuUtil.addStaticForeground(mainContainer));
            mainComponent = main;

            //Configure the menu
            menuState.menuUtil.organizeVerticalMovement(menuState, selectLevelMessage, viewAIPlayersMessage,
                                                                   usePowerupsMessage, beginMessage);

            // Opening this screen from the main menu's start entry; the listener receives this
            // screen and its first entry, the level label.
            menuState.mainMenu.startGame.addGamePadActivationListener(new ToLevelSelectListener(menuState.fadeLayout, menuState.mainMenu.startGame, mainComponent,
                                                                                                selectLevelMessage, this),
                                                                                                BCGamePadGesture.A);

            addBackBehavior(selectLevelMessage);
            addBackBehavior(viewAIPlayersMessage);
            addBackBehavior(usePowerupsMessage);
            addBackBehavior(beginMessage);
            
        }

        /// <summary>
        /// Registers B on the given entry to play the back sound and fade from it to the main menu,
        /// passing the main menu's component and start entry.
        /// </summary>
        private void addBackBehavior(BCComponent component)
        {
            component.addGamePadActivationListener(new GamePadFadeTransitionListener(menuState, MenuState.BACK_SOUND, menuState.fadeLayout,
                                                                  component, 
                                                                  menuState.mainMenu.mainComponent,
                                                                  menuState.mainMenu.startGame), BCGamePadGesture.B);
        }

        /// <summary>
        /// Raises the level by one; if it would go past the current challenge, it is clamped there
        /// and false is returned. For example, with challenge 5 and level 5, the level becomes 6,
        /// is set back to 5, and the method returns false.
        /// </summary>
        public bool advanceLevel()
        {
            level++;
            if (level > menuState.game.getCurrentChallenge())
            {
                level = menuState.game.getCurrentChallenge();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lowers the level by one and never below 1; reaching 1 also returns false. For example,
        /// level 2 becomes 1 and returns false, while level 3 becomes 2 and returns true.
        /// </summary>
        public bool reverseLevel()
        {
            level--;
            if (level <= 1)
            {
                level = 1;
                return false;
            }
            return true;
        }

        public int getLevel()
        {
            return level;
        }

        /// <summary>
        /// Sets both the level counter and the displayed number back to the current challenge.
        /// </summary>
        public void reset()
        {
            level = menuState.game.getCurrentChallenge();
            selectLevelNumber.setValue(menuState.game.getCurrentChallenge());
        }
    }
}
