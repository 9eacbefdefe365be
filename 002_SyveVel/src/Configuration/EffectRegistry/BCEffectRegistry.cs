/*
 * Indexes effect functions two ways: by function id to its feeder class, file and assembly, and by
 * feeder class to a table of function name to id and file. A third map stores one use string per
 * feeder class. Each add goes through Dictionary.Add, so a repeated function id, use class or
 * function name within a class throws ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace SyveVel.Configuration.EffectRegistry
{
	public class BCEffectRegistry
	{
		public Dictionary<String, String[]> feederInfoByFunctionID = new Dictionary<string, string[]>();	
		public Dictionary<String, Dictionary<String, String[]>> functionInfoByFeederClass = new Dictionary<string, Dictionary<string, string[]>>();
		public Dictionary<String, String> feederUseByFeederClass = new Dictionary<string, string>();
		
		public void addUse(String feederClass, String use) {
			this.feederUseByFeederClass.Add(feederClass, use);
		}
		
		public void addFunction (String feederClass, String functionId, String feederAssembly, String functionName, String functionFile)
		{
			// Array order is class, file, assembly; the id entry is stored before the per-class
			// name entry.
			this.feederInfoByFunctionID.Add (functionId, new String[] { feederClass, functionFile, feederAssembly });
			Dictionary<String, String[]> functions = null;
			// The first function of a feeder class creates that class's name table.
			if (!this.functionInfoByFeederClass.ContainsKey (feederClass)) {
				functions = new Dictionary<string, string[]> ();
				this.functionInfoByFeederClass.Add (feederClass,functions);
			} else {
				this.functionInfoByFeederClass.TryGetValue(feederClass, out functions);
			}
			functions.Add(functionName, new String[] { functionId, functionFile });
		}
	}
}
