/*
 * Builds an effect feeder from the settings in a property script.
 */
using SyveVel.Effects;
using SyveVel.Script;

namespace Insulin.Scene.Conditions {
    public interface INFeederFactory {
        BCEffectFeeder createFeeder(BCPropertyScript script);
    }
}
