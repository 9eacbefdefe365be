/*
 * Holds two string-to-string maps, processorsDictionary and assemblyDictionary, both created empty
 * so callers can add entries without null checks.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SyveVel.Configuration
{
    public class BCImport
    {
        public Dictionary<String, String> processorsDictionary = new Dictionary<string, string>();
        public Dictionary<String, String> assemblyDictionary = new Dictionary<string, string>();
    }
}
