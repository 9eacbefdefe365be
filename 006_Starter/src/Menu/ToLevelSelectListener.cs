/*
 * Fades from the given component to the level selection menu, with the select sound and the
 * LevelSelect passed to the base class. When the transition fires, it synchronizes game storage
 * and resets the level selector.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class ToLevelSelectListener : GamePadFadeTransitionListener
    {
        public ToLevelSelectListener(BCFadeLayoutManager fadeLayout, BCComponent fromComponent, BCComponent toMenu, BCComponent toComponent, LevelSelect levelSelect)
            : base(levelSelect.menuState, MenuState.SELECT_SOUND, fadeLayout, fromComponent, toMenu, toComponent, levelSelect)
        {
        }

        public override void onTransition(object extraInfo)
        {
            // The cast requires extraInfo to be a LevelSelect, matching what the constructor
            // passes to the base class.
            GameStorageHelper.instance.synchronize(true);
            ((LevelSelect)extraInfo).reset();
        }
    }
}
