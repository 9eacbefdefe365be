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
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts and ends without saves.
        /// </summary>
        public StorageTests()
        {
            MenuSteps.deleteSaves();
        }

        public void Dispose()
        {
            // The guide flags are static. They are reset here so a failed assertion cannot leave
            // them set for other tests.
            Guide.SimulateNoStorageDevice = false;
            Guide.SimulateGuideVisible = false;
            MenuSteps.deleteSaves();
        }

        [Fact]
        public void SavesTheProgressAtStartAndFromOptionsAndLoadsItOnTheNextStart()
        {
            Game1 game;
            MenuState menu = MenuSteps.toMainMenu(out game);
            // The start writes Starter1.xml, and the save from options writes Starter2.xml beside
            // it.
            Assert.Contains("<challenge>1</challenge>", File.ReadAllText(MenuSteps.SAVES + "/Starter1.xml"));

            game.setCurrentChallenge(3); // as won challenges leave it
            // Two Downs and A open options. Three more Downs and A select the storage device,
            // which saves.
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            Assert.Same(menu.options.selectStorageDeviceLabel, menu.menuManager_1.getFocused());
            Assert.Contains("<challenge>3</challenge>", File.ReadAllText(MenuSteps.SAVES + "/Starter2.xml"));

            // Another file with the saves' name but not their extension is neither read nor deleted.
            File.WriteAllText(MenuSteps.SAVES + "/Starter9.txt", "notes");
            MenuSteps.toMainMenu(out game);
            // 3 comes from Starter2.xml, not 1 from Starter1.xml.
            Assert.Equal(3, game.getCurrentChallenge());
            Assert.True(File.Exists(MenuSteps.SAVES + "/Starter9.txt"));
        }

        [Fact]
        public void ShowsNoDeviceAtStartThenCantDisplayThenDeviceErrorFromOptions()
        {
            Guide.SimulateNoStorageDevice = true;
            Game1 game;
            MenuState menu = MenuSteps.toMainMenu(out game);
            MenuSteps.shows(menu, menu.noStorageDevice.mainComponent, menu.noStorageDevice.okLabel);
            // Cleared before OK so the menu that follows finds a device.
            Guide.SimulateNoStorageDevice = false;
            MenuSteps.go(game, Buttons.A);
            MenuSteps.shows(menu, menu.mainMenu.mainComponent, menu.mainMenu.startGame);

            // A visible guide keeps the device selector from showing.
            Guide.SimulateGuideVisible = true;
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.shows(menu, menu.cantDisplaySelectStorage.mainComponent, menu.cantDisplaySelectStorage.okLabel);
            Guide.SimulateGuideVisible = false;
            MenuSteps.go(game, Buttons.A);
            MenuSteps.shows(menu, menu.mainMenu.mainComponent, menu.mainMenu.startGame);

            // A file where the device's folder should be: the device fails to open it.
            Directory.CreateDirectory("Storage");
            // Storage is created first so the file can be written at the SAVES path.
            File.WriteAllText(MenuSteps.SAVES, "");
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            MenuSteps.shows(menu, menu.storageDeviceError.mainComponent, menu.storageDeviceError.okLabel);
            MenuSteps.go(game, Buttons.A);
            // After a device error, OK returns to options with the same entry focused, not to the
            // main menu.
            MenuSteps.shows(menu, menu.options.mainComponent, menu.options.selectStorageDeviceLabel);
        }
    }
}
