/*
 * Builds and drives a menu screen that describes the full game and offers a purchase. The
 * constructor assembles nested border, grid and flow containers holding two images with four text
 * lines each, plus a buy label and a continue label whose text switches between "Exit" and "Ok".
 * Gamepad listeners move focus between the two labels, fade back on B, and open the marketplace on
 * A from the buy label. displayFullGameDescription points those listeners at a caller-chosen next
 * menu and component, raises a flag and switches the state machine to "MENU" if needed. update
 * then retries presenting the screen through the fade layout until it succeeds and clears the
 * flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Texture;
using Starter;

namespace Starter.Menu
{
    public class FullGameDescription
    {
        /// <summary>
        /// Shared source of the menu helpers, fade layout, menu manager, sounds and game used by
        /// every method here.
        /// </summary>
        private MenuState menuState;
        private SyveVel.Util.Menu.BCComponent challengesImage;
        private SyveVel.Util.Menu.BCComponent customGameImage;
         public BCComponent mainComponent;
        private SyveVel.Util.Menu.BCComponent buyGameLabel;
        private SyveVel.Util.Menu.Texture.BCTextureMultiTextComponent continueComponent;
        private SyveVel.Util.Menu.BCComponent continueLabel;
        /// <summary>
        /// The targets of all three fade listeners are overwritten on every
        /// displayFullGameDescription call, so each one leads to whatever menu that call supplied.
        /// </summary>
        private GamePadFadeTransitionListener continueTransition, buyBackTransition, continueBackTransition;
        private ExitListener exitListener;
        private DisplayMarketplaceListener displayMarketPlaceListener;

        /// <summary>
        /// Set by displayFullGameDescription and cleared by update once the screen has actually
        /// been presented, so presentation is retried across frames.
        /// </summary>
        private bool displayMessage;
        public FullGameDescription(MenuState menuState) {
            this.menuState = menuState;
            
            // Layout tree: challenges puts the heading at TOP and bottom below it; bottom holds
            // bottomTop, with the challenges row (text RIGHT of image) over the custom game row
            // (text LEFT of image), and the label grid at BOTTOM.
            BCContainer challenges = new BCContainer(new BCBorderLayoutManager());
            challenges.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("PurchaseAndGet"), 0), BCBorderLayoutPosition.TOP);
            BCContainer bottom = new BCContainer(new BCBorderLayoutManager());
            challenges.addComponent(bottom,BCBorderLayoutPosition.BOTTOM);
            BCContainer bottomTop = new BCContainer(new BCBorderLayoutManager());
            bottom.addComponent(bottomTop, BCBorderLayoutPosition.TOP);
            BCContainer bottomTopTop = new BCContainer(new BCBorderLayoutManager());
            bottomTop.addComponent(bottomTopTop, BCBorderLayoutPosition.TOP);
            challengesImage = menuState.menuUtil.createStaticTextureComponent("Content/gameAssets/Menu/FullGameDescription/challenges");
            bottomTopTop.addComponent(menuState.menuUtil.addToPreserveAspectContainer(challengesImage), BCBorderLayoutPosition.CENTER);
            BCContainer challengesText = new BCContainer(new BCGridLayoutManager(4, 1));
            bottomTopTop.addComponent(challengesText, BCBorderLayoutPosition.RIGHT);
            challengesText.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("ChallengesLine_1"), 0));
            challengesText.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("ChallengesLine_2"), 0));
            challengesText.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("ChallengesLine_3"), 0));
            challengesText.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("ChallengesLine_4"), 0));
            BCContainer bottomTopBottom = new BCContainer(new BCBorderLayoutManager());
            bottomTop.addComponent(bottomTopBottom, BCBorderLayoutPosition.BOTTOM);
            customGameImage = menuState.menuUtil.createStaticTextureComponent("Content/gameAssets/Menu/FullGameDescription/customGame");
            bottomTopBottom.addComponent(menuState.menuUtil.addToPreserveAspectContainer(customGameImage), BCBorderLayoutPosition.CENTER);
            BCContainer customGameText = new BCContainer(new BCGridLayoutManager(4, 1));
            bottomTopBottom.addComponent(customGameText, BCBorderLayoutPosition.LEFT);
            customGameText.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("CustomGameLine_1"), 0));
            customGameText.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("CustomGameLine_2"), 0));
            customGameText.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("CustomGameLine_3"), 0));
            customGameText.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("CustomGameLine_4"), 0));

            // The two empty flow containers are added first so they take the first two cells of
            // the 2 by 2 grid, ahead of the buy and continue labels.
            BCContainer grid = new BCContainer(new BCGridLayoutManager(2,2));
            bottom.addComponent(grid, BCBorderLayoutPosition.BOTTOM);
            grid.addComponent(new BCContainer(new BCFlowLayoutManager()));
            grid.addComponent(new BCContainer(new BCFlowLayoutManager()));

            buyGameLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("BuyGame"),1);
            grid.addComponent(buyGameLabel);
            
            // The cast throws InvalidCastException if the helper returns a different component
            // type; both messages are registered here so setCurrentMessage can pick one later.
            continueComponent = (BCTextureMultiTextComponent) menuState.menuUtil.createMultiTextComponent();
            continueComponent.setMessages(new string[] { "Exit", "Ok" });
            continueLabel = menuState.menuUtil.addFlowForeground(continueComponent, 1);
            grid.addComponent(continueLabel);
            // B on the buy label fades back with the back sound; its destination is filled in by
            // displayFullGameDescription.
            buyBackTransition = new GamePadFadeTransitionListener(menuState, MenuState.BACK_SOUND, menuState.fadeLayout, buyGameLabel, null, null);
            buyGameLabel.addGamePadActivationListener(buyBackTransition, BCGamePadGesture.B);
            // RIGHT on the buy label and LEFT on the continue label form a pair that moves focus
            // between the two labels.
            buyGameLabel.addGamePadActivationListener(new GamepadTransitionListener(buyGameLabel, continueLabel, menuState), BCGamePadGesture.RIGHT);

            continueBackTransition = new GamePadFadeTransitionListener(menuState, MenuState.BACK_SOUND, menuState.fadeLayout, continueLabel, null, null);
            continueLabel.addGamePadActivationListener(continueBackTransition, BCGamePadGesture.B);
            continueLabel.addGamePadActivationListener(new GamepadTransitionListener(continueLabel, buyGameLabel, menuState), BCGamePadGesture.LEFT);

            // Not attached in the constructor; it is only bound to A on the continue label in the
            // non-exit branch of displayFullGameDescription.
            continueTransition = new GamePadFadeTransitionListener(menuState, MenuState.SELECT_SOUND, menuState.fadeLayout, continueLabel, null, null);
            exitListener = new ExitListener(menuState.game);

            BCComponent staticForeground = menuState.menuUtil.addStaticForeground(challenges);
            BCContainer main = new BCContainer(new BCFlowLayoutManager());
            main.addComponent(staticForeground);
            mainComponent = main;

            // Created after mainComponent is assigned because it receives it; on success it leads
            // to the menu set later through successNextMenu and successNextComponent.
            displayMarketPlaceListener = new DisplayMarketplaceListener(menuState, null, null, mainComponent, buyGameLabel);
            buyGameLabel.addGamePadActivationListener(displayMarketPlaceListener, BCGamePadGesture.A);
        }

      
        

    /// <summary>
    /// Only prepares listeners and state; the screen appears later when update succeeds in
    /// presenting it. When exit is true, A on the continue label triggers the exit listener instead
    /// of a transition to nextMenu.
    /// </summary>
    public  void displayFullGameDescription(BCComponent nextMenu, BCComponent nextComponent, bool exit)
        {
            


                    // Both images are selected again on each call before the screen is shown.
                    challengesImage.select();
                    customGameImage.select();
                

                    displayMarketPlaceListener.successNextMenu = nextMenu;
                    displayMarketPlaceListener.successNextComponent = nextComponent;
                    continueTransition.toMenu = nextMenu;
                    continueTransition.toComponent = nextComponent;
                    buyBackTransition.toMenu = nextMenu;
                    buyBackTransition.toComponent = nextComponent;
                    continueBackTransition.toMenu = nextMenu;
                    continueBackTransition.toComponent = nextComponent;
                    // Removing the old A listener first keeps repeated calls from stacking, for
                    // example an earlier exit listener firing alongside a new continue transition.
                    continueLabel.removeGamePadActivationListeners(BCGamePadGesture.A);
                    if (exit)
                    {
                        continueComponent.setCurrentMessage("Exit");
                        continueLabel.addGamePadActivationListener(exitListener, BCGamePadGesture.A);
                    }
                    else
                    {
                        continueComponent.setCurrentMessage("Ok");
                        continueLabel.addGamePadActivationListener(continueTransition, BCGamePadGesture.A);
                    }

                    displayMessage = true;
                    // Reference comparison: the state is only switched to "MENU" when the current
                    // state is not this menu's state, which avoids re-entering it.
                    if ((object)menuState.game.stateMachine.getCurrentState() != (object)menuState)
                    {
                        menuState.game.stateMachine.setState("MENU");
                    }
                    
        }


        public void update(GameTime gameTime)
        {
            // The && short-circuits, so presentation is only attempted while a request is pending.
            if (displayMessage && displayFullGameDescriptionImpl())
            {
                displayMessage = false;
            }
        }
        private  bool displayFullGameDescriptionImpl() {
            
            
            // When the fade layout refuses to present yet, this returns false and update tries
            // again on the next call.
            if (menuState.fadeLayout.setPresentedComponent(mainComponent))
            {
                // Moves the selection and focus from whatever was focused to the buy label, so the
                // player starts on the purchase option and hears the select sound.
                menuState.menuManager_1.getFocused().unselect();
                buyGameLabel.select();
                menuState.menuManager_1.setFocused(buyGameLabel);
                menuState.playSound(MenuState.SELECT_SOUND);
                return true;
            }
            return false;
        }
    }
}
