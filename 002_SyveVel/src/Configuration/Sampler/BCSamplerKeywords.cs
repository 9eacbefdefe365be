/*
 * Two-way map between short and long keyword forms. Long forms are upper-cased on insert and on
 * lookup, so they match regardless of case, while short forms must match exactly; a missing key
 * returns null.
 */
using System;
using System.Collections.Generic;

using SyveVel.Util;

namespace SyveVel.Configuration.Sampler
{
    public class BCSamplerKeywords
    {
        public Dictionary<String, String> shortByLong = new Dictionary<string, string>();
        public Dictionary<String, String> longByShort = new Dictionary<string, string>();

        public void addKeyword(String shortVersion, String longVersion)
        {
            // Dictionary.Add throws on a duplicate key, and long forms differing only in case
            // collide; if the second Add throws, the first entry remains.
            shortByLong.Add(longVersion.ToUpper(), shortVersion);
            longByShort.Add(shortVersion, longVersion);
        }

        public String getShortByLong(String longVersion)
        {
            String shortVersion = null;
            shortByLong.TryGetValue(longVersion.ToUpper(), out shortVersion);
            return shortVersion;
        }

        public String getLongByShort(String shortVersion)
        {
            String longVersion = null;
            longByShort.TryGetValue(shortVersion, out longVersion);
            return longVersion;
        }
    }
}
