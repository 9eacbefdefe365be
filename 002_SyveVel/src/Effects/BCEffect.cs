using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Effects
{
    /// <summary>
    /// This is a simple interface that enables chanting the effect being loaded
    /// </summary>
    public interface BCEffect
    {
        /// <summary>
        /// List of all the effect params - used to create a hash.
        /// </summary>
        List<object> getParametersList();

        /// <summary>
        /// The inner effect
        /// </summary>
        Effect getEffect();

        /// <summary>
        /// The returned node lets the caller remove its feeder later.
        /// </summary>
        LinkedListNode<BCEffectFeeder> addFeeder(BCEffectFeeder feeder);
        /// <summary>
        /// Pushes feeder values using parameters from the mother effect.
        /// </summary>
        void updateFeed(BCParameterHolder caller);

        /// <summary>
        /// Maps a parameter name to its name inside the composed effect.
        /// </summary>
        string getTranslatedName(string name);
    }

    /// <summary>
    /// Only for the mother effect - the one which the geometries use.
    /// </summary>
    public interface BCParameterHolder
    {
        object getFeedParameter(string name);
    }
}
