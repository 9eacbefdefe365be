/*
 * Storage error dialog made of four text lines and an Ok label, centred on screen. Pressing A or B
 * on Ok fades to a return target; the constructor sets this to the options menu with its storage
 * device label focused, and each display call replaces it. displayStorageErrorMessage can be
 * called from any state: it switches the state machine to the menu, stores the return target in
 * the shared transition and raises a flag. update then tries to show the dialog each frame until
 * the fade layout accepts it, after which focus moves to Ok and a sound plays.
 */
using Starter.Match.Maze;
using Starter.Match.Players;
using Microsoft.Xna.Framework;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu
{
    public class StorageDeviceError
    {
        public BCComponent mainComponent;
        public BCComponent okLabel;

        /*
         * Ok GamePad listener builder
         */
        private GamePadFadeTransitionListener transition;

        /*
         * Dynamic variables
         */
        private bool displayMessage;

        /*
         * Global variables
         */
        private MenuState menuState;

        /*
         * Constructor
         */
        public StorageDeviceError(MenuState menuState)
        {
            this.menuState = menuState;

            // Message
            BCContainer storageErrorFlow = new BCContainer(new BCGridLayoutManager(5, 1));
            storageErrorFlow.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("StorageErrorLine_1"), 1));
            storageErrorFlow.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("StorageErrorLine_2"), 1));
            storageErrorFlow.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("StorageErrorLine_3"), 1));
            storageErrorFlow.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("StorageErrorLine_4"), 1));

            // Label
            okLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("Ok"), 1);
            storageErrorFlow.addComponent(okLabel);

            // Prepare transition
            transition = new GamePadFadeTransitionListener(
                   menuState,
                   Sounds.MENU_SELECT,
                   menuState.fadeLayout,
                   okLabel,
                   menuState.options.mainComponent,
                   menuState.options.selectStorageDeviceLabel
                   );

            // Connect GamePad to transition
            okLabel.addGamePadActivationListener(transition, BCGamePadGesture.A);
            okLabel.addGamePadActivationListener(transition, BCGamePadGesture.B);

            // Center it
            BCComponent contentLayout = menuState.menuUtil.addStaticForeground(storageErrorFlow);
            BCContainer mainContainer = new BCContainer(new BCFlowLayoutManager());
            mainContainer.addComponent(contentLayout);
            mainComponent = mainContainer;
        }

        /*
         * Mark the messagde to be displayed in the next update
         */
        public void displayStorageErrorMessage(BCComponent fromMenu, BCComponent fromComponent)
        {
            // Correct current state
            if (this.menuState.game.stateMachine.getCurrentState() != this.menuState) 
            {
                // Switches to the menu state by name whenever another state is current, since the
                // dialog is presented through the menu's fade layout.
                this.menuState.game.stateMachine.setState("MENU");
            }

            displayMessage = true;

            // Overrides the constructor's return target. If this is called twice before Ok is
            // pressed, the last caller's target wins.
            transition.toMenu = fromMenu;
            transition.toComponent = fromComponent;
        }

        /*
         * Display the storage error message
         */
        public void update(GameTime gameTime)
        {
            // The show attempt only runs while the flag is set, and the flag stays set until
            // setPresentedComponent reports success.
            if (displayMessage && displayStorageErrorMessageImpl())
            {
                displayMessage = false;
            }
        }

        /*
         * Display the storage error message
         */
        private bool displayStorageErrorMessageImpl()
        {
            // When the fade layout does not take the component this returns false, and update
            // tries again on the next frame.
            if (menuState.fadeLayout.setPresentedComponent(mainComponent))
            {
                // Select label container
                menuState.menuManager_1.getFocused().unselect();
                okLabel.select();
                menuState.menuManager_1.setFocused(okLabel);

                // Signal
                menuState.playSound(Sounds.MENU_BACK);

                return true;
            }
            return false;
        }
    }
}
