
/*
 * Menu event type that adds a single boolean focused flag to its base event.
 */
namespace SyveVel.Util.Menu.Control.Events
{
    public class BCFocusEvent : BCMenuEvent
    {
        public bool focused;
    }
}
