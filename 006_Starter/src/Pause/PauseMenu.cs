/*
 * Builds the pause dialog with the MenuUtil owned by the MENU state: a five-row grid holding a
 * title row and four text items, framed by a static foreground and wrapped in a flow container
 * exposed as mainComponent. Continue and Quit get A-button listeners here, while ViewControls and
 * ViewPowerups are exposed as fields with no listener attached. The MENU state must already be
 * registered when this runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Starter.Menu;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu;

namespace Starter.Pause
{
    public class PauseMenu
    {

        public BCComponent viewControlsLabel;
        public BCComponent viewPowerupsLabel;
        public BCComponent mainComponent;
        public BCComponent pauseTitle;
        public BCComponent firstComponent;
        
        public PauseMenu(Game1 game)
        {
            // The cast throws if the MENU entry is not a MenuState.
            MenuUtil menuUtil = ((MenuState)game.stateMachine.getState(Game1.MENU)).menuUtil;
            // Five rows, one column: the title row plus four items, filled in the order they are
            // added.
            BCContainer frameContainer = new BCContainer(new BCGridLayoutManager(5, 1));

            BCContainer labelsContainer = new BCContainer(new BCFlowLayoutManager());
            frameContainer.addComponent(labelsContainer);

            pauseTitle = menuUtil.createTextComponent("Pause");
            labelsContainer.addComponent(pauseTitle);

            BCComponent continueLabel = menuUtil.addFlowForeground(menuUtil.createTextComponent("Continue"), 0);
            continueLabel.addGamePadActivationListener(new ContinueActivationListener(game), BCGamePadGesture.A);
            frameContainer.addComponent(continueLabel);

            viewControlsLabel = menuUtil.addFlowForeground(menuUtil.createTextComponent("ViewControls"), 0);
            frameContainer.addComponent(viewControlsLabel);

            viewPowerupsLabel = menuUtil.addFlowForeground(menuUtil.createTextComponent("ViewPowerups"), 0);
            frameContainer.addComponent(viewPowerupsLabel);

            BCComponent quitLabel = menuUtil.addFlowForeground(menuUtil.createTextComponent("Quit"), 0);
            quitLabel.addGamePadActivationListener(new QuitActivationListener(game), BCGamePadGesture.A);
            frameContainer.addComponent(quitLabel);


            MenuState menuState = ((MenuState)game.stateMachine.getState(Game1.MENU));
            MenuUtil util = menuUtil;
            MenuState state = menuState;

            // Up/down navigation links only these four items in this order, so the title is left
            // out.
            util.organizeVerticalMovement(state,
                continueLabel,
                viewControlsLabel,
                viewPowerupsLabel,
                quitLabel
                );

            // The whole grid is framed as one component before being placed in the dialog.
            BCComponent spr2 = menuUtil.addStaticForeground(frameContainer);

            BCContainer dialogContainer = new BCContainer(new BCFlowLayoutManager());
            dialogContainer.addComponent(spr2);

            mainComponent = dialogContainer;
            // Holds the Continue item, the top entry of the navigation list.
            firstComponent = continueLabel;
        }
    }
}
