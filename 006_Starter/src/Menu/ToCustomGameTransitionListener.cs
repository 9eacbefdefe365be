/*
 * Fade transition into the custom game screen that carries the CustomGame as extra info. Once the
 * fade is accepted, it synchronizes game storage and then resets that screen.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container.LayoutManager;

namespace Starter.Menu
{
    public class ToCustomGameTransitionListener : GamePadFadeTransitionListener
    {
        public ToCustomGameTransitionListener(BCFadeLayoutManager fadeLayout,
            BCComponent fromComponent, BCComponent toMenu,
            BCComponent toComponent, CustomGame customGame)
            : base(customGame.menuState, MenuState.SELECT_SOUND, fadeLayout, fromComponent, toMenu, toComponent, customGame)
        {
        }

        public override void onTransition(object extraInfo)
        {
            GameStorageHelper.instance.synchronize(true);
            ((CustomGame)extraInfo).reset();
        }
    }
}
