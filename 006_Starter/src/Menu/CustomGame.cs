using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu
{
    /// <summary>
    /// Custom game screen: choose the number of players and the maze size on each axis, whose
    /// product may not pass the unlocked maximum, toggle computer players and power-ups, then go
    /// on to choose the players.
    /// </summary>
    public class CustomGame
    {
        /// <summary>
        /// Smallest size on each axis; each maze corner joins only its neighbour along x, so with
        /// two cells along x the corners would pair off and the ends could not be reached.
        /// </summary>
        private const int MINIMUM_SIZE = 3;

        public SyveVel.Util.Menu.BCComponent mainComponent;
        /// <summary>
        /// The row focused when the screen is entered or returned to.
        /// </summary>
        public SyveVel.Util.Menu.BCComponent firstComponent;
        /// <summary>
        /// The choose-players screen hangs its transition on this row.
        /// </summary>
        public SyveVel.Util.Menu.BCComponent next;

        public BCTextureNumberComponent numberOfPlayers;
        public BCTextureNumberComponent sizeX;
        public BCTextureNumberComponent sizeY;
        public BCTextureNumberComponent sizeZ;
        public BCTextureNumberComponent totalSize;
        public BCTextureNumberComponent maximumSize;

        public BCTextureMultiComponent viewAIPlayers;

        public BCTextureMultiComponent usePowerups;
        public MenuState menuState;

        public CustomGame(MenuState menuState)
        {
            this.menuState = menuState;

            BCContainer mainContainer = new BCContainer(new BCGridLayoutManager(9, 1));

            //Description
            mainContainer.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("CustomGameLine_1"), 1));

            //NumberOfPlayers
            BCComponent numberOfPlayersMessage = createNumberRow(mainContainer, "NumberOfPlayers", 1, out numberOfPlayers);
            numberOfPlayers.setValue(2);
            numberOfPlayersMessage.addGamePadActivationListener(new AddPlayerListener(numberOfPlayers, menuState), BCGamePadGesture.RIGHT);
            numberOfPlayersMessage.addGamePadActivationListener(new SubstractSizeListener(numberOfPlayers, this, 1), BCGamePadGesture.LEFT);

            //Sizes
            BCComponent sizeXMessage = createSizeRow(mainContainer, "SizeX", out sizeX);
            BCComponent sizeYMessage = createSizeRow(mainContainer, "SizeY", out sizeY);
            BCComponent sizeZMessage = createSizeRow(mainContainer, "SizeZ", out sizeZ);

            //TotalSize and MaximumSize
            BCContainer sizesTemporal = new BCContainer(new BCGridLayoutManager(1, 4));
            mainContainer.addComponent(sizesTemporal);
            totalSize = (BCTextureNumberComponent)menuState.menuUtil.createNumberComponent(4);
            maximumSize = (BCTextureNumberComponent)menuState.menuUtil.createNumberComponent(4);
            sizesTemporal.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("TotalSize"), 0));
            sizesTemporal.addComponent(menuState.menuUtil.addToFlowContainer(totalSize, 1));
            sizesTemporal.addComponent(menuState.menuUtil.addToFlowContainer(menuState.menuUtil.createTextComponent("MaximumSize"), 0));
            sizesTemporal.addComponent(menuState.menuUtil.addToFlowContainer(maximumSize, 1));

            //viewAIPlayers
            BCContainer viewAIPlayerssTemporal = new BCContainer(new BCBorderLayoutManager());
            mainContainer.addComponent(viewAIPlayerssTemporal);

            BCComponent viewAIPlayersMessage = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("ViewAIPlayers"));
            viewAIPlayerssTemporal.addComponent(viewAIPlayersMessage, BCBorderLayoutPosition.LEFT);

            viewAIPlayers = (BCTextureMultiComponent)menuState.menuUtil.createYesNoComponent();
            BCComponent viewAIPlayersForeground = menuState.menuUtil.addStaticForeground(viewAIPlayers);

            BCContainer viewAIPlayersForegroundTemporal = new BCContainer(new BCBorderLayoutManager());
            viewAIPlayersForegroundTemporal.addComponent(viewAIPlayersForeground, BCBorderLayoutPosition.LEFT);
            viewAIPlayerssTemporal.addComponent(viewAIPlayersForegroundTemporal, BCBorderLayoutPosition.CENTER);

            viewAIPlayersMessage.addGamePadActivationListener(new YesNoListener(viewAIPlayers, menuState), BCGamePadGesture.A);
            viewAIPlayersMessage.addFocusListener(new PairFocusListener(viewAIPlayersForegroundTemporal));

            //usePowerup
            BCContainer usePowerupstemporal = new BCContainer(new BCBorderLayoutManager());
            mainContainer.addComponent(usePowerupstemporal);

            BCComponent usePowerupsMessage = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("UsePowerups"));
            usePowerupstemporal.addComponent(usePowerupsMessage, BCBorderLayoutPosition.LEFT);

            usePowerups = (BCTextureMultiComponent)menuState.menuUtil.createYesNoComponent();
            BCComponent usePowerupsForeground = menuState.menuUtil.addStaticForeground(usePowerups);

            BCContainer usePowerupsForegroundTemporal = new BCContainer(new BCBorderLayoutManager());
            usePowerupsForegroundTemporal.addComponent(usePowerupsForeground, BCBorderLayoutPosition.LEFT);
            usePowerupstemporal.addComponent(usePowerupsForegroundTemporal, BCBorderLayoutPosition.CENTER);

            usePowerupsMessage.addGamePadActivationListener(new YesNoListener(usePowerups, menuState), BCGamePadGesture.A);
            usePowerupsMessage.addFocusListener(new PairFocusListener(usePowerupsForegroundTemporal));

            //Next
            next = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent("Next"), 1);
            mainContainer.addComponent(next);

            //Define main component
            BCContainer main = new BCContainer(new BCFlowLayoutManager());
            main.addComponent(menuState.menuUtil.addStaticForeground(mainContainer));
            mainComponent = main;
            firstComponent = numberOfPlayersMessage;

            //Configure the menu
            menuState.menuUtil.organizeVerticalMovement(menuState, numberOfPlayersMessage, sizeXMessage, sizeYMessage,
                                                                   sizeZMessage, viewAIPlayersMessage, usePowerupsMessage, next);

            // Activating Custom on the main menu opens this screen and focuses the players row.
            menuState.mainMenu.custom.addGamePadActivationListener(new ToCustomGameTransitionListener(menuState.fadeLayout, menuState.mainMenu.custom, mainComponent,
                                                                                                       firstComponent, this),
                                                                                                       BCGamePadGesture.A);

            // B on any row fades back to the main menu's Custom entry.
            addBackBehavior(numberOfPlayersMessage);
            addBackBehavior(sizeXMessage);
            addBackBehavior(sizeYMessage);
            addBackBehavior(sizeZMessage);
            addBackBehavior(viewAIPlayersMessage);
            addBackBehavior(usePowerupsMessage);
            addBackBehavior(next);
        }

        /// <summary>
        /// Adds a row with a label and its number display, focused together; returns the label.
        /// </summary>
        private BCComponent createNumberRow(BCContainer mainContainer, string messageKey, int maxColumns, out BCTextureNumberComponent number)
        {
            BCContainer temporal = new BCContainer(new BCGridLayoutManager(1, 2));
            mainContainer.addComponent(temporal);

            BCComponent message = menuState.menuUtil.addFlowForeground(menuState.menuUtil.createTextComponent(messageKey));
            temporal.addComponent(message);

            number = (BCTextureNumberComponent)menuState.menuUtil.createNumberComponent(maxColumns);
            BCComponent numberForeground = menuState.menuUtil.addPercentageForeground(menuState.menuUtil.createNumberComponent(number), 0.75f);
            message.addFocusListener(new PairFocusListener(numberForeground));
            temporal.addComponent(numberForeground);

            return message;
        }

        /// <summary>
        /// A size row: RIGHT grows the axis within the unlocked maximum, LEFT shrinks it down to
        /// MINIMUM_SIZE.
        /// </summary>
        private BCComponent createSizeRow(BCContainer mainContainer, string messageKey, out BCTextureNumberComponent size)
        {
            BCComponent message = createNumberRow(mainContainer, messageKey, 3, out size);
            size.setValue(MINIMUM_SIZE);
            message.addGamePadActivationListener(new AddSizeListener(size, this), BCGamePadGesture.RIGHT);
            message.addGamePadActivationListener(new SubstractSizeListener(size, this, MINIMUM_SIZE), BCGamePadGesture.LEFT);
            return message;
        }

        private void addBackBehavior(BCComponent component)
        {
            component.addGamePadActivationListener(new GamePadFadeTransitionListener(menuState, MenuState.BACK_SOUND, menuState.fadeLayout,
                                                                  component,
                                                                  menuState.mainMenu.mainComponent,
                                                                  menuState.mainMenu.custom), BCGamePadGesture.B);
        }

        /// <summary>
        /// Call on entry: the maximum follows the highest unlocked challenge, and the largest axis
        /// shrinks until the total fits it again (the stored challenge may have gone down).
        /// </summary>
        public void reset()
        {
            int maximum = menuState.game.getCurrentChallenge() * menuState.game.sizePerLevel;
            maximumSize.setValue(maximum);

            while (sizeX.getValue() * sizeY.getValue() * sizeZ.getValue() > maximum)
            {
                BCTextureNumberComponent largest = sizeX;
                if (sizeY.getValue() > largest.getValue()) largest = sizeY;
                if (sizeZ.getValue() > largest.getValue()) largest = sizeZ;
                if (largest.getValue() <= MINIMUM_SIZE) break;
                largest.setValue(largest.getValue() - 1);
            }
            totalSize.setValue(sizeX.getValue() * sizeY.getValue() * sizeZ.getValue());
        }
    }
}
