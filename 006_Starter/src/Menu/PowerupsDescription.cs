/*
 * Builds a two-page help screen showing six powerups, three per page, each as an icon beside two
 * text lines. It also wires gamepad navigation between the pages and the menu it was opened from.
 * The constructor calls createPowerupsPage twice, and each call stacks three createInstruction
 * rows above a text button and returns the page root and its button. Five fade-transition
 * listeners then link them. A on fromComponent opens page 1. A on page 1's button goes to page 2,
 * and B returns to fromMenu. B on page 2's button goes back to page 1, and A closes to fromMenu.
 * Forward moves play SELECT_SOUND and backward moves play BACK_SOUND.
 */
using SyveVel.Util.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.FileSystem;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu {
    public class PowerupsDescription {
        /// <summary>
        /// Root component of page 1; mainComponent_2 holds page 2.
        /// </summary>
        public BCComponent mainComponent_1;
        public BCComponent mainComponent_2;

        /// <summary>
        /// fadeLayout performs every transition. fromMenu and fromComponent are the component and
        /// focus target that fromComponent's A leaves from and that both pages return to.
        /// </summary>
        public PowerupsDescription(MenuState menuState, BCFadeLayoutManager fadeLayout, BCComponent fromMenu, BCComponent fromComponent) {
            BCComponent mainButton_1;
            createPowerupsPage(menuState, "Content/gameAssets/Items/Icons/domain", "PowerupDomain_1", "PowerupDomain_2",
                "Content/gameAssets/Items/Icons/sendBack", "PowerupSendBack_1", "PowerupSendBack_2",
                "Content/gameAssets/Items/Icons/bomb", "PowerupBomb_1", "PowerupBomb_2",
                "Next", out mainComponent_1, out mainButton_1);

            // Both pages are built before any listener is added, because page 1's forward listener
            // needs mainButton_2 as its target.
            BCComponent mainButton_2;
            createPowerupsPage(menuState, "Content/gameAssets/Items/Icons/slippery", "PowerupSlippery_1", "PowerupSlippery_2",
                "Content/gameAssets/Items/Icons/speed", "PowerupSpeed_1", "PowerupSpeed_2",
                "Content/gameAssets/Items/Icons/solve", "PowerupSolve_1", "PowerupSolve_2",
                "Ok", out mainComponent_2, out mainButton_2);

            //fromPage -> pag 1
            fromComponent.addGamePadActivationListener(
                new GamePadFadeTransitionListener(menuState, MenuState.SELECT_SOUND, fadeLayout,
                fromComponent, mainComponent_1, mainButton_1), BCGamePadGesture.A);

            //pag 1 -> pag 2
            mainButton_1.addGamePadActivationListener(
                new GamePadFadeTransitionListener(menuState, MenuState.SELECT_SOUND, fadeLayout,
                mainButton_1, mainComponent_2, mainButton_2), BCGamePadGesture.A);

            //pag 1 -> fromPage (return / undo)
            mainButton_1.addGamePadActivationListener(
                new GamePadFadeTransitionListener(menuState, MenuState.BACK_SOUND, fadeLayout,
                mainButton_1, fromMenu, fromComponent), BCGamePadGesture.B);

            //pag 2 -> pag 1 (return / undo)
            mainButton_2.addGamePadActivationListener(
                new GamePadFadeTransitionListener(menuState, MenuState.BACK_SOUND, fadeLayout,
                mainButton_2, mainComponent_1, mainButton_1), BCGamePadGesture.B);

            //pag 2 --> fromPage
            mainButton_2.addGamePadActivationListener(
                new GamePadFadeTransitionListener(menuState, MenuState.SELECT_SOUND, fadeLayout,
                mainButton_2, fromMenu, fromComponent), BCGamePadGesture.A);
        }

        /// <summary>
        /// The out parameters return the page root and its button, which is where the constructor
        /// attaches the gamepad listeners.
        /// </summary>
        private void createPowerupsPage(MenuState menuState, string powerUpImage_1, string powerUpFirstLine_1, string powerUpSecondLine_1,
            string powerUpImage_2, string powerUpFirstLine_2, string powerUpSecondLine_2, string powerUpImage_3, string powerUpFirstLine_3,
            string powerUpSecondLine_3, string buttonText, out BCComponent mainComponent, out BCComponent mainButton) {

            // The border layout places the instruction rows at TOP and the button at BOTTOM.
            BCContainer mainContainer = new BCContainer(new BCBorderLayoutManager());

            // The grid has three rows, one for each createInstruction call below.
            BCContainer textContainer = new BCContainer(new BCGridLayoutManager(3, 1));
            mainContainer.addComponent(textContainer, BCBorderLayoutPosition.TOP);

            textContainer.addComponent(createInstruction(menuState, powerUpImage_1, powerUpFirstLine_1, powerUpSecondLine_1));
            textContainer.addComponent(createInstruction(menuState, powerUpImage_2, powerUpFirstLine_2, powerUpSecondLine_2));
            textContainer.addComponent(createInstruction(menuState, powerUpImage_3, powerUpFirstLine_3, powerUpSecondLine_3));

            // mainButton is the wrapper that addFlowForeground returns, not the bare text
            // component, so listeners attach to the wrapper.
            mainButton = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent(buttonText), 1);
            mainContainer.addComponent(mainButton, BCBorderLayoutPosition.BOTTOM);

            BCContainer horizontalContainer = new BCContainer(new BCFlowLayoutManager());
            // The page root is a flow container around the static-foreground-wrapped border
            // container, and it is what callers fade to.
            horizontalContainer.addComponent(menuState.menuUtil.addStaticForeground(mainContainer));

            mainComponent = horizontalContainer;
        }

        private BCComponent createInstruction(MenuState menuState, string powerup, string descriptionLine_1, string descriptionLine_2) {
            BCContainer itemContainer = new BCContainer(new BCFlowLayoutManager(0, 0));
            // The icon is wrapped to keep its aspect ratio, then sized relative to font height
            // with a factor of 2.
            itemContainer.addComponent(menuState.menuUtil.createFontHeightComponent(menuState.menuUtil.addToPreserveAspectContainer(menuState.menuUtil.createStaticTextureComponent(powerup)), 2f));

            // The two description lines sit one above the other in a two-row grid to the right of
            // the icon.
            BCContainer descriptionContainer = new BCContainer(new BCGridLayoutManager(2, 1));
            itemContainer.addComponent(descriptionContainer);
                
            descriptionContainer.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent(descriptionLine_1), 0));
            descriptionContainer.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent(descriptionLine_2), 0));

            itemContainer.select();
            return itemContainer;
        }
    }
}
