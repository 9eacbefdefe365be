using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Environment.Texture;
using SyveVel.Script;
using SyveVel.Util;
using Insulin.Scene.Conditions.Model.Mesh;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Insulin.Scene.Conditions.Model
{
    /// <summary>
    /// Holds all BCMesh that have already been loaded.
    /// Sets device
    /// Multiple calls to getMesh() releates to a single BCMesh instance.
    /// This is the recomended class to load a BCMesh, not ContentManager.load<BCMesh>().
    /// </summary>
    public class INMeshManager
    {
        /// <summary>
        /// Shared instance; the constructor is private, so all callers share one mesh cache.
        /// </summary>
        public static INMeshManager instance = new INMeshManager();

        /// <summary>
        /// Loaded meshes. Maps file path to mesh and the list of visitors applied to it.
        /// </summary>
        Dictionary<String, BCPair<BCMesh, List<string>>> meshes = new Dictionary<String, BCPair<BCMesh, List<string>>>();
        /// <summary>
        /// Dictionary holding a different flag for every file loaded. Prevents as much as possible critical position mesh loading.
        /// </summary>
        BCFlagDictionary meshFlags = new BCFlagDictionary();

        /// <summary>
        /// This class should be used throught the static instance, instantination is only allowed for immediate use.
        /// </summary>
        private INMeshManager()
        {
        }

        /// <summary>
        /// Disposes all loaded meshes
        /// </summary>
        public void releaseMeshes()
        {
            // Only drops cache references; a later getMesh loads the file again through the
            // content manager.
            lock (meshes) meshes.Clear();
            meshFlags.clearDictionary();
        }

        /// <summary>
        /// Gets a mesh instance, loads it if not loaded.
        /// </summary>
        /// <param name="file">The path of the file to load</param>
        /// <returns></returns>
        public BCMesh getMesh(String file)
        {
            // One lock object per file path, so loads of different files do not block each other.
            object flag = meshFlags.getFlag(file);

            lock (flag)
            {
                // Passing a null script skips the device setter and all visitors for a newly
                // loaded mesh.
                return getMesh(file, null); //does not check visitors, since this method is only called from Mesh Factories.
            }
        }

        /// <summary>
        /// Loads a mesh and applies some visitors to it.
        /// </summary>
        /// <param name="script">The script contaning a visual mesh and a force visitors option.</param>
        /// <returns>The set of visitors</returns>
        public BCMesh getMesh(BCPropertyScript script)
        {
            String file = script.getString("visual-mesh-file");
            // The same file requested with different scripts returns the same cached mesh, with
            // each script's visitors applied to it.
            return getMesh(file, script);
        }

        /// <summary>
        /// Loads a mesh and applies some visitors to it.
        /// </summary>
        /// <param name="file">The path of the file to load.</param>
        /// <param name="script">The script contaning a force visitors option.</param>
        /// <returns>The set of visitors</returns>
        private BCMesh getMesh(String file, BCPropertyScript script)
        {
            BCPair<BCMesh, List<string>> pair = null;

            object flag = meshFlags.getFlag(file);
            // The lock covers both the lookup and the insert, so two threads asking for the same
            // file load it only once.
            lock (flag)
            {
                lock (meshes) pair = BCGeneralUtil.getValues(meshes, file);
                if (pair != null)
                {
                    // Visitors run again on a cached hit; the applied-visitor list is passed along
                    // so the factory can see what was already done.
                    applyVisitors(pair.a, pair.b, script);
                }
                else
                {
                    pair = new BCPair<BCMesh, List<string>>();
                    pair.a = INEngine.instance.content.Load<BCMesh>(file);
                    pair.b = new List<string>();

                    // A mesh first loaded without a script is cached without the device setter,
                    // and later script-based hits do not run it either.
                    if (script != null)
                    {
                        BCDeviceSetterVisitor deviceSetter = new BCDeviceSetterVisitor(INEngine.instance.device);
                        // The device is set before the other visitors run on a fresh mesh.
                        pair.a.visit(deviceSetter);

                        applyVisitors(pair.a, pair.b, script);
                    }

                    // Added last, still inside the lock, so other threads never find a
                    // half-prepared entry.
                    lock (meshes) meshes.Add(file, pair);
                }
            }

            return pair.a;
        }

        /// <summary>
        /// Applies visitors requested by a script to a mesh and saves the applied visitors in a list
        /// </summary>
        /// <param name="mesh">The mesh to handle.</param>
        /// <param name="appliedVisitors">A list of applied visitors to update.</param>
        /// <param name="script">The script to read from.</param>
        private void applyVisitors(BCMesh mesh, List<string> appliedVisitors, BCPropertyScript script)
        {
            if (script != null)
            {
                // The list is updated in place, and the same list is kept with the cached mesh.
                INVisitorBuilderFactory.applyVisitors(mesh, script, appliedVisitors);
            }
        }
    }
}
