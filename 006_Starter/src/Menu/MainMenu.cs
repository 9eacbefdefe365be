/*
 * Builds the main menu: a one-column grid of text options inside a flow container, placed on the
 * left of a border layout. Vertical navigation links the options in display order. In trial mode
 * there are five rows: buying opens the marketplace and exit shows the full-game description.
 * Otherwise there are four rows and exit quits. removeBuyOption converts a trial-mode menu into
 * the full layout in place.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class MainMenu
    {
        BCContainer optionsContainer;

        public BCComponent mainComponent;

        public BCComponent startGame;
        public BCComponent custom;
        public BCComponent options;
        public BCComponent buyGame;
        public BCComponent exit;

        MenuState menuState;

        public MainMenu(MenuState menuState, bool wasTrialMode)
        {
            this.menuState = menuState;
            //main menu
            if (wasTrialMode)
            {
                // Row count must match the options added below: five with the buy entry, four
                // without.
                optionsContainer = new BCContainer(new BCGridLayoutManager(5, 1));
            }
            else
            {
                optionsContainer = new BCContainer(new BCGridLayoutManager(4, 1));
            }

            startGame = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent(("SinglePlayer")), 0);
            optionsContainer.addComponent(startGame);
            custom = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent(("Custom")), 0);
            optionsContainer.addComponent(custom);
            options = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent(("Options")), 0);
            optionsContainer.addComponent(options);
            if (wasTrialMode)
            {
                buyGame = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent(("BuyGame")), 0);
                optionsContainer.addComponent(buyGame);
            }
            exit = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent(("Exit")), 0);
            optionsContainer.addComponent(exit);

            // Wraps the grid in a flow container and pins it to the LEFT slot of a border layout;
            // mainComponent is this outer container.
            BCContainer temp = new BCContainer(new BCFlowLayoutManager(2, 1));
            temp.addComponent(optionsContainer);
            BCContainer temp2 = new BCContainer(new BCBorderLayoutManager());
            temp2.addComponent(temp, BCBorderLayoutPosition.LEFT);

            //organize structure
            if (wasTrialMode)
            {
                // Argument order is the up/down navigation order, matching the grid order.
                menuState.menuUtil.organizeVerticalMovement(menuState,
                    startGame, custom, options, buyGame, exit);
            }
            else
            {
                menuState.menuUtil.organizeVerticalMovement(menuState,
                    startGame, custom, options, exit);
            }

            mainComponent = temp2;

            //set exits
            if (wasTrialMode)
            {
                // Success and error both return to the main menu with the single-player entry
                // focused.
                buyGame.addGamePadActivationListener(new DisplayMarketplaceListener(menuState, mainComponent, startGame, mainComponent, startGame), BCGamePadGesture.A);
                exit.addGamePadActivationListener(new DisplayFullGameExitListener(menuState, mainComponent, startGame), BCGamePadGesture.A);
            }
            else
            {
                // Outside trial mode, exit quits directly.
                exit.addGamePadActivationListener(new ExitListener(menuState.game), BCGamePadGesture.A);
            }
        }

        /// <summary>
        /// Expects a menu built in trial mode, since it removes buyGame. Null arguments default to
        /// the main menu with startGame focused. It relinks navigation without the buy entry, shows
        /// the target menu if another one is presented and moves focus. It then shrinks the grid to
        /// four rows, relays out, and swaps exit's A action to quitting.
        /// </summary>
        public void removeBuyOption(BCComponent nextMenu, BCComponent nextComponent)
        {
            if (nextMenu == null || nextComponent == null)
            {
                nextMenu = mainComponent;
                nextComponent = startGame;
            }

            menuState.menuUtil.organizeVerticalMovement(menuState, startGame, custom, options, exit);

            if (menuState.fadeLayout.getPresentedComponent() != nextMenu)
            {
                menuState.fadeLayout.setPresentedComponent(nextMenu);
            }

            // The old focus is unselected first so only the new target stays selected.
            menuState.menuManager_1.getFocused().unselect();
            menuState.menuManager_1.setFocused(nextComponent);
            nextComponent.select();

            optionsContainer.removeComponent(buyGame);
            optionsContainer.setLayoutManager(new BCGridLayoutManager(4, 1));
            menuState.layoutComponents();

            // Existing A listeners are cleared first, so exit no longer shows the full-game
            // description.
            exit.removeGamePadActivationListeners(BCGamePadGesture.A);
            exit.addGamePadActivationListener(new ExitListener(menuState.game), BCGamePadGesture.A);
        }
    }
}
