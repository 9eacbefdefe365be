/*
 * Creates sounds from property scripts by asking a chain of factories in turn: the built-in
 * sound-effect factory first, then those added through addFactory in the order added. The first
 * non-null sound wins, and if none comes back an exception naming the prefix and the sound-type is
 * thrown. Volume groups live in one static table keyed by name, which subclasses read when they
 * configure sounds.
 */
using System;
using System.Collections.Generic;

using SyveVel.Script;

namespace SyveVel.Audio
{
    public abstract class BCSoundFactory
    {
        private static BCSoundFactory[] knownFactories = new BCSoundFactory[]
        {
            SoundEffectImpl.BCSoundFactory_SE.getInstance(),
        };
        private static List<BCSoundFactory> extraFactories = new List<BCSoundFactory>();

        protected static Dictionary<string, BCVolumeGroup> volumeGroups = new Dictionary<string, BCVolumeGroup>();

        public abstract BCSound getSound(string prefix, BCPropertyScript script);

        public static void addFactory(BCSoundFactory factory)
        {
            extraFactories.Add(factory);
        }

        public static void addVolumeGroup(string name, BCVolumeGroup group)
        {
            // Replaces a group already registered under the same name, where Add alone would throw
            // on the duplicate key.
            if (volumeGroups.ContainsKey(name))
            {
                volumeGroups.Remove(name);
            }
            volumeGroups.Add(name, group);
        }

        public static BCSound createSound(string prefix, BCPropertyScript script)
        {
            BCSound toReturn = null;

            for (int i = 0; i < knownFactories.Length; i++)
            {
                toReturn = knownFactories[i].getSound(prefix, script);
                if (toReturn != null)
                {
                    return toReturn;
                }
            }

            for (int i = 0; i < extraFactories.Count; i++)
            {
                toReturn = extraFactories[i].getSound(prefix, script);
                if (toReturn != null)
                {
                    return toReturn;
                }
            }

            throw new Exception("Can't create sound " + prefix + " of type " + script.getString("sound-type"));
        }
    }
}
