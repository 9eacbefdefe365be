/*
 * Creates an object per new name under a lock on this instance and returns what
 * BCGeneralUtil.getValues yields for that name. clearDictionary empties the map without locking.
 */
using System.Collections.Generic;

namespace SyveVel.Util
{
    public class BCFlagDictionary
    {
        public object getFlag(string name){
            lock (this) {
                if (!flags.ContainsKey(name)) flags.Add(name, new object());
                return BCGeneralUtil.getValues<object>(flags, name);
            }
        }

        public void clearDictionary(){
            flags.Clear();
        }

        Dictionary<string, object> flags = new Dictionary<string, object>();
    }
}
