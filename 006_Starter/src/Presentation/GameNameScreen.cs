/*
 * A title screen that shows the base screen's central image above a pulsing "Press [Start]" prompt
 * and hands control to the menu when any of four gamepads presses Start. update moves alpha back
 * and forth between 0 and 1 at one unit per second and polls pads One to Four. The first pad found
 * pressing Start becomes the menu's main player, and the state machine switches to "MENU".
 * onDrawRegistration limits the prompt's alpha by both the pulse and the screen's own fade. reset
 * clears the latch so the screen can respond again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Texture;
using SyveVel.Util.FileSystem;
using Starter.Menu;

namespace Starter.Presentation
{
    public class GameNameScreen : PresentationScreen
    {
        //Definition of presentation constants
        private Color textColor;

        /// <summary>
        /// Set in createCentralComponent and read in onDrawRegistration, so the central component
        /// must be created before drawing is registered.
        /// </summary>
        private SyveVel.Util.Menu.BCComponent pressStart;

        /// <summary>
        /// Latches after the first Start press so later pads and frames do not switch state again
        /// until reset.
        /// </summary>
        private bool startPressed = false;

        private float alpha = 0;
        /// <summary>
        /// +1 while alpha rises and -1 while it falls.
        /// </summary>
        private float direction = 1.0f;

        public GameNameScreen(GraphicsDevice device, PresentationState presentationState, string texture, Color startColor,Color mainColor,Color endColor,float fadeInTime, float mainTime, float fadeOutTime, Color textColor)
            : base(device, presentationState, texture, startColor, mainColor, endColor, fadeInTime, mainTime, fadeOutTime){
            this.textColor = textColor;
        }

        public void reset() {
            startPressed = false;
        }

        protected override SyveVel.Util.Menu.BCComponent createCentralComponent() {
            SyveVel.Util.Menu.BCComponent centralComponent = base.createCentralComponent();

            BCContainer abcLogoContainer = new BCContainer(new BCForceAspectLayoutManager());
            abcLogoContainer.addComponent(centralComponent);

            // The label gets an opaque and a fully transparent version of textColor, and the Start
            // button below gets the same pair in white.
            BCTextureTextComponent text = new BCTextureTextComponent(device, presentationState.game.menuFont, presentationState.game.resourceManager, new Color(textColor.R,textColor.G,textColor.B, (byte)255), new Color(textColor.R, textColor.G, textColor.B, (byte)0), "Press", 1, 1);
            BCTextureStaticComponent button = new  BCTextureStaticComponent(BCFileSystem.instance.Load<Texture2D>("Content/gameAssets/Menu/Buttons/Start"), 1, 1, new Color(255, 255, 255, 255), new Color(255, 255, 255, 0));

            BCContainer buttonContainer = new BCContainer(new BCForceAspectLayoutManager());
            buttonContainer.addComponent(button);

            // The button side is fixed to the label's relative preferred size, so the Start icon
            // is sized from the "Press" text.
            BCContainer rightComponentContainer = new BCContainer(new BCFixedLayoutManager(text.getRelativePreferredSize(device.Viewport)));
            rightComponentContainer.addComponent(buttonContainer);

            BCContainer pressContainer = new BCContainer(new BCBorderLayoutManager());
            pressContainer.addComponent(text, BCBorderLayoutPosition.LEFT);
            pressContainer.addComponent(rightComponentContainer, BCBorderLayoutPosition.RIGHT);
            pressStart = pressContainer;

            BCContainer pressFlowContainer = new BCContainer(new BCFlowLayoutManager());
            pressFlowContainer.addComponent(pressStart);

            BCContainer finalContainer = new BCContainer(new BCBorderLayoutManager());
            finalContainer.addComponent(abcLogoContainer, BCBorderLayoutPosition.TOP);
            finalContainer.addComponent(pressFlowContainer, BCBorderLayoutPosition.BOTTOM);

            return finalContainer;
        }

        public override void update(GameTime gameTime) {
            // For example, alpha 0.9 rising with a 0.2 s frame reaches 1.1, which is clamped to 1
            // and turned downward. One full pulse takes 2 s.
            alpha += direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (alpha > 1) {
                alpha = 1;
                direction = -1;
            }

            if (alpha < 0) {
                alpha = 0;
                direction = 1;
            }

            // Pads are polled in index order, so if several press Start in the same frame the
            // lowest index becomes the main player.
            checkStartPressed(PlayerIndex.One);
            checkStartPressed(PlayerIndex.Two);
            checkStartPressed(PlayerIndex.Three);
            checkStartPressed(PlayerIndex.Four);

            base.update(gameTime);
        }

        private bool checkStartPressed(PlayerIndex playerIndex) {
            if (!startPressed) {
                if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.Start)) {
                    startPressed = true;

                    //Continuación en aparición posterior a "Press start"
                    MenuState menu = (MenuState)presentationState.game.stateMachine.getState("MENU");
                    // The menu state is fetched by name and given its main player before the
                    // switch, so it already holds that player when it becomes current.
                    menu.setMainPlayer(playerIndex);
                    presentationState.game.stateMachine.setState("MENU");

                    return true;
                }
            }

            return false;
        }

        public override void onDrawRegistration(float screenAlpha) {
            base.onDrawRegistration(screenAlpha);

            // For example, a pulse of 0.8 while the screen itself is at 0.3 gives the prompt 0.3,
            // so the prompt never outshines the screen's fade.
            pressStart.setMaxAlpha(Math.Min(alpha, screenAlpha));
        }
    }
}
