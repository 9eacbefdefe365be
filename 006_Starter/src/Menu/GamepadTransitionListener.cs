/*
 * Moves menu focus between two fixed components on activation. It unselects the source, selects
 * the target and plays the vertical move sound. Focus then passes to the target through the
 * event's menu manager.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Control.Input;

namespace Starter.Menu
{
    public class GamepadTransitionListener : BCGamePadActivationListener
    {
        public BCComponent fromComponent;
        public BCComponent toComponent;

        private MenuState menuState;

        public GamepadTransitionListener(BCComponent fromComponent, BCComponent toComponent, MenuState menuState)
        {
            this.fromComponent = fromComponent;
            this.toComponent = toComponent;
            this.menuState = menuState;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            fromComponent.unselect();
            toComponent.select();
            menuState.playSound(MenuState.MOVE_VERTICAL_SOUND);
            menuEvent.menuManager.setFocused(toComponent);
        }

    }
}
