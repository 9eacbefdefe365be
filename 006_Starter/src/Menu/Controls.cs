/*
 * Builds the controls help page: a column of eight rows, where seven rows pair a button icon with
 * a text and the last is an Ok label, all centred in a flow container. Fade transitions are wired
 * both ways. Pressing A on fromComponent fades to this page with Ok focused, and pressing A or B
 * on Ok fades back to fromMenu with fromComponent focused. Both transitions run through the given
 * fadeLayout.
 */
using System;
using System.Linq;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using Microsoft.Xna.Framework;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu
{
    public class Controls
    {
        /// <summary>
        /// The root container of the page; it is the target of the transition from fromComponent.
        /// </summary>
        public BCComponent mainComponent;
        public Controls(
            MenuState menuState, 
            BCFadeLayoutManager fadeLayout, 
            BCComponent fromMenu,
            BCComponent fromComponent)
        {
            // Controls
            BCContainer controls = new BCContainer(new BCGridLayoutManager(8, 1));

            // Instructions
            controls.addComponent(createInstruction(menuState, "Content/gameAssets/Menu/Buttons/LeftThumbstick", "MoveCamera"));
            controls.addComponent(createInstruction(menuState, "Content/gameAssets/Menu/Buttons/RightThumbstick", "MoveMaze"));
            controls.addComponent(createInstruction(menuState, "Content/gameAssets/Menu/Buttons/B", "AttackRed"));
            controls.addComponent(createInstruction(menuState, "Content/gameAssets/Menu/Buttons/X", "AttackBlue"));
            controls.addComponent(createInstruction(menuState, "Content/gameAssets/Menu/Buttons/A", "AttackGreen"));
            controls.addComponent(createInstruction(menuState, "Content/gameAssets/Menu/Buttons/Y", "AttackYellow"));
            controls.addComponent(createInstruction(menuState, "Content/gameAssets/Menu/Buttons/Start", "PauseGame"));

            // Ok is the only row that gets activation listeners; the instruction rows just
            // display.
            BCComponent okLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("Ok"), 1);
            controls.addComponent(okLabel);

            // Auto-center
            BCContainer mainContainer = new BCContainer(new BCFlowLayoutManager());
            mainContainer.addComponent(menuState.menuUtil.addStaticForeground(controls));
            // Assigned before the transition from fromComponent is built, because that listener
            // takes mainComponent as its target.
            mainComponent = mainContainer;

            // Return: Ok
            okLabel.addGamePadActivationListener(
                new GamePadFadeTransitionListener(
                    menuState,
                    Sounds.MENU_SELECT,
                    fadeLayout,
                    okLabel,
                    fromMenu,
                    fromComponent
                ),
                BCGamePadGesture.A
                );
            // A second, separate listener instance for B, so A and B both leave the page the same
            // way.
            okLabel.addGamePadActivationListener(
                new GamePadFadeTransitionListener(
                    menuState,
                    Sounds.MENU_SELECT,
                    fadeLayout,
                    okLabel,
                    fromMenu,
                    fromComponent
                ),
                BCGamePadGesture.B
                );

            // Transition from main menu to controls
            fromComponent.addGamePadActivationListener(
                new GamePadFadeTransitionListener(
                    menuState,
                    Sounds.MENU_SELECT,
                    fadeLayout,
                    fromComponent,
                    mainComponent,
                    okLabel
                ),
                BCGamePadGesture.A
                );
        }

        /// <summary>
        /// Each row is a flow with zero spacing: the button icon is scaled to the font height,
        /// followed by the function string passed to createTextComponent just as Ok is.
        /// </summary>
        private BCComponent createInstruction(MenuState menuState, String button, String function)
        {
            // Creates instruction
            BCContainer instruction = new BCContainer(new BCFlowLayoutManager(0, 0));
            instruction.addComponent(menuState.menuUtil.createFontHeightComponent(menuState.menuUtil.createStaticTextureComponent(button)));
            instruction.addComponent(menuState.menuUtil.createTextComponent(function));
            // Selected when it is created; nothing in this class unselects it.
            instruction.select();

            return instruction;
        }
    }
}
