/*
 * Runs a subclass hook when an instanced mesh part's buffer count changes, then writes the part's
 * vertex count to the effect's VertexCount parameter and commits it.
 */
using SyveVel.Effects;

namespace SyveVel.Environment.Mesh{
	public abstract class BCInstancedBufferUpdateListener{
		
		protected BCEffect effect;
		
		public BCInstancedBufferUpdateListener(BCEffect effect){
			this.effect = effect;
		}

		public void updateBuffer(BCInstancedMeshPart instancedPart, int currentCount){
			onBufferCountUpdate(instancedPart, currentCount);
			
			effect.getEffect().Parameters["VertexCount"].SetValue(instancedPart.getVertexCount());
			effect.getEffect().CommitChanges();
		}

		protected abstract void onBufferCountUpdate(BCInstancedMeshPart instancedPart, int currentCount);
	}
}
