/*
 * Base class for objects that push values into a BCEffect. Subclasses implement feed, and each
 * instance looks up a slot number by its concrete type's full name, which subclasses use to index
 * per-effect data. The static effectRegistry must be assigned before getFunction or getUse run,
 * because both look up this type name there.
 */
using System;
using System.Collections.Generic;
using SyveVel.Util.GlobalInfo;
using SyveVel.Configuration.EffectRegistry;
using SyveVel.Effects.Composer;

namespace SyveVel.Effects
{
    /// <summary>
    /// Feed the effects wth parameters.
    /// </summary>
    public abstract class BCEffectFeeder
    {
        private static object globalFlag = new object();
        /// <summary>
        /// -1 means the slot has not been looked up yet.
        /// </summary>
        internal int globalPosition = -1;

        public static BCEffectRegistry effectRegistry;

        protected BCEffectFeeder()
        {
        }

        /// <summary>
        /// Feed an effect with parameters.
        /// </summary>
        /// <param name="effect">Effect to be fed.</param>
        /// <param name="caller">Object that triggered the feed.</param>
        public abstract void feed(BCEffect effect, BCParameterHolder caller);

        /// <summary>
        /// Gets the global position for the feeder class.
        /// </summary>
        public int getGlobalPosition()
        {
            // The outer test skips the lock once the slot is known, and the inner test stops two
            // threads that both passed the outer test from looking it up twice.
            if (this.globalPosition == -1)
            {
                lock (globalFlag)
                {
                    if (this.globalPosition == -1)
                    {
                        this.globalPosition = BCFeederPosition.getPosition(this.GetType().FullName);
                    }
                }
            }

            return this.globalPosition;
        }

        //adaptation
        public virtual Object getAdaptParameters(String strategyId)
        {
            return null;
        }

        public virtual BCFunction getFunction(String name)
        {
            Dictionary<String, String[]> functionsData;
            // For an unregistered type or function name, these lookups return null and the next
            // access throws. Otherwise data[0] and data[1] become the BCFunction's first two
            // arguments.
            effectRegistry.functionInfoByFeederClass.TryGetValue(this.GetType().FullName, out functionsData);

            String[] data;
            functionsData.TryGetValue(name, out data);

            return new BCFunction(data[0], data[1], this);
        }

        #region virtual methods

        public String getUse()
        {
            String use;
            // Returns null when this type has no registered use.
            effectRegistry.feederUseByFeederClass.TryGetValue(this.GetType().FullName, out use);
            return use;
        }

        public virtual String generateAdaptParametersDescriptor()
        {
            return "";
        }

        public virtual void processAdaptParametersDescriptor(String descriptor)
        {
        }

        public virtual void procaessFeedParameters(String parametersDescriptor)
        {
        }

        #endregion
    }
}
