/*
 * Keeps a collision copy of a mesh part, made of a positions array and triangle indices, and casts
 * rays against its triangles. A part whose vertices carry blend indices or weights is skinned:
 * animate blends the rest positions by four bone matrices each into one of two buffers and then
 * flips a flag, while getPositions hands readers the other, finished buffer. Parts without skin
 * data use positions directly and can have near-duplicate vertices merged. A copy made with a
 * transform shares its indices and blend data with its source. Each ray test reads one positions
 * snapshot taken when it starts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Common.Vertex;
using SyveVel.Common;
using SyveVel.Util;
using SyveVel.Common.Bounding;

namespace SyveVel.Environment.Mesh.Collision
{
    public class BCCollisionModelPart
    {
        private Vector3[] positions;
        /// <summary>
        /// Two pose buffers for skinned parts. When updatingBuffer_1 is true, animate writes buffer
        /// 1 and readers get buffer 2; when false, the roles swap. positions then holds the rest
        /// pose that animate reads from.
        /// </summary>
        private Vector3[] positionsBuffer_1;
        private Vector3[] positionsBuffer_2;
        private bool updatingBuffer_1;
        public int[] indices;
        public Vector3 center;
        public BCBoundingVolume boundingAtOrigin;

        //animation info
        private int[][] blendIndices;
        private Vector4[] boneWeights;
        private bool hasBlendWeights;
        /// <summary>
        /// Serializes whole animate calls. The flag itself is read and flipped under lock(this).
        /// </summary>
        private Object animationLock = new Object();

        public BCCollisionModelPart(BCMeshPartBase part)
        {
            BCVertexUsage[] usages = part.vertices.getVertexUsages();

            hasBlendWeights = false;
            foreach (BCVertexUsage usage in usages)
            {
                // Either usage alone marks the part as skinned, and both components are then read
                // for each vertex below.
                if (usage.Equals(BCVertexUsage.BLEND_INDICES) || usage.Equals(BCVertexUsage.WEIGHTS))
                {
                    hasBlendWeights = true;

                    this.positionsBuffer_1 = new Vector3[part.vertices.getSize()];
                    this.positionsBuffer_2 = new Vector3[part.vertices.getSize()];

                    // False means animate writes buffer 2 first while readers see buffer 1. The
                    // loop below seeds buffer 1 with the rest pose, so ray tests work before any
                    // animate call.
                    updatingBuffer_1 = false;

                    break;
                }
            }

            this.positions = new Vector3[part.vertices.getSize()];
            this.indices = new int[part.indices.Length];

            if (this.hasBlendWeights)
            {
                this.blendIndices = new int[part.vertices.getSize()][];
                this.boneWeights = new Vector4[part.vertices.getSize()];
            }

            for (int i = 0; i < part.vertices.getSize(); i++)
            {
                float[] vertexpos = part.vertices.getVertexComponent(i, BCVertexUsage.POSITION);
                positions[i] = new Vector3(vertexpos[0], vertexpos[1], vertexpos[2]);

                if (hasBlendWeights)
                {
                    this.positionsBuffer_1[i] = new Vector3(vertexpos[0], vertexpos[1], vertexpos[2]);

                    float[] blendIndices = part.vertices.getVertexComponent(i, BCVertexUsage.BLEND_INDICES);
                    float[] boneWeights = part.vertices.getVertexComponent(i, BCVertexUsage.WEIGHTS);

                    // Blend indices arrive as floats and are truncated to ints, with four bone
                    // slots per vertex.
                    this.blendIndices[i] = new int[4] {(int)blendIndices[0], (int)blendIndices[1], (int)blendIndices[2], (int)blendIndices[3]};
                    this.boneWeights[i] = new Vector4(boneWeights[0], boneWeights[1], boneWeights[2], boneWeights[3]); 
                }
            }

            for (int i = 0; i < part.indices.Length; i++)
            {
                indices[i] = part.indices[i];
            }

            this.center = part.partCenter;
            this.boundingAtOrigin = part.bounding;
        }

        //NOTE: this method would not work for skeletals, because skeletals have blend weights -> Doubles are not removed, and will not be
        public void removeDoubles(float epsilon)
        {
            if (this.hasBlendWeights)
            {
                return;
            }

            // Greedy merge: each position joins the first kept position closer than epsilon, or
            // else is kept as a new one, and the mapping records each old index's new index.
            // Example with epsilon 0.001 and positions (0,0,0), (0,0,0.0001) and (1,0,0): the
            // first and third are kept, and the mapping is 0, 0, 1. Each position is compared with
            // every kept one, so the time grows with the square of the vertex count.
            List<Vector3> newPositions = new List<Vector3>();

            List<int> newIndicesMapping = new List<int>();

            int storedAtIndex;

            for (int i = 0; i < this.positions.Length; i++)
            {
                storedAtIndex = -1;

                for (int j = 0; j < newPositions.Count; j++)
                {
                    if (Vector3.Distance(newPositions[j], this.positions[i]) < epsilon)
                    {
                        storedAtIndex = j;
                        break;
                    }
                }

                if(storedAtIndex != -1)
                {
                    newIndicesMapping.Add(storedAtIndex);
                }
                else
                {
                    newIndicesMapping.Add(newPositions.Count);
                    newPositions.Add(this.positions[i]);
                }
            }

            // Rewrites indices in place, so a part built from this one by the transforming
            // constructor, which holds the same array, sees the new indices too.
            for (int i = 0; i < this.indices.Length; i++)
            {
                this.indices[i] = newIndicesMapping[this.indices[i]];
            }

            this.positions = newPositions.ToArray();
        }

        /// <summary>
        /// Makes a part transformed by a matrix. Indices, blend data and, for a non-skinned part,
        /// the identity-case positions array are shared with the source, not copied.
        /// </summary>
        public BCCollisionModelPart(BCCollisionModelPart existent, Matrix transform)
        {
            // The blend flag and arrays are taken from the source by reference. For a skinned
            // source, getPositions returns its currently readable pose buffer. The new part's rest
            // positions are therefore that pose passed through transform, and later animate calls
            // on the new part skin from there.
            existent.getAnimationData(out this.hasBlendWeights, out this.blendIndices, out this.boneWeights);
            Vector3[] oldPositions = existent.getPositions();

            // Exact matrix equality, so a matrix that is only nearly the identity takes the
            // copying path.
            bool transformedTrivially = transform == Matrix.Identity;


            if (transformedTrivially && !hasBlendWeights)
            {
                // With an identity transform a non-skinned part shares the positions array with
                // the source and never writes it here.
                this.positions = oldPositions;
            }
            else
            {
                this.positions = new Vector3[oldPositions.Length];
            }

            if (hasBlendWeights)
            {
                this.positionsBuffer_1 = new Vector3[oldPositions.Length];
                this.positionsBuffer_2 = new Vector3[oldPositions.Length];
            }

            this.indices = existent.indices;

            // A skinned part still runs the loop under identity, since buffer 1 has to be filled.
            // Positions is then a fresh array holding a copy of the source's current pose.
            if (!transformedTrivially || hasBlendWeights)
            {
                for (int vIndex = 0; vIndex < oldPositions.Length; vIndex++)
                {
                    this.positions[vIndex] = Vector3.Transform(oldPositions[vIndex], transform);

                    if (hasBlendWeights)
                    {
                        this.positionsBuffer_1[vIndex] = this.positions[vIndex];
                    }
                }
            }

            // The center moves with the transform, but boundingAtOrigin is kept as it is.
            this.center = Vector3.Transform(existent.center, transform);
            this.boundingAtOrigin = existent.boundingAtOrigin;
        }

        //used in deserialization, not for public use
        public BCCollisionModelPart(
            bool hasAnimationData,
            int[][] blendIndices,
            Vector4[] boneWeights,
            Vector3[] positions,
            int[] indices,
            Vector3 center,
            BCBoundingVolume boundingAtOrigin)
        {
            // Without animation data, the blendIndices and boneWeights arguments are ignored.
            // Buffer 1 gets a copy of the positions, because updatingBuffer_1 starts false and
            // buffer 1 is what readers see first. positions itself is kept as the given array and
            // is not copied.
            if (hasAnimationData)
            {
                this.hasBlendWeights = true;
                this.blendIndices = blendIndices;
                this.boneWeights = boneWeights;

                positionsBuffer_1 = new Vector3[positions.Length];
                positionsBuffer_2 = new Vector3[positions.Length];

                for (int vIndex = 0; vIndex < positions.Length; vIndex++)
                {
                    positionsBuffer_1[vIndex] = positions[vIndex];
                }
            }

            this.positions = positions;
            this.indices = indices;
            this.center = center;
            this.boundingAtOrigin = boundingAtOrigin;
        }

        public Vector3[] getPositions()
        {
            Vector3[] returnValue;

            if (hasBlendWeights)
            {
                // The flag decides which buffer is finished. The array is returned by reference,
                // so a caller that holds it across two more animate calls sees the second call
                // overwrite it.
                lock (this)
                {
                    returnValue = updatingBuffer_1 ? positionsBuffer_2 : positionsBuffer_1;
                }
            }
            else
            {
                return this.positions;
            }

            return returnValue;
        }

        /// <summary>
        /// Hands out the part's own arrays, not copies, or nulls for a part without skin data.
        /// </summary>
        public void getAnimationData(out bool hasAnimationData, out int[][] blendIndices, out Vector4[] boneWeights)
        {
            if(hasBlendWeights)
            {
                hasAnimationData = true;
                blendIndices = this.blendIndices;
                boneWeights = this.boneWeights;
            }
            else
            {
                hasAnimationData = false;
                blendIndices = null;
                boneWeights = null;
            }
        }

        public void animate(Matrix[] finalTransforms, Matrix transform)
        {
            lock(animationLock)
            {
                // Parts without skin data are left as they are.
                if (hasBlendWeights)
                {
                    Vector3[] targetBuffer;

                    if (updatingBuffer_1)
                    {
                        targetBuffer = this.positionsBuffer_1;
                    }
                    else
                    {
                        targetBuffer = this.positionsBuffer_2;
                    }

                    for (int i = 0; i < this.positions.Length; i++)
                    {
                        // Linear blend: the rest position goes through each of the four bone
                        // matrices, weighted. Example with weights (0.5, 0.5, 0, 0) and bones that
                        // move a vertex to (2,0,0) and (0,2,0): the result is (1,1,0). All four
                        // indices are used even when their weight is zero, so each must be a valid
                        // index into finalTransforms.
                        targetBuffer[i] =
                            boneWeights[i].X * Vector3.Transform(this.positions[i], finalTransforms[blendIndices[i][0]]) +
                            boneWeights[i].Y * Vector3.Transform(this.positions[i], finalTransforms[blendIndices[i][1]]) +
                            boneWeights[i].Z * Vector3.Transform(this.positions[i], finalTransforms[blendIndices[i][2]]) +
                            boneWeights[i].W * Vector3.Transform(this.positions[i], finalTransforms[blendIndices[i][3]]);

                        // The blended position is then placed by the part's overall transform.
                        targetBuffer[i] = Vector3.Transform(targetBuffer[i], transform);
                    }

                    // The flag flips only after the whole buffer is written, so getPositions never
                    // switches to a half-filled buffer.
                    lock (this)
                    {
                        if (updatingBuffer_1)
                        {
                            updatingBuffer_1 = false;
                        }
                        else
                        {
                            updatingBuffer_1 = true;
                        }
                    }
                }
            }
        }

        public bool intersects(Ray ray)
        {
            Vector3[] posUpdated = getPositions();

            // Indices are read three at a time as triangles. The first triangle whose plane hit
            // lies inside it ends the search with true.
            for (int tri = 0; tri < this.indices.Length; tri += 3)
            {
                float? triangleDistance;
                Vector3? intersection;
                BCVertexUtil.projectToTrianglePlane(posUpdated[indices[tri]], posUpdated[indices[tri + 1]], posUpdated[indices[tri + 2]], ray, out triangleDistance, out intersection);

                if (intersection.HasValue)
                {
                    Vector3 intersect = intersection.Value;

                    if (BCVertexUtil.pointInTriangle(posUpdated[indices[tri]], posUpdated[indices[tri + 1]], posUpdated[indices[tri + 2]], intersect))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void intersects(Ray ray, List<Vector3> intersectedFaces, List<float> intersectionDistances)
        {
            // Appends and never clears. Each hit adds one distance and its three corners, so
            // intersectedFaces grows by three entries per distance, in the same order.
            Vector3[] posUpdated = getPositions();

            for (int tri = 0; tri < indices.Length; tri += 3)
            {
                float? triangleDistance;
                Vector3? intersection;
                BCVertexUtil.projectToTrianglePlane(posUpdated[indices[tri]], posUpdated[indices[tri + 1]], posUpdated[indices[tri + 2]], ray, out triangleDistance, out intersection);

                if (intersection.HasValue)
                {
                    Vector3 intersect = intersection.Value;

                    if (BCVertexUtil.pointInTriangle(posUpdated[indices[tri]], posUpdated[indices[tri + 1]], posUpdated[indices[tri + 2]], intersect))
                    {
                        intersectionDistances.Add((float)triangleDistance);

                        intersectedFaces.Add(posUpdated[indices[tri]]);
                        intersectedFaces.Add(posUpdated[indices[tri + 1]]);
                        intersectedFaces.Add(posUpdated[indices[tri + 2]]);
                    }
                }
            }
        }

        public float? preciseIntersects(Ray ray)
        {
            Vector3[] posUpdated = getPositions();

            bool intersects = false;
            float closestIntersection = float.PositiveInfinity;

            for (int tri = 0; tri < this.indices.Length; tri += 3)
            {
                float? triangleDistance;
                Vector3? intersection;
                BCVertexUtil.projectToTrianglePlane(posUpdated[indices[tri]], posUpdated[indices[tri + 1]], posUpdated[indices[tri + 2]], ray, out triangleDistance, out intersection);

                if (intersection.HasValue)
                {
                    Vector3 intersect = intersection.Value;

                    if (BCVertexUtil.pointInTriangle(posUpdated[indices[tri]], posUpdated[indices[tri + 1]], posUpdated[indices[tri + 2]], intersect))
                    {
                        // Keeps the nearest of all hits, and a null result means no triangle was
                        // hit.
                        if (triangleDistance.Value < closestIntersection)
                        {
                            closestIntersection = (float)triangleDistance;
                            intersects = true;
                        }
                    }
                }
            }

            if (intersects)
            {
                return closestIntersection;
            }
            else
            {
                return null;
            }
        }
    }
}
