/*
 * Runs the pause screen: a 3D background maze with a camera orbiting it, a fading stack of menus
 * and a fixed instruction panel. init builds the pause, controls and power-up menus in one fade
 * layout and gives each of the four gamepads its own menu manager and input. reset must then be
 * called with the pausing player, so that only that player's manager focuses the menu and only
 * that player's input is polled in update. The background camera is built lazily in update after
 * each onActivated, and draw uses it, so update has to run before draw.
 */
using System;
using SyveVel.Common;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Starter.Menu;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Environment.Terrain;
using SyveVel.Environment.Camera;
using SyveVel.Util.GlobalInfo;
using Starter.Match;

namespace Starter.Pause
{
    public class PauseState : State
    {
        /// <summary>
        /// This one layout is also passed to Controls and PowerupsDescription, so all three menus
        /// share it and it presents one of them at a time.
        /// </summary>
        public BCFadeLayoutManager fadeLayout = new BCFadeLayoutManager(0.4f, 0.4f);

        private GraphicsDevice device;

        private BCContainer mainContainer;
        /// <summary>
        /// This empty container absorbs focus: reset points every manager here and then moves only
        /// the pausing player's manager back to the menu.
        /// </summary>
        private BCContainer distraction = new BCContainer(new BCFlowLayoutManager());

        public PauseMenu pauseMenu;
        public Controls controlsMenu;
        public PowerupsDescription powerupsMenu;

        private BCComponent instructions;

        private BCTextureMultiComponent pausePlayerComponent;

        /// <summary>
        /// Chooses which single gamepad input update polls. It stays PlayerIndex.One, the default
        /// enum value, until reset sets it.
        /// </summary>
        private PlayerIndex pausingPlayer;

        /// <summary>
        /// There is one manager and one input per gamepad, so each controller has separate focus;
        /// init focuses all four on the menu's first item.
        /// </summary>
        private BCMenuManager menuManager_1;
        private BCMenuManager menuManager_2;
        private BCMenuManager menuManager_3;
        private BCMenuManager menuManager_4;

        private BCGamePadMenuInput gamePadInput_1;
        private BCGamePadMenuInput gamePadInput_2;
        private BCGamePadMenuInput gamePadInput_3;
        private BCGamePadMenuInput gamePadInput_4;

        private BCSuroundingBox backgoundSurounding;
        private BCCamera backgroundCamera;
        /// <summary>
        /// This stays true until update has built the camera; onActivated sets it again, so the
        /// camera and surrounding box are rebuilt from the current viewport.
        /// </summary>
        private bool createBackgroundCamera = true;

        private bool showPauseMenu = false;

        public PauseState(Game1 game)
            : base(game)
        {
        }

        public override void init(GraphicsDevice device)
        {
            this.device = device;

            // This needs device already stored, because it lays out its panel against
            // device.Viewport.
            createInstructions();

            pauseMenu = new PauseMenu(game);
            // Controls and the power-up description are built with the MENU state and this state's
            // fadeLayout, so they fade within the same stack as the pause menu.
            controlsMenu = new Controls((MenuState)game.stateMachine.getState("MENU"), fadeLayout,
                pauseMenu.mainComponent, pauseMenu.viewControlsLabel);

            powerupsMenu = new PowerupsDescription((MenuState)game.stateMachine.getState("MENU"), fadeLayout,
            pauseMenu.mainComponent, pauseMenu.viewPowerupsLabel);

            // Every menu goes into one container driven by fadeLayout; the power-up description
            // adds two main components, one after the other.
            BCContainer centeredComponent = new BCContainer(fadeLayout);
            centeredComponent.addComponent(pauseMenu.mainComponent);
            centeredComponent.addComponent(controlsMenu.mainComponent);
            centeredComponent.addComponent(powerupsMenu.mainComponent_1);
            centeredComponent.addComponent(powerupsMenu.mainComponent_2);

            // The stack is centred in a square layout and laid out once here against the viewport
            // at init time.
            mainContainer = new BCContainer(new BCCenteredSquareLayoutManager(100));
            mainContainer.addComponent(centeredComponent);
            mainContainer.layoutComponents(device.Viewport, new Vector4(0f, 0f, 1f, 1f));

            fadeLayout.setPresentedComponent(pauseMenu.mainComponent);

            menuManager_1 = new BCMenuManager();
            menuManager_2 = new BCMenuManager();
            menuManager_3 = new BCMenuManager();
            menuManager_4 = new BCMenuManager();

            menuManager_1.setFocused(pauseMenu.firstComponent);
            menuManager_2.setFocused(pauseMenu.firstComponent);
            menuManager_3.setFocused(pauseMenu.firstComponent);
            menuManager_4.setFocused(pauseMenu.firstComponent);

            gamePadInput_1 = new BCGamePadMenuInput(menuManager_1);
            gamePadInput_2 = new BCGamePadMenuInput(menuManager_2);
            gamePadInput_3 = new BCGamePadMenuInput(menuManager_3);
            gamePadInput_4 = new BCGamePadMenuInput(menuManager_4);

            gamePadInput_1.setPlayerIndex(PlayerIndex.One);
            gamePadInput_2.setPlayerIndex(PlayerIndex.Two);
            gamePadInput_3.setPlayerIndex(PlayerIndex.Three);
            gamePadInput_4.setPlayerIndex(PlayerIndex.Four);
        }

        public void reset(PlayerIndex pausingPlayer)
        {
            this.pausingPlayer = pausingPlayer;
            // Parks all four managers on the empty container, so the three other pads have nothing
            // to focus. Only the pausing player's manager is then moved back to the first menu
            // item.
            menuManager_1.setFocused(distraction);
            menuManager_2.setFocused(distraction);
            menuManager_3.setFocused(distraction);
            menuManager_4.setFocused(distraction);
            // Covers PlayerIndex One to Four; each branch sets the texture key added in
            // createInstructions and refocuses that player's manager.
            if (pausingPlayer == PlayerIndex.One)
            {
                pausePlayerComponent.setCurrentTexture("1");
                menuManager_1.setFocused(pauseMenu.firstComponent);
            }
            else if (pausingPlayer == PlayerIndex.Two)
            {
                pausePlayerComponent.setCurrentTexture("2");
                menuManager_2.setFocused(pauseMenu.firstComponent);
            }
            else if (pausingPlayer == PlayerIndex.Three)
            {
                pausePlayerComponent.setCurrentTexture("3");
                menuManager_3.setFocused(pauseMenu.firstComponent);
            }
            else if (pausingPlayer == PlayerIndex.Four)
            {
                pausePlayerComponent.setCurrentTexture("4");
                menuManager_4.setFocused(pauseMenu.firstComponent);
            }
            // Resets selection: the main component is unselected, then the title and first item
            // are selected, so the menu starts fresh whichever item was last used.
            pauseMenu.mainComponent.unselect();
            pauseMenu.pauseTitle.select();
            pauseMenu.firstComponent.select();
        }

        public override void onActivated()
        {
            this.createBackgroundCamera = true;
        }

        public override void enterState()
        {
            ((LogicMatch)game.stateMachine.getState("GAME")).releasePause();
        }

        public override void exitState()
        {
        }

        public override void update(GameTime gameTime)
        {
            if (showPauseMenu && fadeLayout.setPresentedComponent(pauseMenu.mainComponent, true))
            {
                showPauseMenu = false;
            }
            // Building the camera here sizes it to the current viewport's aspect ratio, with the
            // far plane at the maze's far-plane distance plus 50.
            if (createBackgroundCamera)
            {
                createBackgroundCamera = false;
                backgroundCamera = new BCFirstPersonHumanCamera(Vector3.Forward, Vector3.Zero, (float)Math.PI / 4f,
                   (float)device.Viewport.Width / (float)device.Viewport.Height, 1f,
                   CommonBackground.instance.backgoundMaze.getCamFarPlaneDistance(device.Viewport) + 50f);
                backgoundSurounding = new BCSuroundingBox(device, backgroundCamera, CommonBackground.instance.environment);
                CommonBackground.instance.backgoundMaze.onActivated(device.Viewport);
            }
            // The camera circles once every 20π seconds, about 63 s. At t = 0 the direction is (1,
            // 1, 0), which normalises to about (0.707, 0.707, 0). Because Y always equals the
            // horizontal length, the camera stays 45 degrees above the horizon.
            float f = (float)gameTime.TotalGameTime.TotalSeconds / 10f;
            Vector3 backgroundCameraDirection = new Vector3((float)Math.Cos(f),1, (float)Math.Sin(f));
                
            backgroundCameraDirection.Normalize();

            // The maze's bounding centre plus the direction times the minimum camera distance
            // keeps the camera on a sphere around the maze.
            backgroundCamera.position = CommonBackground.instance.backgoundMaze.bounding.getTransformedBounding().Center +
                backgroundCameraDirection * CommonBackground.instance.backgoundMaze.getMinCameraDistance(device.Viewport);

            // The camera looks back along the direction, so it always faces the maze centre.
            backgroundCamera.look = -backgroundCameraDirection;
            // Rebuilds an orthonormal basis: right is world up crossed with look, then up is look
            // crossed with right. Look is never vertical here, so the first cross product is never
            // zero.
            backgroundCamera.right = Vector3.Cross(Vector3.UnitY,backgroundCamera.look);
            backgroundCamera.right.Normalize();
            backgroundCamera.up = Vector3.Cross(backgroundCamera.look, backgroundCamera.right);
            backgroundCamera.up.Normalize();

            CommonBackground.instance.backgoundMaze.update(gameTime);
            
            mainContainer.update(gameTime);
            
            // Only the pausing player's pad drives the menu; the other three inputs are not
            // updated while the game is paused.
            if (pausingPlayer == PlayerIndex.One)
            {
                gamePadInput_1.update(gameTime);
            }
            if (pausingPlayer == PlayerIndex.Two)
            {
                gamePadInput_2.update(gameTime);
            }
            if (pausingPlayer == PlayerIndex.Three)
            {
                gamePadInput_3.update(gameTime);
            }
            if (pausingPlayer == PlayerIndex.Four)
            {
                gamePadInput_4.update(gameTime);
            }
        }

        public override void draw(GameTime gameTime)
        {
            // The view and projection matrices are stored in BCGlobalInfo slots 1 and 2 before the
            // sky box and maze are drawn.
            BCGlobalInfo.instance.setMatrix(1, backgroundCamera.getViewMatrix(-1));
            BCGlobalInfo.instance.setMatrix(2, backgroundCamera.getProjectionMatrix(-1));
            
            backgoundSurounding.draw(gameTime, 0);

            CommonBackground.instance.backgoundMaze.draw(device, gameTime, Matrix.Identity, backgroundCamera);
            
            // The menu stack and the instructions are each registered and then flushed with a
            // separate draw call, so the instruction panel is drawn after the menus.
            mainContainer.registerForDraw(new Vector4(0f, 0f, 1f, 1f));
            BCTextureComponentDrawer.instance.draw(gameTime);

            instructions.registerForDraw(new Vector4(0f, 0f, 1f, 1f));
            BCTextureComponentDrawer.instance.draw(gameTime);
        }

        private void createInstructions()
        {
            // This relies on the MENU state already being registered in the state machine when
            // init runs.
            MenuUtil menuUtil = ((MenuState)game.stateMachine.getState("MENU")).menuUtil;

            BCContainer player = new BCContainer(new BCFlowLayoutManager());
            player.addComponent(menuUtil.createTextComponent("PausingPlayer"));

            // The player number comes from a multi-texture component keyed "1" to "4". reset
            // switches the key, and "1" is shown until the first reset.
            pausePlayerComponent = (BCTextureMultiComponent)menuUtil.createMultiTextureComponent();

            pausePlayerComponent.addTexture("1", "Content/gameAssets/Menu/Buttons/player_1");
            pausePlayerComponent.addTexture("2", "Content/gameAssets/Menu/Buttons/player_2");
            pausePlayerComponent.addTexture("3", "Content/gameAssets/Menu/Buttons/player_3");
            pausePlayerComponent.addTexture("4", "Content/gameAssets/Menu/Buttons/player_4");
            pausePlayerComponent.setCurrentTexture("1");

            BCComponent playerComponent = menuUtil.createFontHeightComponent(pausePlayerComponent);

            player.addComponent(playerComponent);

            BCContainer move = new BCContainer(new BCFlowLayoutManager());
            BCComponent stickComponent = menuUtil.createFontHeightComponent(menuUtil.createStaticTextureComponent(
                "Content/gameAssets/Menu/Buttons/LeftThumbstick"));
            move.addComponent(stickComponent);
            move.addComponent(menuUtil.createTextComponent("Or"));
            BCComponent dPadComponent = menuUtil.createFontHeightComponent(menuUtil.createStaticTextureComponent(
                "Content/gameAssets/Menu/Buttons/DPad"));
            move.addComponent(dPadComponent);
            move.addComponent(menuUtil.createTextComponent("Move"));

            BCComponent selectComponent = menuUtil.createFontHeightComponent(menuUtil.createStaticTextureComponent(
                "Content/gameAssets/Menu/Buttons/A"));
            move.addComponent(selectComponent);
            move.addComponent(menuUtil.createTextComponent("SelectAlone"));

            // A grid holding the move and select hint row first, then the pausing-player row.
            BCContainer textContainer = new BCContainer(new BCGridLayoutManager(2, 1));
            textContainer.addComponent(move);
            textContainer.addComponent(player);

            // The text is pinned to the top of a border layout, inside a centred square layout
            // that is laid out once against the viewport.
            BCContainer borderContainer = new BCContainer(new BCBorderLayoutManager());
            borderContainer.addComponent(textContainer, BCBorderLayoutPosition.TOP);

            BCContainer container = new BCContainer(new BCCenteredSquareLayoutManager(100));
            container.addComponent(borderContainer);
            container.layoutComponents(device.Viewport, new Vector4(0f, 0f, 1f, 1f));

            // Selected once here, with transitions turned off. instructions keeps only the inner
            // border container, which draw registers every frame.
            container.select();
            container.setUseTransition(false);

            instructions = borderContainer;
        }
    }
    
}
