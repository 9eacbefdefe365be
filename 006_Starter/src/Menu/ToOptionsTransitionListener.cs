/*
 * A fade transition into the options menu that resets the Options object as it happens. The same
 * Options instance is passed to the base as extra info, and onTransition relies on that when it
 * casts the value back.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container.LayoutManager;

namespace Starter.Menu
{
    public class ToOptionsTransitionListener : GamePadFadeTransitionListener
    {
        public ToOptionsTransitionListener(BCFadeLayoutManager fadeLayout,
            BCComponent fromComponent, BCComponent toMenu,
            BCComponent toComponent, Options options)
            : base(options.menuState, MenuState.SELECT_SOUND, fadeLayout, fromComponent,
                toMenu, toComponent, options)
        {
        }

        public override void onTransition(object extraInfo)
        {
            ((Options)extraInfo).reset();
        }
    }
}
