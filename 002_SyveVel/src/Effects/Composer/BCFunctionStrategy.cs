/*
 * Strategy that takes effect-file text and a feeder and returns adapted header text.
 */
using SyveVel.Effects.Composer.Engine;

namespace SyveVel.Effects.Composer
{
    public interface BCFunctionStrategy
    {
        string adaptHeader(string file, BCEffectFeeder feeder);
    }
}
