/*
 * A per-scene, per-condition cache of model data, paired as (draw, shadow) and keyed by entity and
 * form. Each model data reads "lod-distances", squares them, and loads one mesh and one effect
 * from the condition per LOD level. getModelPart then builds a part from a chosen part number of
 * each LOD mesh, passing the shared distance and effect arrays.
 */
using System.Collections.Generic;
using SyveVel.Environment.Mesh;
using SyveVel.Script;
using SyveVel.Util;
using SyveVel.Util.Content;

namespace Insulin.Scene.Conditions.Model
{
    public class INModelData<D>
    {
        /// <summary>
        /// Nested as scene id, then condition name, then entityId followed by form, and holds the
        /// (draw, shadow) pair.
        /// </summary>
        private static Dictionary<string, Dictionary<string, Dictionary<string, BCPair<INModelData<D>, INModelData<D>>>>> loadedModels = new Dictionary<string, Dictionary<string, Dictionary<string, BCPair<INModelData<D>, INModelData<D>>>>>();

        public static BCPair<INModelData<D>, INModelData<D>> getModelData(string entityId, int form, BCPropertyScript drawModelScript, BCPropertyScript[] drawLodScripts, 
            BCPropertyScript shadowModelScript, BCPropertyScript[] shadowLodScripts,
            INScene<D> scene, string condition)
        {
            // The lock is taken on the shared cache, since the nested dictionaries are shared
            // across entities.
            lock (loadedModels)
            {
                Dictionary<string, Dictionary<string, BCPair<INModelData<D>, INModelData<D>>>> sceneStore = loadedModels.getValues(scene.getSceneId());

                if (sceneStore == null)
                {
                    sceneStore = new Dictionary<string, Dictionary<string, BCPair<INModelData<D>, INModelData<D>>>>();
                    loadedModels.Add(scene.getSceneId(), sceneStore);
                }

                Dictionary<string, BCPair<INModelData<D>, INModelData<D>>> conditionStore = sceneStore.getValues(condition);
                if (conditionStore == null)
                {
                    conditionStore = new Dictionary<string, BCPair<INModelData<D>, INModelData<D>>>();
                    sceneStore.Add(condition, conditionStore);
                }

                // The key is the string concatenation, so entity "tree" with form 2 is stored
                // under "tree2".
                BCPair<INModelData<D>, INModelData<D>> dataToReturn = conditionStore.getValues(entityId + form);
                if (dataToReturn == null)
                {
                    dataToReturn = new BCPair<INModelData<D>, INModelData<D>>();

                    // Either script may be null, which leaves that half of the pair null. On a
                    // cache hit, the scripts passed in are not read at all.
                    if(drawModelScript != null)
                        dataToReturn.a = new INModelData<D>(drawModelScript, form, drawLodScripts, scene, condition);

                    if(shadowModelScript != null)
                        dataToReturn.b = new INModelData<D>(shadowModelScript, form, shadowLodScripts, scene, condition);

                    conditionStore.Add(entityId + form, dataToReturn);
                }

                return dataToReturn;
            }
        }

        /// <summary>
        /// Drops every cached entry, so the next getModelData call for any key rebuilds from its
        /// scripts.
        /// </summary>
        public static void clearLoadedModels()
        {
            loadedModels.Clear();
        }

        INScene<D> scene;
        int form;

        BCMesh[] lodMeshes;
        INEffect<D>[] lodEffects;

        float[] lodDistances;

        private INModelData(BCPropertyScript script, int form, BCPropertyScript[] lodScripts, INScene<D> scene, string condition)
        {
            this.scene = scene;
            this.form = form;
            // Gives one LOD level per distance. The mesh and effect arrays are sized to match.
            lodDistances = BCParseUtil.getFloatArray(script.getString("lod-distances"));
            lodMeshes = new BCMesh[lodDistances.Length];
            lodEffects = new INEffect<D>[lodDistances.Length];
            INDisplayCondition<D> conditionObj = scene.getDisplayCondition(condition);
            for (int i = 0; i < lodDistances.Length; i++)
            {
                // For example, 10 becomes 100, to be compared against squared distances without a
                // square root.
                lodDistances[i] *= lodDistances[i];//Using square distances for speed.
                // lodScripts needs at least as many entries as there are distances, and is indexed
                // by the same level.
                BCPropertyScript lodScript = lodScripts[i];
                lodMeshes[i] = INMeshManager.instance.getMesh(lodScript);
                // The effect comes from the condition's cache, so LOD levels with the same
                // "effects" string share one INEffect.
                lodEffects[i] = conditionObj.getEffect(lodScript);
            }
        }

        public INModelPart<D> getModelPart(string entityId, BCPropertyScript[] lodScripts, int partNumber)
        {
            BCMeshPart[] lodParts = new BCMeshPart[lodMeshes.Length];
            for (int i = 0; i < lodMeshes.Length; i++)
            {
                lodParts[i] = lodMeshes[i].getPart(partNumber);
            }
            // The distance and effect arrays are passed as the same references to every part built
            // from this data.
            return new INModelPart<D>(entityId, form, lodScripts, scene, lodDistances, lodParts, lodEffects);
        }

        public int getPartCount()
        {
            // Uses the first LOD mesh only. With no LOD levels, lodMeshes is empty and indexing it
            // throws.
            return lodMeshes[0].getPartCount();
        }
    }
}
