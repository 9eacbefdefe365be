/*
 * Declares a light manager class that has no members.
 */
using SyveVel.Util;

namespace Insulin.Scene.Light
{
    public class INLightManager
    {


     
    }
}
