/*
 * Holds a string prefix through a matching setter and getter.
 */
namespace SyveVel.Effects.Composer.Engine.FunctionStrategies.Repeat
{
    public interface BCParamPrefixer
    {
        void setPrefix(string prefix);
        string getPrefix();
    }
}
