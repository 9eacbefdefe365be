using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Common.Vertex;


namespace SyveVel.Environment.Mesh.Collision {
    public class BCCollisionModel {

        public BCCollisionModel(int partCount) {
            parts = new BCCollisionModelPart[partCount];
        }

        public BCCollisionModelPart[] parts;

        /// <summary>
        /// Copies centre and bounding box from each mesh part along with its geometry.
        /// </summary>
        public BCCollisionModel(BCMeshBase mesh) {
            parts = new BCCollisionModelPart[mesh.getPartCount()];
            for (int i = 0; i < parts.Length; i++) {
                parts[i] = new BCCollisionModelPart(mesh.getPart(i));
                parts[i].center = mesh.getPart(i).partCenter;
                parts[i].boundingAtOrigin = mesh.getPart(i).bounding;
            }

        }

        /// <summary>
        /// Builds a new model with every part transformed by the given matrix.
        /// </summary>
        public BCCollisionModel(BCCollisionModel existant, Matrix transform) {
            parts = new BCCollisionModelPart[existant.parts.Length];
            for (int i = 0; i < existant.parts.Length; i++) {
                parts[i] = new BCCollisionModelPart(existant.parts[i], transform);
            }

        }


        public void animate(Matrix[] finalMatrices, Matrix transform) {
            for (int i = 0; i < parts.Length; i++) {
                parts[i].animate(finalMatrices, transform);
            }

        }

        /// <summary>Possibbly more than a face intersected per part</summary>
        /// <param name="ray"></param>
        /// <param name="intersectedFaces"></param>
        /// <param name="intersectedDistances"></param>
        public void intersects(Ray ray, List<Vector3> intersectedFaces, List<float> intersectedDistances) {
            for (int i = 0; i < parts.Length; i++) {
                parts[i].intersects(ray, intersectedFaces, intersectedDistances);
            }
        }

        /// <summary>Only 1 face per part</summary>
        /// <param name="ray"></param>
        public bool intersects(Ray ray) {
            for (int i = 0; i < parts.Length; i++) {
                if (parts[i].intersects(ray)) {
                    return true;
                }
            }
            return false;
        }


        /// <summary>Mixes up a collection of faces and distances and returns the one with the smallest distance</summary>
        /// <param name="ray">used to find the closest face</param>
        /// <param name="intersectedFaces">The collection of faces to find the closest from</param>
        /// <param name="intersectedDistances">The distances from thw viewpoint to the faces</param>
        /// <param name="result"></param>
        public static bool getClosestFace(Ray ray, List<Vector3> intersectedFaces, List<float> intersectedDistances, Vector3[] result) {
            // Smallest distance wins; ties keep the first face.
            float minDist = float.PositiveInfinity;
            int index = -1;

            for (int i = 0; i < intersectedDistances.Count; i++) {
                if (minDist > intersectedDistances[i]) {
                    minDist = intersectedDistances[i];
                    index = i;
                }
            }
            // Empty lists give -1 and no result is written.
            if (index == -1) return false;

            // Faces are stored as three consecutive vertices per distance entry.
            result[0] = intersectedFaces[index * 3];
            result[1] = intersectedFaces[index * 3 + 1];
            result[2] = intersectedFaces[index * 3 + 2];

            return true;


        }

    }
}
