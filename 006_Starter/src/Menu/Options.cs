/*
 * Builds the options screen. A three-row grid pairs labels with values for music volume, effects
 * volume and difficulty. Below it, a column holds the storage-device, view-controls and
 * view-powerups labels. Each value label changes its setting through one listener registered for
 * both LEFT and RIGHT gamepad gestures. A focus listener links each label to its value display. B
 * on any label fades back to the main menu. The main menu's options entry opens this screen with
 * A, and reset copies the game's stored settings into the displays.
 */
using Microsoft.Xna.Framework.Graphics;
using Starter.Load;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Texture;
using Microsoft.Xna.Framework;

namespace Starter.Menu
{
    public class Options
    {
        /// <summary>
        /// Root component presented when the options screen is opened.
        /// </summary>
        public BCComponent mainComponent;

        public BCComponent viewControlsLabel;
        public BCComponent viewPowerupsLabel;
        
        private Game1 game;
        public MenuState menuState;

        private BCTextureNumberComponent musicVolume;
        private BCTextureNumberComponent effectsVolume;
        private BCTextureMultiTextComponent difficulties;
        /// <summary>
        /// Difficulty keys in index order; reset indexes this array with game.getDifficulty, so the
        /// stored difficulty must lie within 0..4.
        /// </summary>
        private string[] difficultyKeys = { "VeryEasy", "Easy", "Medium", "Hard", "VeryHard", };

        public BCComponent selectStorageDeviceLabel;

        public Options(MenuState menuState)
        {
            this.menuState = menuState;
            game = menuState.game;

            //// menu

            BCContainer containerBorder = new BCContainer(new BCBorderLayoutManager());
            // Three rows by two columns, filled row by row as label then value.
            BCContainer container = new BCContainer(new BCGridLayoutManager(3, 2));
            containerBorder.addComponent(container, BCBorderLayoutPosition.TOP);

            BCComponent musicVolumeLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("MusicVolume"), 0);
            container.addComponent(musicVolumeLabel);
            // The field keeps the number component used by the listener and reset, while the
            // wrapped version built from it is what gets laid out.
            musicVolume = (BCTextureNumberComponent)menuState.menuUtil.createNumberComponent(1);
            BCComponent weakMusicVolume = menuState.menuUtil.addStaticForeground(menuState.menuUtil.createNumberComponent(musicVolume));
            container.addComponent(weakMusicVolume);
            // Links focus on the label to its value display.
            musicVolumeLabel.addFocusListener(new PairFocusListener(weakMusicVolume));

            MusicVolumeListener musicVolumeListener = new MusicVolumeListener(musicVolume, menuState.game, menuState);
            // One listener handles both directions for this setting.
            musicVolumeLabel.addGamePadActivationListener(musicVolumeListener, BCGamePadGesture.LEFT);
            musicVolumeLabel.addGamePadActivationListener(musicVolumeListener, BCGamePadGesture.RIGHT);

            BCComponent effectsVolumeLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("EffectsVolume"), 0);
            container.addComponent(effectsVolumeLabel);
            effectsVolume = (BCTextureNumberComponent)menuState.menuUtil.createNumberComponent(1);
            BCComponent weakEffectsVolume = menuState.menuUtil.addStaticForeground(menuState.menuUtil.createNumberComponent(effectsVolume));
            container.addComponent(weakEffectsVolume);
            effectsVolumeLabel.addFocusListener(new PairFocusListener(weakEffectsVolume));

            EffectsVolumeListener effectsVolumeListener = new EffectsVolumeListener(effectsVolume, menuState.game, menuState);
            effectsVolumeLabel.addGamePadActivationListener(effectsVolumeListener, BCGamePadGesture.LEFT);
            effectsVolumeLabel.addGamePadActivationListener(effectsVolumeListener, BCGamePadGesture.RIGHT);

            BCComponent difficultyLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("Difficulty"), 0);
            container.addComponent(difficultyLabel);
            difficulties = (BCTextureMultiTextComponent)menuState.menuUtil.createMultiTextComponent();
            difficulties.setMessages(difficultyKeys);
            // The display shows the first key until reset applies the stored difficulty.
            difficulties.setCurrentMessage(difficultyKeys[0]);
            BCComponent weakDifficulty = menuState.menuUtil.addStaticForeground(menuState.menuUtil.createNumberComponent(menuState.menuUtil.addToFlowContainer(difficulties, 1)));
            container.addComponent(weakDifficulty);
            difficultyLabel.addFocusListener(new PairFocusListener(weakDifficulty));

            DifficultyListener difficultyListener = new DifficultyListener(difficulties, difficultyKeys, menuState.game, menuState);
            difficultyLabel.addGamePadActivationListener(difficultyListener, BCGamePadGesture.LEFT);
            difficultyLabel.addGamePadActivationListener(difficultyListener, BCGamePadGesture.RIGHT);

            // Three rows by one column for the action labels at the bottom of the screen.
            BCContainer verticalContainer = new BCContainer(new BCGridLayoutManager(3, 1));
            selectStorageDeviceLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("SelectStorageDevice"), 0);
            verticalContainer.addComponent(selectStorageDeviceLabel);
            containerBorder.addComponent(verticalContainer, BCBorderLayoutPosition.BOTTOM);

            viewControlsLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("ViewControls"), 0);
            verticalContainer.addComponent(viewControlsLabel);

            viewPowerupsLabel = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("ViewPowerups"), 0);
            verticalContainer.addComponent(viewPowerupsLabel);
            
            BCContainer main = new BCContainer(new BCFlowLayoutManager());
            main.addComponent(menuState.menuUtil.addStaticForeground(containerBorder));

            mainComponent = main;
            // A on the main menu's options entry transitions to this screen with the music volume
            // label as the given target, passing this instance along.
            menuState.mainMenu.options.addGamePadActivationListener(new ToOptionsTransitionListener(menuState.fadeLayout, menuState.mainMenu.options, mainComponent, musicVolumeLabel, this), BCGamePadGesture.A);
            // A on the storage label starts device selection with this screen and label as
            // context.
            selectStorageDeviceLabel.addGamePadActivationListener(new SelectStorageDeviceListener(menuState, mainComponent, selectStorageDeviceLabel), BCGamePadGesture.A);

            // Every focusable label gets the same back behaviour, so B works wherever focus is.
            addBackBehavior(musicVolumeLabel, menuState);
            addBackBehavior(effectsVolumeLabel, menuState);
            addBackBehavior(difficultyLabel, menuState);
            addBackBehavior(selectStorageDeviceLabel, menuState);
            addBackBehavior(viewControlsLabel, menuState);
            addBackBehavior(viewPowerupsLabel, menuState);

            // Vertical navigation follows the on-screen order: the three settings first, then the
            // three action labels.
            menuState.menuUtil.organizeVerticalMovement(menuState, musicVolumeLabel, effectsVolumeLabel, difficultyLabel, selectStorageDeviceLabel, viewControlsLabel, viewPowerupsLabel);
        }
        
        /// <summary>
        /// Registers a B gesture that plays the back sound and fades from this component to the
        /// main menu, targeting the start-game entry.
        /// </summary>
        private void addBackBehavior(BCComponent component, MenuState menuState)
        {
            component.addGamePadActivationListener(new GamePadFadeTransitionListener(menuState, MenuState.BACK_SOUND, menuState.fadeLayout, component, menuState.mainMenu.mainComponent, menuState.mainMenu.startGame), BCGamePadGesture.B);
        }

        /// <summary>
        /// Overwrites the displayed volumes and difficulty with the values currently stored in the
        /// game.
        /// </summary>
        public void reset()
        {
            musicVolume.setValue(game.getMusicVolume());
            effectsVolume.setValue(game.getEffectsVolume());

            difficulties.setCurrentMessage(difficultyKeys[game.getDifficulty()]);
        }
    }
}
