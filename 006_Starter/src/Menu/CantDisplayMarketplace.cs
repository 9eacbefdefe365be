/*
 * Builds and shows a screen saying the marketplace can't be displayed. The constructor lays out
 * five text lines, with a player-number icon inside the fourth, plus an Ok label whose A or B
 * press fades to a target menu. displayNoMarketplaceMessage picks the icon for the first gamepad's
 * player and sets where Ok returns. update then keeps trying each frame to present the screen
 * until the fade layout accepts it.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Container;
using Microsoft.Xna.Framework;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu
{
    public class CantDisplayMarketplace
    {
        public BCComponent mainComponent;
        public BCComponent okLabel;
        public BCTextureMultiComponent mainPlayerComponent;
        GamePadFadeTransitionListener transition;
        /// <summary>
        /// Set by displayNoMarketplaceMessage and cleared by update once the fade layout has taken
        /// the screen. While it is true, update retries on every frame.
        /// </summary>
        bool displayMessage = false;
        MenuState menuState;

        public CantDisplayMarketplace(MenuState menuState)
        {
            this.menuState = menuState;

            BCContainer fistPart = new BCContainer(new BCGridLayoutManager(6, 1));
            fistPart.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("NoMarketLine_1"), 1));
            fistPart.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("NoMarketLine_2"), 1));
            fistPart.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("NoMarketLine_3"), 1));

            BCContainer line_4_container = new BCContainer(new BCFlowLayoutManager());
            BCComponent line_4_1 = menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("NoMarketLine_4_A"), 1);
            line_4_container.addComponent(line_4_1);
            // The player icon has one texture per controller, keyed "1" to "4", and starts at "1"
            // until displayNoMarketplaceMessage picks the actual one. It is wrapped and placed
            // between the two text halves of the fourth line.
            mainPlayerComponent = (BCTextureMultiComponent)menuState.menuUtil.createMultiTextureComponent();
            mainPlayerComponent.addTexture("1", "Content/gameAssets/Menu/Buttons/player_1");
            mainPlayerComponent.addTexture("2", "Content/gameAssets/Menu/Buttons/player_2");
            mainPlayerComponent.addTexture("3", "Content/gameAssets/Menu/Buttons/player_3");
            mainPlayerComponent.addTexture("4", "Content/gameAssets/Menu/Buttons/player_4");
            mainPlayerComponent.setCurrentTexture("1");
            BCComponent suit = menuState.menuUtil.createFontHeightComponent(mainPlayerComponent);
            line_4_container.addComponent(suit);
            BCComponent line_4_2 = menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("NoMarketLine_4_B"), 1);
            line_4_container.addComponent(line_4_2);
            fistPart.addComponent(line_4_container);

            fistPart.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("NoMarketLine_5"), 1));

            okLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("Ok"), 1);
            fistPart.addComponent(okLabel);

            // The destination starts as the main menu's start-game entry. Each
            // displayNoMarketplaceMessage call overwrites it, so Ok returns to wherever the caller
            // came from.
            transition = new GamePadFadeTransitionListener(menuState, MenuState.SELECT_SOUND, menuState.fadeLayout, okLabel, menuState.mainMenu.mainComponent, menuState.mainMenu.startGame);

            // The same listener serves A and B, so both buttons leave the screen the same way.
            okLabel.addGamePadActivationListener(transition, BCGamePadGesture.A);
            okLabel.addGamePadActivationListener(transition, BCGamePadGesture.B);


            // The finished column is wrapped as a static foreground and put in a flow container,
            // and that outer container is what the fade layout presents.
            BCComponent cantDisplayMarketplaceOutOfScreen = menuState.menuUtil.addStaticForeground(fistPart);

            BCContainer marketplaceContainer = new BCContainer(new BCFlowLayoutManager());

            marketplaceContainer.addComponent(cantDisplayMarketplaceOutOfScreen);

            mainComponent = marketplaceContainer;
        }

        public void displayNoMarketplaceMessage(BCComponent fromMenu, BCComponent fromComponent)
        {
            // The icon follows the player index of the first gamepad input, so the message names
            // the controller that is driving the menu.
            if (menuState.gamePadInput_1.getPlayerIndex() == PlayerIndex.One)
            {
                mainPlayerComponent.setCurrentTexture("1");
            }
            else if (menuState.gamePadInput_1.getPlayerIndex() == PlayerIndex.Two)
            {
                mainPlayerComponent.setCurrentTexture("2");
            }
            else if (menuState.gamePadInput_1.getPlayerIndex() == PlayerIndex.Three)
            {
                mainPlayerComponent.setCurrentTexture("3");
            }
            else if (menuState.gamePadInput_1.getPlayerIndex() == PlayerIndex.Four)
            {
                mainPlayerComponent.setCurrentTexture("4");
            }
            // Nothing is shown yet, because update presents the screen on a later frame.
            displayMessage = true;

            // Retargeting the shared transition here makes Ok fade back to fromMenu and focus
            // fromComponent.
            transition.toMenu = fromMenu;
            transition.toComponent = fromComponent;
            
        }

        public void update(GameTime gameTime)
        {
            if (displayMessage)
            {
                // setPresentedComponent can return false. In that case the flag stays set and the
                // next update tries again.
                if (displayNoMarketplaceMessageImpl())
                {
                    displayMessage = false;
                }
            }

        }

        private bool displayNoMarketplaceMessageImpl()
        {
            // Only when the fade layout accepts the screen does focus move from the current item
            // to Ok and the error sound play. Otherwise nothing changes and false is returned.
            if (menuState.fadeLayout.setPresentedComponent(mainComponent))
            {
                menuState.menuManager_1.getFocused().unselect();
                okLabel.select();
                menuState.menuManager_1.setFocused(okLabel);
                menuState.playSound(MenuState.ERROR_SOUND);
                return true;
            }
            return false;
        }
    }
}
