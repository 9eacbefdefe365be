/*
 * Fade transition into the player-choosing screen that passes that screen as the extra info. Once
 * the fade is accepted, onTransition casts it back and calls reset to redraw the panels.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container.LayoutManager;

namespace Starter.Menu
{
    public class ChoosePlayersFadeTransition : GamePadFadeTransitionListener
    {
        public ChoosePlayersFadeTransition(BCFadeLayoutManager fadeLayout,
            BCComponent fromComponent, BCComponent toMenu,
            BCComponent toComponent, ChoosePlayers choosePlayers)
            : base(choosePlayers.menuState, MenuState.SELECT_SOUND, fadeLayout, fromComponent, toMenu, toComponent, choosePlayers)
        {
        }

        public override void onTransition(object extraInfo)
        {
            ((ChoosePlayers)extraInfo).reset();
        }
    }
}
