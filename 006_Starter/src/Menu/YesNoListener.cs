/*
 * Switches a yes/no texture component between its YES and NO keys on each activation, whatever the
 * gesture, and plays beep_menu. Any current key other than YES switches to YES.
 */
using System;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Texture;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class YesNoListener : BCGamePadActivationListener
    {
        private BCTextureMultiComponent yesNoComponent;

        private MenuState menuState;

        public YesNoListener(BCTextureMultiComponent yesNoComponent, MenuState menuState)
        {
            this.yesNoComponent = yesNoComponent;

            this.menuState = menuState;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            if (yesNoComponent.getCurrentTexture().Equals("YES"))
            {
                yesNoComponent.setCurrentTexture("NO");
            }
            else
            {
                yesNoComponent.setCurrentTexture("YES");
            }

            menuState.playSound((int)MenuState.SoundIndexes.beep_menu);
        }
    }
}
