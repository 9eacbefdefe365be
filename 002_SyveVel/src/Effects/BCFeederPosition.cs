/*
 * Gives each distinct feeder type string a stable number, in order of first request: the first
 * type asked for gets 0, the next gets 1, and so on. Unknown types are added under a lock with a
 * second check, so two threads that race on the same new type do not both add it.
 */
using System.Collections.Generic;

namespace SyveVel.Effects
{
    public class BCFeederPosition
    {
        private static int subscribersCount = 0;
        private static Dictionary<string,int> subscribedFeeders = new Dictionary<string,int>();

        public static int getPosition(string feederType)
        {
            if (!subscribedFeeders.ContainsKey(feederType))
                lock (subscribedFeeders)
                    if ( !subscribedFeeders.ContainsKey(feederType))
                    {
                        subscribedFeeders.Add(feederType, subscribersCount);
                        subscribersCount++;
                    }

            return SyveVel.Util.BCGeneralUtil.getValues<int>(subscribedFeeders, feederType);
        }
    }
}
