/*
 * Holds one LOD part per distance threshold and picks one by squared distance from the scene
 * camera. lodScripts, lodEffects and lodMeshParts need at least as many entries as
 * squaredDistances.
 */
using System;
using SyveVel.Environment.Camera;
using SyveVel.Script;
using Microsoft.Xna.Framework;

namespace Insulin.Scene.Conditions.Model {
	public class INModelPart<D> {
		private INScene<D> scene;
		private float[] squaredDistances;
		private INLODModelPart<D>[] lodParts;

		public INModelPart(string entityId, int form, BCPropertyScript[] lodScripts, INScene<D> scene, float[] squaredDistances, SyveVel.Environment.Mesh.BCMeshPart[] lodMeshParts, INEffect<D>[] lodEffects) {
			this.scene = scene;
			this.squaredDistances = squaredDistances;
			this.lodParts = new INLODModelPart<D>[squaredDistances.Length];

			//para cada indice de lod...
			for(int i = 0; i < lodParts.Length; i++) {
				this.lodParts[i] = INLODModelPartfactory<D>.getPart(entityId, form, lodScripts[i], lodEffects[i], lodMeshParts[i]);
			}
		}
		public void registerDefaultUpdaterType(string type) {
			for(int i = 0; i < lodParts.Length; i++)
				this.lodParts[i].registerDefaultUpdaterType(type);
		}



		public INScene<D> getScene() {
			return this.scene;
		}
		public int getLODCount() {
			return this.lodParts.Length;
		}
		public INLODModelPart<D> getLOD(int lod) {
			return this.lodParts[lod];
		}
		public int getLODIndex(Vector3 position) {
			float distanceSquared = Vector3.DistanceSquared(this.scene.camera.getPosition(), position);
			int lod = 0;
			// Thresholds are squared distances tried in order, and the first one the distance
			// falls below wins. With 100, 400, 1600, distance 15 (225) gives 1, while distance 50
			// (2500) passes all of them and is clamped to the last index, 2.
			for(; lod < squaredDistances.Length; lod++) {
				if(distanceSquared < this.squaredDistances[lod])
					break;
			}
			if(lod >= this.squaredDistances.Length)
				lod = this.squaredDistances.Length - 1;

			return lod;
		}
		public INLODModelPart<D> getLOD(Vector3 position) {
			return getLOD(getLODIndex(position));
		}
	}
}
