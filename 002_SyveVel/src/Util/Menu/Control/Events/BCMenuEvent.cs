/*
 * Base menu event holding only a menu manager reference, extended by BCGamePadEvent.
 */
namespace SyveVel.Util.Menu.Control.Events {
    public class BCMenuEvent {
        public BCMenuManager menuManager;
    }
}
