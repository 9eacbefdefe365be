/*
 * Listener tied to the LOD part's effect; whenever the instanced buffer count changes, it feeds
 * that effect again with the part's "instanced" feeders.
 */
using Insulin.Scene.Conditions.Model;
using SyveVel.Environment.Mesh;
using SyveVel.Effects;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.ModelRegistrator.Instanced
{
    public class INInstancedFeedersUpdater<D> : BCInstancedBufferUpdateListener
    {
        private INLODModelPart<D> instancedPart;
        
        public INInstancedFeedersUpdater(INLODModelPart<D> instancedPart) : 
                base(instancedPart.getEffect().effect) {
            this.instancedPart = instancedPart;
        }

        protected override void onBufferCountUpdate(BCInstancedMeshPart instancedMeshPart, int currentCount) {
            this.instancedPart.feedEffect(effect, "instanced");
        }
    }
}
