using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Starter;
using Starter.Menu;
using Starter.Presentation;
using SyveVel.Util.Menu;
using Xunit;

namespace Tests.Starter
{
    /// <summary>
    /// Steps the menu tests (storage, custom game, level select) share.
    /// </summary>
    public static class MenuSteps
    {
        /// <summary>
        /// From the start to the main menu, faded in, with the storage device asked for.
        /// </summary>
        public static MenuState toMainMenu(out Game1 game)
        {
            game = StarterGame.start();
            Assert.NotNull(StarterGame.tickUntil<PresentationState>(game, 30));
            MenuState menu = null;
            for (int i = 0; i < 60 && menu == null; i++)
            {
                StarterGame.press(game, Buttons.Start);
                menu = StarterGame.tickUntil<MenuState>(game, 1);
            }
            Assert.NotNull(menu);
            StarterGame.tick(game, 60);
            return menu;
        }

        /// <summary>
        /// Presses each button in turn, then waits out the fade between screens.
        /// </summary>
        public static void go(Game1 game, params Buttons[] buttons)
        {
            foreach (Buttons button in buttons)
            {
                StarterGame.press(game, button);
            }
            StarterGame.tick(game, 60);
        }

        public const string SAVES = "Storage/Starter";

        /// <summary>
        /// Every start that reaches the menu saves under Storage/: the menu tests delete that before and after.
        /// </summary>
        public static void deleteSaves()
        {
            if (File.Exists(SAVES)) File.Delete(SAVES);
            if (Directory.Exists(SAVES)) Directory.Delete(SAVES, true);
            if (Directory.Exists("Storage") && Directory.GetFileSystemEntries("Storage").Length == 0) Directory.Delete("Storage");
        }

        /// <summary>
        /// The screen shown and the entry focused on it.
        /// </summary>
        public static void shows(MenuState menu, BCComponent screen, BCComponent focused)
        {
            Assert.Same(screen, menu.fadeLayout.getPresentedComponent());
            Assert.Same(focused, menu.menuManager_1.getFocused());
        }
    }

    public class StorageTests : IDisposable
    {
        public StorageTests()
        {
            MenuSteps.deleteSaves();
        }

        public void Dispose()
        {
            Guide.SimulateNoStorageDevice = false;
            Guide.SimulateGuideVisible = false;
            MenuSteps.deleteSaves();
        }

        [Fact]
        public void SavesTheProgressAtStartAndFromOptionsAndLoadsItOnTheNextStart()
        {
            Game1 game;
            MenuState menu = MenuSteps.toMainMenu(out game);
            Assert.Contains("<challenge>1</challenge>", File.ReadAllText(MenuSteps.SAVES + "/Starter1.xml"));

            game.setCurrentChallenge(3); // as won challenges leave it
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            Assert.Same(menu.options.selectStorageDeviceLabel, menu.menuManager_1.getFocused());
            Assert.Contains("<challenge>3</challenge>", File.ReadAllText(MenuSteps.SAVES + "/Starter2.xml"));

            MenuSteps.toMainMenu(out game);
            Assert.Equal(3, game.getCurrentChallenge());
        }

        [Fact]
        public void ShowsNoDeviceAtStartThenCantDisplayThenDeviceErrorFromOptions()
        {
            Guide.SimulateNoStorageDevice = true;
            Game1 game;
            MenuState menu = MenuSteps.toMainMenu(out game);
            MenuSteps.shows(menu, menu.noStorageDevice.mainComponent, menu.noStorageDevice.okLabel);
            Guide.SimulateNoStorageDevice = false;
            MenuSteps.go(game, Buttons.A);
            MenuSteps.shows(menu, menu.mainMenu.mainComponent, menu.mainMenu.startGame);

            Guide.SimulateGuideVisible = true;
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.shows(menu, menu.cantDisplaySelectStorage.mainComponent, menu.cantDisplaySelectStorage.okLabel);
            Guide.SimulateGuideVisible = false;
            MenuSteps.go(game, Buttons.A);
            MenuSteps.shows(menu, menu.mainMenu.mainComponent, menu.mainMenu.startGame);

            // A file where the device's folder should be: the device fails to open it.
            Directory.CreateDirectory("Storage");
            File.WriteAllText(MenuSteps.SAVES, "");
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.shows(menu, menu.storageDeviceError.mainComponent, menu.storageDeviceError.okLabel);
            MenuSteps.go(game, Buttons.A);
            MenuSteps.shows(menu, menu.options.mainComponent, menu.options.selectStorageDeviceLabel);
        }
    }
}
