/*
 * Two fixed instances serve as enum-like tags for a component's location data; the private
 * constructor allows no others, so tags are compared by reference.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace SyveVel.Util.Menu.Container.LayoutManager
{
    public class BCForegroundAndBackgroundType
    {
        private BCForegroundAndBackgroundType() {   }
        public static BCForegroundAndBackgroundType FOREGROUND = new BCForegroundAndBackgroundType();              
        public static BCForegroundAndBackgroundType BACKGROUND = new BCForegroundAndBackgroundType();
    }
}
