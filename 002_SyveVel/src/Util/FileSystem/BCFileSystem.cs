/*
 * Keeps one shared registry of loaded asset directories, keyed by path plus a trailing slash.
 * Asset loads go through the matching directory and fall back to the current ContentManager when
 * the directory returns null. Unloading a directory first runs the registered per-type finalizers
 * over it. A safe point records which directories are loaded, moves the current ContentManager to
 * a kept list and starts a fresh one with the same service provider and root. unloadAllButSafe
 * then drops every directory not recorded and unloads only the fresh manager, so content loaded
 * before the safe point stays.
 */
using System;
using Microsoft.Xna.Framework.Content;
using SyveVel.Util.Sort.LinkedList;
using System.Collections.Generic;

namespace SyveVel.Util.FileSystem
{
    public class BCFileSystem
    {

        private ContentManager contentManager;
        private string[] safeDirectories = null;
        private Dictionary<string, BCTypeFinalizer> finalizers = new Dictionary<string, BCTypeFinalizer>();
        private BCPooledDictionary<BCFileDirectory> loadedDirectories = new BCPooledDictionary<BCFileDirectory>();
        private BCPooledLinkedList<ContentManager> safeContentManagers = new BCPooledLinkedList<ContentManager>();
        private BCPooledLinkedList<string> directoryNames = new BCPooledLinkedList<string>();

        private BCFileSystem() { }

        public static BCFileSystem instance = new BCFileSystem();

        /// <summary>
        /// The first finalizer registered for a type wins; later registrations for the same type
        /// are ignored.
        /// </summary>
        public void addFinalizer(string type, BCTypeFinalizer finalizer)
        {
            if (!this.finalizers.ContainsKey(type))
            {
                this.finalizers.Add(type, finalizer);
            }
        }

        public void setContentManager(ContentManager contentManager)
        {
            this.contentManager = contentManager;
        }

        public void loadDirectory(string directoryFile)
        {
            // The key gets a trailing slash, so "maps" is stored as "maps/". Loading the same path
            // again keeps the first directory object.
            if (!this.loadedDirectories.containsKey(directoryFile + "/"))
            {
                this.loadedDirectories.add(directoryFile + "/", new BCFileDirectory(directoryFile, this.contentManager));
            }
        }

        public void getLoadedDirectoryNames(BCPooledLinkedList<string> directories)
        {
            this.loadedDirectories.getKeys(directories);
        }

        public T Load<T>(string assetName)
        {
            // The directory is fetched with the full asset name as the key. The ContentManager
            // fallback is tried only when that directory yields null and a manager has been set.
            BCFileDirectory directory = this.loadedDirectories.get(assetName);
            T value = directory.Load<T>(assetName);
            if (value == null && this.contentManager != null)
            {
                value = this.contentManager.Load<T>(assetName);
            }
            return value;
        }

        public bool Exists<T>(string assetName)
        {
            // Short-circuits: the directory's own Exists check runs only when potentialyExists
            // passes for the name.
            return this.loadedDirectories.potentialyExists(assetName) && this.loadedDirectories.get(assetName).Exists<T>(assetName);
        }

        /// <summary>
        /// The name is matched against the stored keys as given, so it must include the trailing
        /// slash that loadDirectory appended.
        /// </summary>
        public void unload(string directory)
        {
            if (this.loadedDirectories.containsKey(directory))
            {
                BCFileDirectory directoryObject = this.loadedDirectories.get(directory);
                directoryObject.finalize(this.finalizers);
                this.loadedDirectories.remove(directory);
            }
        }

        public void setSafePoint()
        {
            // The keys are copied into an array, so later calls that reuse directoryNames do not
            // change the recorded set.
            this.loadedDirectories.getKeys(this.directoryNames);
            this.safeDirectories = new string[this.directoryNames.Count()];
            LinkedListNode<string> node = this.directoryNames.First();
            int i = 0;
            while (node != null)
            {
                this.safeDirectories[i] = node.Value;
                i++;
                node = node.Next;
            }
            // The old manager is kept, not unloaded, so what it loaded stays in memory. From here
            // on, new loads use the fresh manager.
            this.safeContentManagers.AddLast(this.contentManager);

            this.contentManager = new ContentManager(this.contentManager.ServiceProvider, this.contentManager.RootDirectory);
        }

        public void unloadAllButSafe()
        {
            // Keys are gathered into a separate list first, so removing directories inside the
            // loop does not alter the list being walked.
            this.loadedDirectories.getKeys(this.directoryNames);
            LinkedListNode<string> node = this.directoryNames.First();
            while (node != null)
            {
                if (!this.isDirectorySafe(node.Value, this.safeDirectories))
                {
                    BCFileDirectory directoryObject = this.loadedDirectories.get(node.Value);
                    directoryObject.finalize(this.finalizers);
                    this.loadedDirectories.remove(node.Value);
                }
                node = node.Next;
            }
            // Only the manager created at the last safe point is unloaded; earlier ones stay in
            // safeContentManagers.
            this.contentManager.Unload();
        }


        /// <summary>
        /// Linear scan with ordinal string equality; a directory counts as safe only when it
        /// matches a recorded key exactly.
        /// </summary>
        private bool isDirectorySafe(string loadedDirectory, string[] exceptedDirectories)
        {
            for (int i = 0; i < exceptedDirectories.Length; i++)
            {
                if (loadedDirectory.Equals(exceptedDirectories[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
