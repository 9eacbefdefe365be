/*
 * Builds and shows a message screen saying no storage device is available, with an Ok label that
 * leads back to a chosen menu. The constructor puts three text lines and the Ok label in a grid
 * over an animated background. displayNoStorageMessage only records the request and where Ok
 * should lead. update then retries each frame until the shared fade layout accepts the message,
 * and at that point focus moves to Ok and the aviso sound plays. menuState's main menu must
 * already exist when this is constructed.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Control;
using Microsoft.Xna.Framework;
using SyveVel.Util.Menu.Control.Input;

namespace Starter.Menu
{
    public class NoStorageDevice
    {
        public BCComponent mainComponent; // use to show Message
        public BCComponent okLabel; // use to exit message

        private GamePadFadeTransitionListener transition;

        private bool displayMessage;

        private MenuState menuState;

        public NoStorageDevice(MenuState menuState)
        {
            this.menuState = menuState;

            // Four entries are added below in order: three message lines, then the Ok label.
            BCContainer messageContainer =
                new BCContainer(new BCGridLayoutManager(4, 1));

            messageContainer.addComponent(menuState.menuUtil.addToFlowContainer(
                menuState.menuUtil.createTextComponent("NoStorageLine_1"), BCFlowLayoutManager.CENTERED));
            messageContainer.addComponent(menuState.menuUtil.addToFlowContainer(
                menuState.menuUtil.createTextComponent("NoStorageLine_2"), BCFlowLayoutManager.CENTERED));
            messageContainer.addComponent(menuState.menuUtil.addToFlowContainer(
                menuState.menuUtil.createTextComponent("NoStorageLine_3"), BCFlowLayoutManager.CENTERED));

            okLabel = menuState.menuUtil.addFlowForeground(
                menuState.menuUtil.createTextComponent("Ok"), BCFlowLayoutManager.CENTERED);
            messageContainer.addComponent(okLabel);

            // The default destination is the main menu with its startGame component;
            // displayNoStorageMessage overwrites both targets before each showing.
            transition =
                new GamePadFadeTransitionListener(menuState, MenuState.SELECT_SOUND, menuState.fadeLayout, okLabel,
                menuState.mainMenu.mainComponent, menuState.mainMenu.startGame); // to main menu, start game on play
            // A and B both dismiss the message through the same transition.
            okLabel.addGamePadActivationListener(transition, BCGamePadGesture.A);
            okLabel.addGamePadActivationListener(transition, BCGamePadGesture.B);

            BCComponent messageComponent = menuState.menuUtil.addStaticForeground(messageContainer);

            BCContainer messageFlow = new BCContainer(new BCFlowLayoutManager());

            messageFlow.addComponent(messageComponent);

            mainComponent = messageFlow;
        }

        // call when the FadeManager has been inactive for a while
        // but others might be using it
        public void displayNoStorageMessage(BCComponent fromMenu, BCComponent fromComponent)
        {
            // This only flags the request, because the fade layout may be in use; the actual
            // switch happens in update.
            displayMessage = true;
            this.transition.toMenu = fromMenu;
            this.transition.toComponent = fromComponent;
        }

        public void update(GameTime gameTime)
        {
            if (displayMessage)
            {
                // The request stays pending until the switch succeeds, so the attempt repeats on
                // each update while the fade layout refuses.
                if (displayNoStorageMessageImpl())
                {
                    displayMessage = false;
                }
            }
        }

        private bool displayNoStorageMessageImpl()
        {
            // If setPresentedComponent returns false the switch did not happen, so focus and sound
            // are left untouched and false is returned.
            if (menuState.fadeLayout.setPresentedComponent(mainComponent))
            {
                // The previously focused item is unselected before Ok takes focus, so only one
                // item appears selected.
                menuState.menuManager_1.getFocused().unselect();
                okLabel.select();
                menuState.menuManager_1.setFocused(okLabel);
                menuState.playSound((int)MenuState.SoundIndexes.aviso);
                return true;
            }

            return false;
        }
    }
}
