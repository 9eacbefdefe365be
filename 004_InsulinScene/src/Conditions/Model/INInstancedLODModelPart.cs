/*
 * Shares instanced LOD model parts through a static cache keyed by scene, entity, condition and
 * the LOD script's "effects" string, so every request with the same key gets one part. A per-key
 * lock object serializes creation for one key, while a separate lock guards the dictionary itself.
 * On each draw, the part installs its instanced feeder updater as the mesh part's buffer update
 * listener before the inherited draw runs.
 */
using System.Collections.Generic;
using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Script;
using SyveVel.Util;
using Insulin.Scene.Util;
using SyveVel.Util.RenderStates;
using Insulin.Scene.Conditions.ModelRegistrator.Instanced;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.Model
{
    public class INInstancedLODModelPart<D> : INLODModelPart<D>
    {
        private static Dictionary<string, INInstancedLODModelPart<D>> loadedParts = new Dictionary<string, INInstancedLODModelPart<D>>();
        private static BCFlagDictionary partFlags = new BCFlagDictionary();

        public static INInstancedLODModelPart<D> getPart(string entityId,  BCPropertyScript lodScript, INEffect<D> effect, BCMeshPart meshPart)
        {
            // The key concatenates the four strings with no separator.
            string key = effect.getCondition().scene.getSceneId() + entityId + effect.getCondition().getName() + lodScript.getString("effects");

            object flag = partFlags.getFlag(key);
            // Locking the per-key flag stops two threads from both building a part for the same
            // key. The inner locks keep dictionary reads and writes from racing with other keys.
            lock (flag)
            {
                INInstancedLODModelPart<D> part;
                lock (loadedParts)
                {
                    part = BCGeneralUtil.getValues<INInstancedLODModelPart<D>>(loadedParts, key);
                }
                if (part == null)
                {
                    // On a cache hit, the existing part is returned and the given meshPart and
                    // effect arguments are not used.
                    part = new INInstancedLODModelPart<D>(entityId, lodScript, effect, meshPart);
                    lock (loadedParts)
                    {
                        loadedParts.Add(key, part);
                    }
                }
                return part;
            }
        }

        /// <summary>
        /// Each cached part's mesh listener is detached before the caches are emptied. The flag
        /// dictionary is cleared as well, so later keys get fresh lock objects.
        /// </summary>
        public static void clearLoadedParts() 
        {
            foreach(INInstancedLODModelPart<D> part in loadedParts.Values)
            {
                ((BCInstancedMeshPart)part.meshPart).bufferUpdateListener = null;
            }
            loadedParts.Clear();
            partFlags.clearDictionary();
        }

        private INInstancedFeedersUpdater<D> instancedUpdater;
        public INInstancedLODModelPart(string entityId, BCPropertyScript lodScript, INEffect<D> effect, BCMeshPart meshPart)
            : base(entityId, lodScript, effect, meshPart)
        {
            this.instancedUpdater = new INInstancedFeedersUpdater<D>(this);
        }

        /// <summary>
        /// The listener is reassigned on every draw, so the part drawn most recently owns the mesh
        /// part's buffer updates.
        /// </summary>
        public override void draw(GameTime gameTime)
        {
            ((BCInstancedMeshPart)meshPart).bufferUpdateListener = instancedUpdater;
            base.draw(gameTime);
        }
    }
}
