/*
 * Builds a message screen of three text lines and an Ok entry, and shows it on request.
 * displayCantDisplayStorageMessage only points the Ok transition at the caller's screen and raises
 * a flag. update, called each frame, then asks the fade layout to present the screen and keeps
 * asking until it accepts. On success, focus moves to Ok and the error sound plays. Pressing A or
 * B on Ok fades back to the recorded screen.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Container;
using Microsoft.Xna.Framework;
using SyveVel.Util.Menu.Control.Input;

namespace Starter.Menu
{
    /// <summary>
    /// Message screen for when the storage device selector cannot be shown. Its Ok button returns
    /// to the screen that requested it.
    /// </summary>
    public class CantDisplayStorageDevice
    {
        public BCComponent mainComponent;
        public BCComponent okLabel;
        GamePadFadeTransitionListener transition;
        /// <summary>
        /// Stays set across frames until the fade layout accepts the screen, so a request made
        /// while it refuses is retried on each update.
        /// </summary>
        bool displayMessage = false;
        MenuState menuState;

        public CantDisplayStorageDevice(MenuState menuState)
        {
            this.menuState = menuState;

            // Four rows: the three message lines and the Ok entry.
            BCContainer fistPart = new BCContainer(new BCGridLayoutManager(4, 1));
            fistPart.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("CantDisplayStorageLine_1"), 1));
            fistPart.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("CantDisplayStorageLine_2"), 1));
            fistPart.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("CantDisplayStorageLine_3"), 1));

            okLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("Ok"), 1);
            fistPart.addComponent(okLabel);

            // The target is set to the main menu here. displayCantDisplayStorageMessage replaces it
            // with the caller's screen before every display.
            transition = new GamePadFadeTransitionListener(menuState, MenuState.SELECT_SOUND, menuState.fadeLayout, okLabel, menuState.mainMenu.mainComponent, menuState.mainMenu.startGame);

            // A and B share one transition, so confirming and backing out both return to the same
            // screen.
            okLabel.addGamePadActivationListener(transition, BCGamePadGesture.A);
            okLabel.addGamePadActivationListener(transition, BCGamePadGesture.B);

            BCComponent cantDisplayStorageOutOfScreen = menuState.menuUtil.addStaticForeground(fistPart);

            BCContainer storageContainer = new BCContainer(new BCFlowLayoutManager());

            storageContainer.addComponent(cantDisplayStorageOutOfScreen);

            mainComponent = storageContainer;
        }

        public void displayCantDisplayStorageMessage(BCComponent fromMenu, BCComponent fromComponent)
        {
            displayMessage = true;

            // Calling again before the screen shows just replaces the target, so the latest
            // caller's screen is the one Ok returns to.
            transition.toMenu = fromMenu;
            transition.toComponent = fromComponent;
        }

        public void update(GameTime gameTime)
        {
            if (displayMessage)
            {
                if (displayCantDisplayStorageMessageImpl())
                {
                    displayMessage = false;
                }
            }
        }

        private bool displayCantDisplayStorageMessageImpl()
        {
            if (menuState.fadeLayout.setPresentedComponent(mainComponent))
            {
                // Needs a focused component on menuManager_1; the old one is unselected first so
                // only Ok shows as selected.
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
