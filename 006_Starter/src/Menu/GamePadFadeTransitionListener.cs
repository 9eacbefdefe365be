/*
 * Gamepad listener that moves the menu to another screen. On activation it asks the fade layout to
 * present toMenu, and only if that succeeds does it move selection and focus from fromComponent to
 * toComponent, run the onTransition hook with extraInfo and play the sound. Its public target
 * fields can be changed after construction to point one listener at a new destination.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container.LayoutManager;

namespace Starter.Menu
{
    public class GamePadFadeTransitionListener : BCGamePadActivationListener
    {
        BCFadeLayoutManager fadeLayout;
        public BCComponent fromComponent;
        MenuState menuState;
        public int sound;
        public BCComponent toMenu;
        public BCComponent toComponent;
        public object extraInfo;

        /// <summary>
        /// Same as the full constructor but without extra info, so onTransition receives null.
        /// </summary>
        public GamePadFadeTransitionListener(MenuState menuState, int sound, BCFadeLayoutManager fadeLayout,
            BCComponent fromComponent, BCComponent toMenu,
            BCComponent toComponent)
            : this(menuState, sound, fadeLayout, fromComponent, toMenu, toComponent, null)
        {
        }

        public GamePadFadeTransitionListener(MenuState menuState, int sound, BCFadeLayoutManager fadeLayout,
            BCComponent fromComponent, BCComponent toMenu,
            BCComponent toComponent, object extraInfo)
        {
            this.menuState = menuState;
            this.sound = sound;
            this.fadeLayout = fadeLayout;
            this.fromComponent = fromComponent;
            this.toMenu = toMenu;
            this.toComponent = toComponent;
            this.extraInfo = extraInfo;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            // When the layout refuses, nothing else runs: no focus change, no hook and no sound.
            if (fadeLayout.setPresentedComponent(toMenu))
            {
                fromComponent.unselect();
                toComponent.select();
                
                menuEvent.menuManager.setFocused(toComponent);

                onTransition(extraInfo);
                menuState.playSound(sound);
            }
        }

        /// <summary>
        /// Does nothing here. Subclasses override it to prepare the target screen after the switch.
        /// </summary>
        public virtual void onTransition(object extraInfo)
        {
        }
    }
}
