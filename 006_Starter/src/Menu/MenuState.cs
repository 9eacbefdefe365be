/*
 * Runs the game's menu screen. init builds every sub-menu and message screen, stacks them in one
 * fading container, ties four gamepads to four menu managers, and loads the theme song and effect
 * sounds. Each update orbits a background camera around the shared maze, advances menus and
 * inputs, and opens the storage-device selector when a request is pending. draw renders the
 * background, then the menu, then the instructions bar on top. Storage selection is asynchronous:
 * askForStorageDevice sets a flag, update consumes it, and onGetDevice answers it.
 */
using System;
using SyveVel.Util.Menu;
using SyveVel.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using SyveVel.Util.FileSystem;
using SyveVel.Util.GlobalInfo;
using Starter.Match;
using SyveVel.Util.Menu.Container;
using SyveVel.Environment.Camera;
using SyveVel.Environment.Terrain;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Environment.Particles;
using SyveVel.Util.Menu.Texture;
using SyveVel.Audio;
using SyveVel.Audio.SoundEffectImpl;

namespace Starter.Menu {
	public class MenuState : State {
		/// <summary>
		/// Indexes into the sounds array, in the order init fills it; playSound takes one of these.
		/// </summary>
		public const int MOVE_HORIZONTAL_SOUND = 0;
		public const int MOVE_VERTICAL_SOUND = 1;
		public const int SELECT_SOUND = 2;
		public const int BACK_SOUND = 3;
		public const int ERROR_SOUND = 4;
		/// <summary>
		/// Enum aliases for three of the indexes, sharing their numeric values.
		/// </summary>
		public enum SoundIndexes { beep = MOVE_HORIZONTAL_SOUND, beep_menu = SELECT_SOUND, aviso = ERROR_SOUND }
		
		public BCContainer mainContainer;
		public GameCreator gameCreator;
		public Microsoft.Xna.Framework.Graphics.GraphicsDevice device;
		public BCMenuManager menuManager_1;
		public BCMenuManager menuManager_2;
		public BCMenuManager menuManager_3;
		public BCMenuManager menuManager_4;
		public BCGamePadMenuInput gamePadInput_1;
		public BCGamePadMenuInput gamePadInput_2;
		public BCGamePadMenuInput gamePadInput_3;
		public BCGamePadMenuInput gamePadInput_4;
		/// <summary>
		/// Fully opaque versus half-transparent (alpha 128 of 255); both are passed to MenuUtil
		/// along with the two rates below.
		/// </summary>
		public Color selectedColor = new Color(255, 255, 255, 255);
		public Color unselectedColor = new Color(255, 255, 255, 128);
		public float selectionRate = 4.0f;
		public float unselectionRate = 4.0f;
		public MainMenu mainMenu;
		public LevelSelect levelSelect;
		public CustomGame customGame;
		public ChoosePlayers choosePlayers;
		public Options options;
		public Controls controls;
		public PowerupsDescription powerups;
		/// <summary>
		/// Shows one screen at a time. Every sub-menu and message screen is added to it, and it is
		/// also handed to the controls and powerup screens.
		/// </summary>
		public BCFadeLayoutManager fadeLayout = new BCFadeLayoutManager(0.4f, 0.4f);
		/// <summary>
		/// Trial state seen at init. atFrameEnd compares it with the current state to detect the
		/// switch to the full game.
		/// </summary>
		private bool wasTrialMode;
		
		public NoStorageDevice noStorageDevice;
		public CantDisplayStorageDevice cantDisplaySelectStorage;
		public StorageDeviceError storageDeviceError;
		public CantDisplayMarketplace cantDisplayMarketplace;
		public FullGameDescription fullGameDescription;

		public MenuUtil menuUtil;
		private  BCTextureMultiComponent mainPlayerComponent;
		/// <summary>
		/// When true, the next update rebuilds the background camera and surrounding box. It starts
		/// true and is set again by onActivated.
		/// </summary>
		private bool createBackgroundCamera = true;

		private BCComponent instructions;

		/// <summary>
		/// Pending storage-device request, set by askForStorageDevice and cleared by update when it
		/// opens the selector. The two components below are saved as targets for the no-device
		/// message.
		/// </summary>
		private bool askStorageDevice = false;
		private BCComponent storageDeviceToMenu;
		private BCComponent storageDeviceToComponent;

		/// <summary>
		/// Replaced by the five loaded sounds at the end of init.
		/// </summary>
		private BCSound_SE[] sounds = new BCSound_SE[5];

		private Song themeSong;
		
		private BCSuroundingBox backgoundSurounding;

		private BCCamera backgroundCamera;
		
		/// <summary>
		/// Latest frame time, kept for playSound; it is null until the first update.
		/// </summary>
		private GameTime lastGameTime;
		
		/// <summary>
		/// Targets passed to removeBuyOption once trial mode ends; they are set through
		/// setBuyNextComponent.
		/// </summary>
		private BCComponent atBuyNextMenu;
		private BCComponent atBuyNextComponent;

		public MenuState(Game1 game) : base(game) {
		}

		public override void init(GraphicsDevice device) {
			this.device = device;
			gameCreator = new GameCreator(this);

			menuUtil = new MenuUtil(game, device, selectedColor, unselectedColor, selectionRate, unselectionRate);

			wasTrialMode = Guide.IsTrialMode;
			
			mainMenu = new MainMenu(this, wasTrialMode);
			levelSelect = new LevelSelect(this);
			customGame = new CustomGame(this);
			choosePlayers = new ChoosePlayers(this);
			options = new Options(this);
			// Built after options because both take its main component and a label from it.
			controls = new Controls(this, fadeLayout, options.mainComponent, options.viewControlsLabel);
			powerups = new PowerupsDescription(this, fadeLayout, options.mainComponent, options.viewPowerupsLabel);

			noStorageDevice = new NoStorageDevice(this);
			cantDisplaySelectStorage = new CantDisplayStorageDevice(this);
			storageDeviceError = new StorageDeviceError(this);
			cantDisplayMarketplace = new CantDisplayMarketplace(this);
			fullGameDescription = new FullGameDescription(this);
			
			// Only queues the request; the selector opens on the first update.
			askForStorageDevice(mainMenu.mainComponent, mainMenu.startGame);

			BCContainer optionsSliders = new BCContainer(fadeLayout);

			optionsSliders.addComponent(mainMenu.mainComponent);
			optionsSliders.addComponent(levelSelect.mainComponent);
			optionsSliders.addComponent(customGame.mainComponent);
			optionsSliders.addComponent(choosePlayers.mainComponent);
			optionsSliders.addComponent(options.mainComponent);
			optionsSliders.addComponent(controls.mainComponent);
			optionsSliders.addComponent(powerups.mainComponent_1);
			optionsSliders.addComponent(powerups.mainComponent_2);

			optionsSliders.addComponent(noStorageDevice.mainComponent);
			optionsSliders.addComponent(cantDisplaySelectStorage.mainComponent);
			optionsSliders.addComponent(storageDeviceError.mainComponent);
			optionsSliders.addComponent(cantDisplayMarketplace.mainComponent);
			optionsSliders.addComponent(fullGameDescription.mainComponent);

			// The stack of screens sits inside a centred square layout. layoutComponents lays out
			// only this container against the viewport.
			mainContainer = new BCContainer(new BCCenteredSquareLayoutManager(100));

			mainContainer.addComponent(optionsSliders);

			// Runs once all screens are in the container, before fadeLayout presents the main
			// menu.
			layoutComponents();

			options.reset();
			fadeLayout.setPresentedComponent(mainMenu.mainComponent);

			menuManager_1 = new BCMenuManager();
			menuManager_2 = new BCMenuManager();
			menuManager_3 = new BCMenuManager();
			menuManager_4 = new BCMenuManager();

			menuManager_1.setFocused(mainMenu.startGame);
			menuManager_2.setFocused(choosePlayers.playerAddition);
			menuManager_3.setFocused(choosePlayers.playerAddition);
			menuManager_4.setFocused(choosePlayers.playerAddition);

			// Each input feeds one manager. These pad indexes are defaults that setMainPlayer
			// reassigns.
			gamePadInput_1 = new BCGamePadMenuInput(menuManager_1);
			gamePadInput_2 = new BCGamePadMenuInput(menuManager_2);
			gamePadInput_3 = new BCGamePadMenuInput(menuManager_3);
			gamePadInput_4 = new BCGamePadMenuInput(menuManager_4);

			gamePadInput_1.setPlayerIndex(PlayerIndex.One);
			gamePadInput_2.setPlayerIndex(PlayerIndex.Two);
			gamePadInput_3.setPlayerIndex(PlayerIndex.Three);
			gamePadInput_4.setPlayerIndex(PlayerIndex.Four);

			mainMenu.startGame.select();

			// Assigns mainPlayerComponent. setMainPlayer would dereference null if it were called
			// before this line.
			createInstructions();

			themeSong = BCFileSystem.instance.Load<Song>("Content/gameAssets/Menu/theme_song");

			// Order must match the index constants, since playSound indexes this array directly.
			sounds = new BCSound_SE[] {
				new BCSound_SE(0.0f, new BCSoundEffectWrapper("Content/gameAssets/Menu/Sounds/move_horizontal"), 3, false),
				new BCSound_SE(0.0f, new BCSoundEffectWrapper("Content/gameAssets/Menu/Sounds/move_vertical"), 3, false),
				new BCSound_SE(0.0f, new BCSoundEffectWrapper("Content/gameAssets/Menu/Sounds/select"), 3, false),
				new BCSound_SE(0.0f, new BCSoundEffectWrapper("Content/gameAssets/Menu/Sounds/back"), 3, false),
				new BCSound_SE(0.0f, new BCSoundEffectWrapper("Content/gameAssets/Menu/Sounds/error"), 3, false)
			};
        }

		public void layoutComponents() {
			// Lays out against the whole viewport (0,0 to 1,1). onActivated repeats this so the
			// menu follows the current viewport.
			mainContainer.layoutComponents(device.Viewport, new Vector4(0, 0, 1, 1));
		}
		
		/// <summary>
		/// The chosen pad drives manager 1 and selects the matching main-player texture. The other
		/// three pads go to inputs 2 to 4 in ascending order; for example, Three gives inputs 2, 3
		/// and 4 the pads One, Two and Four.
		/// </summary>
		public void setMainPlayer(PlayerIndex playerIndex) {
			gamePadInput_1.setPlayerIndex(playerIndex);
			if(playerIndex == PlayerIndex.One) {
				mainPlayerComponent.setCurrentTexture("1");
				gamePadInput_2.setPlayerIndex(PlayerIndex.Two);
				gamePadInput_3.setPlayerIndex(PlayerIndex.Three);
				gamePadInput_4.setPlayerIndex(PlayerIndex.Four);
			} else if(playerIndex == PlayerIndex.Two) {
				mainPlayerComponent.setCurrentTexture("2");
				gamePadInput_2.setPlayerIndex(PlayerIndex.One);
				gamePadInput_3.setPlayerIndex(PlayerIndex.Three);
				gamePadInput_4.setPlayerIndex(PlayerIndex.Four);
			} else if(playerIndex == PlayerIndex.Three) {
				mainPlayerComponent.setCurrentTexture("3");
				gamePadInput_2.setPlayerIndex(PlayerIndex.One);
				gamePadInput_3.setPlayerIndex(PlayerIndex.Two);
				gamePadInput_4.setPlayerIndex(PlayerIndex.Four);
			} else if(playerIndex == PlayerIndex.Four) {
				mainPlayerComponent.setCurrentTexture("4");
				gamePadInput_2.setPlayerIndex(PlayerIndex.One);
				gamePadInput_3.setPlayerIndex(PlayerIndex.Two);
				gamePadInput_4.setPlayerIndex(PlayerIndex.Three);
			}
		}
		
		public override void onActivated() {
			createBackgroundCamera = true;
			layoutComponents();
		}
		
		/// <summary>
		/// Stores the return targets for onGetDevice's no-device message; update opens the selector
		/// on its next run.
		/// </summary>
		public void askForStorageDevice(BCComponent storageDeviceToMenu, BCComponent storageDeviceToComponent) {
			askStorageDevice = true;
			this.storageDeviceToMenu = storageDeviceToMenu;
			this.storageDeviceToComponent = storageDeviceToComponent;
		}
		
		public override void enterState() {
		}

		public override void exitState() {
		}

		public void playSound(int sound) {
			// Volume is the effects setting divided by 10; for example, a setting of 7 plays at
			// 0.7.
			sounds[sound].play(lastGameTime, game.getEffectsVolume() / 10f);
		}
		
		/// <summary>
		/// Callback of the asynchronous selector opened in update. The storage helper is
		/// initialised even with a null device. Only after that is the no-device message shown,
		/// returning to the components saved by askForStorageDevice.
		/// </summary>
		public void onGetDevice(IAsyncResult result) {
			StorageDevice storageDevice = Guide.EndShowStorageDeviceSelector(result);
			GameStorageHelper.instance.init(storageDevice, game);
			if(storageDevice == null) {
				noStorageDevice.displayNoStorageMessage(storageDeviceToMenu, storageDeviceToComponent);
			}
		}

		public override void update(GameTime gameTime) {
			lastGameTime = gameTime;
			if(createBackgroundCamera) {
				createBackgroundCamera = false;
				// Aspect ratio comes from the current viewport, and the far plane is the maze's
				// own far distance plus 50.
				backgroundCamera = new BCFirstPersonHumanCamera(Vector3.Forward, Vector3.Zero, MathHelper.PiOver4, (float)device.Viewport.Width / (float)device.Viewport.Height, 1, CommonBackground.instance.backgoundMaze.getCamFarPlaneDistance(device.Viewport) + 50);
				backgoundSurounding = new BCSuroundingBox(device, backgroundCamera, CommonBackground.instance.environment);
				CommonBackground.instance.backgoundMaze.onActivated(device.Viewport);
			}
			// The angle grows one radian every 10 seconds, so a full orbit takes about 62.8
			// seconds. Before normalising, look has equal vertical and horizontal lengths (1 and
			// 1), which keeps the camera 45 degrees above the maze centre.
			float angle = (float)gameTime.TotalGameTime.TotalSeconds / 10;
			Vector3 look = new Vector3((float)Math.Cos(angle), 1, (float)Math.Sin(angle));
			look.Normalize();
			// Placed at the maze centre plus look times the minimum camera distance, then aimed
			// back at the centre.
			backgroundCamera.position = CommonBackground.instance.backgoundMaze.bounding.getTransformedBounding().Center + look * CommonBackground.instance.backgoundMaze.getMinCameraDistance(device.Viewport); 
			backgroundCamera.look = -look;
			// right needs normalising because look is 45 degrees off UnitY, which makes the cross
			// product about 0.707 long. up is then built from two perpendicular unit vectors.
			backgroundCamera.right = Vector3.Cross(Vector3.UnitY, backgroundCamera.look);
			backgroundCamera.right.Normalize();
			backgroundCamera.up = Vector3.Cross(backgroundCamera.look, backgroundCamera.right);
			backgroundCamera.up.Normalize();
			CommonBackground.instance.backgoundMaze.update(gameTime);
			
			mainContainer.update(gameTime);
			gamePadInput_1.update(gameTime);
			gamePadInput_2.update(gameTime);
			gamePadInput_3.update(gameTime);
			gamePadInput_4.update(gameTime);
			choosePlayers.update(gameTime);
			noStorageDevice.update(gameTime);
			cantDisplaySelectStorage.update(gameTime);
			storageDeviceError.update(gameTime);
			cantDisplayMarketplace.update(gameTime);
			fullGameDescription.update(gameTime);
			// Handled once per request. If opening the selector throws, storage is initialised
			// with no device, and the message returns to the main menu's start item rather than
			// the saved targets.
			if(askStorageDevice) {
				askStorageDevice = false;
				try {
					Guide.BeginShowStorageDeviceSelector(new AsyncCallback(onGetDevice), null);
				} catch {
					GameStorageHelper.instance.init(null, game);
					cantDisplaySelectStorage.displayCantDisplayStorageMessage(mainMenu.mainComponent, mainMenu.startGame);
				}
			}
		}

		public override void draw(GameTime gameTime) {
			// backgroundCamera and backgoundSurounding exist only after update has run following
			// activation. Global matrix slots 1 and 2 get the background view and projection
			// before the background draws.
			BCGlobalInfo.instance.setMatrix(1, backgroundCamera.getViewMatrix(-1));
			BCGlobalInfo.instance.setMatrix(2, backgroundCamera.getProjectionMatrix(-1));
			backgoundSurounding.draw(gameTime, 0);

			CommonBackground.instance.backgoundMaze.draw(device, gameTime, Matrix.Identity, backgroundCamera);
			mainContainer.registerForDraw(new Vector4(0, 0, 1, 1));
			
			// The menu is registered and flushed on its own; the instructions then go through a
			// second flush, so they draw after the menu.
			BCTextureComponentDrawer.instance.draw(gameTime);

			instructions.registerForDraw(new Vector4(0, 0, 1, 1));
			BCTextureComponentDrawer.instance.draw(gameTime);
		}
		
		public void setBuyNextComponent(BCComponent nextMenu, BCComponent nextComponent) {
			this.atBuyNextMenu = nextMenu;
			this.atBuyNextComponent = nextComponent;
		}
		
		public override void atFrameEnd() {
			// wasTrialMode is cleared as soon as trial mode ends, so the buy option is removed
			// only once.
			if(wasTrialMode && !Guide.IsTrialMode) {
				wasTrialMode = false;
				mainMenu.removeBuyOption(atBuyNextMenu, atBuyNextComponent);
			}
			base.atFrameEnd();
		}
		
		/// <summary>
		/// Builds the controls legend: a row of stick, pad, A and B images with their words, and a
		/// row naming the main player with one texture per pad.
		/// </summary>
		private void createInstructions() {
			BCContainer instructionLabels = new BCContainer(new BCFlowLayoutManager());
			instructionLabels.addComponent(menuUtil.createTextComponent("MainPlayer"));
			mainPlayerComponent = (BCTextureMultiComponent)menuUtil.createMultiTextureComponent();
			mainPlayerComponent.addTexture("1", "Content/gameAssets/Menu/Buttons/player_1");
			mainPlayerComponent.addTexture("2", "Content/gameAssets/Menu/Buttons/player_2");
			mainPlayerComponent.addTexture("3", "Content/gameAssets/Menu/Buttons/player_3");
			mainPlayerComponent.addTexture("4", "Content/gameAssets/Menu/Buttons/player_4");
			mainPlayerComponent.setCurrentTexture("1");
			BCComponent mainPlayer = menuUtil.createFontHeightComponent(mainPlayerComponent);
			instructionLabels.addComponent(mainPlayer);

			BCContainer instructionImages = new BCContainer(new BCFlowLayoutManager());
			BCComponent leftThumb = menuUtil.createFontHeightComponent(menuUtil.createStaticTextureComponent("Content/gameAssets/Menu/Buttons/LeftThumbstick"));
			instructionImages.addComponent(leftThumb);
			instructionImages.addComponent(menuUtil.createTextComponent("Or"));
			BCComponent dpad = menuUtil.createFontHeightComponent(menuUtil.createStaticTextureComponent("Content/gameAssets/Menu/Buttons/DPad"));
			instructionImages.addComponent(dpad);
			instructionImages.addComponent(menuUtil.createTextComponent("Move"));
			BCComponent a = menuUtil.createFontHeightComponent(menuUtil.createStaticTextureComponent("Content/gameAssets/Menu/Buttons/A"));
			instructionImages.addComponent(a);
			instructionImages.addComponent(menuUtil.createTextComponent("Select"));
			BCComponent b = menuUtil.createFontHeightComponent(menuUtil.createStaticTextureComponent("Content/gameAssets/Menu/Buttons/B"));
			instructionImages.addComponent(b);
			instructionImages.addComponent(menuUtil.createTextComponent("Back"));
			
			// A two-cell grid holds the images and the labels, and the holder pins it to the TOP
			// region of a border layout.
			BCContainer instructionsBorder = new BCContainer(new BCGridLayoutManager(2, 1));
			instructionsBorder.addComponent(instructionImages);
			instructionsBorder.addComponent(instructionLabels);

			BCContainer instructionHolder = new BCContainer(new BCBorderLayoutManager());
			instructionHolder.addComponent(instructionsBorder, BCBorderLayoutPosition.TOP);

			BCContainer container = new BCContainer(new BCCenteredSquareLayoutManager(100));

			container.addComponent(instructionHolder);
			// Laid out once here against the viewport at creation time; layoutComponents touches
			// only mainContainer, so this layout is not refreshed. The container is selected with
			// transitions off, and only the inner holder is kept for drawing.
			container.layoutComponents(device.Viewport, new Vector4(0, 0, 1, 1));
			container.select();
			container.setUseTransition(false);
			
			instructions = instructionHolder;
		}

		public override Song getSong() {
			return themeSong;
		}
	}

	/// <summary>
	/// The menu sounds under the names the message screens use.
	/// </summary>
	public static class Sounds {
		public const int MENU_SELECT = MenuState.SELECT_SOUND;
		public const int MENU_BACK = MenuState.BACK_SOUND;
	}
}
