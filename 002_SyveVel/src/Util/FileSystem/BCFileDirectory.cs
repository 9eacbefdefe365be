/*
 * Loads a list of asset dictionaries through the XNA ContentManager and files each dictionary
 * under the runtime type name of its first entry's processed object. Exists and Load look an asset
 * up by typeof(T).FullName and then by asset name. finalize hands every entry of a type to the
 * finalizer registered under that type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using SyveVel.Util.FileSystem;

namespace SyveVel.Util.FileSystem {
	public class BCFileDirectory {

		private String directory;
		private Dictionary<string, Dictionary<string, BCContentEntry> > loadedData = new Dictionary<string, Dictionary<string, BCContentEntry>>();

		public BCFileDirectory(String directoryFile, ContentManager content) {
			this.directory = directoryFile + "/";

			var contentObjects = content.Load<List<Dictionary<string, BCContentEntry>>>(directoryFile);

			loadedData = new Dictionary<string, Dictionary<string, BCContentEntry>>();
			for (int i = 0; i < contentObjects.Count; i++) {
				// Only the first entry decides the key for the whole dictionary. First throws on
				// an empty dictionary, and Add throws if two dictionaries resolve to the same type
				// name.
				var entry = contentObjects[i].Values.First();

				loadedData.Add(entry.processedObject.GetType().FullName, contentObjects[i]);
			}
		}

		public String getDirectory() {
			return directory;
		}

		public bool Exists<T>(String assetName) {
			var specificFileSystem = BCGeneralUtil.getValues(loadedData, typeof (T).FullName);
			return specificFileSystem != null && specificFileSystem.ContainsKey(assetName);
		}

		public T Load<T>(String assetName) {
			var specificFileSystem = BCGeneralUtil.getValues(loadedData, typeof (T).FullName);
			if (specificFileSystem != null && specificFileSystem.ContainsKey(assetName)) {
				return (T) BCGeneralUtil.getValues(specificFileSystem, assetName).processedObject;
			}
			// A missing type or asset name gives default(T), which is null for reference types,
			// rather than an exception.
			return default(T);
		}

		public void finalize(Dictionary<String, BCTypeFinalizer> finalizers) {
			BCTypeFinalizer finalizer;
			// Type names with no registered finalizer are skipped, and their entries are left
			// untouched.
			foreach (String type in loadedData.Keys) {
				if (finalizers.TryGetValue(type, out finalizer)) {
					var loaded = BCGeneralUtil.getValues(loadedData, type);
					foreach (var entry in loaded.Values) {
						finalizer.finalize(entry.processedObject);
					}
				}
			}
		}
	}
}
