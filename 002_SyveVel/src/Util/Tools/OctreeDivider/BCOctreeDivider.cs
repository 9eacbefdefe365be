/*
 * Rebuilds a mesh so its triangles are grouped by space. It first makes an axis-aligned box
 * covering all parts, then builds either an irregular octree limited by leaf size or a regular
 * octree of fixed depth over that box. It collects the leaves at the tree's depth, gives each
 * triangle to one leaf, and then replaces every original part with one part per non-empty leaf.
 * The new parts share the first original part's effect, material, texture strategies and textures
 * description, and each gets its own clone of that part's vertex container. If a device is given,
 * it is set on the resulting mesh through a visitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Util.Sort.Octree;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Mesh;
using SyveVel.Common.Vertex;
using SyveVel.Common.Bounding.Cube;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Common.Index;
using SyveVel.Environment.Texture;
using SyveVel.Common.Bounding;
using SyveVel.Effects;

namespace SyveVel.Util.Tools.OctreeDivider
{
    public class BCOctreeDivider
    {
        /// <summary>
        /// Calculates the appropriate bounds for the mesh (an axis aligned cube).
        /// </summary>
        /// <param name="mesh">The mesh to calculate the bounds for.</param>
        public static void calculateBounds(BCMesh mesh, float minBoundingSize)
        {
            // Starting at the infinities lets the first part's box replace them. With no parts,
            // the mesh gets a box whose minimum is +infinity and whose maximum is -infinity.
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

            for (int a = 0; a < mesh.getPartCount(); a++)
            {
                BCMeshPart part = mesh.getPart(a);
                
                // A part without a cube bounding gets one resolved here using minBoundingSize. The
                // cast below expects the resolver to have left a BCCubeBounding on the part.
                if (part.bounding == null || !(part.bounding is BCCubeBounding))
                {
                    BCCubeBoundingResolver.instance.resolve(part, minBoundingSize);
                }

                BCCubeBounding cube = (BCCubeBounding)part.bounding;
                BoundingBox box = cube.getTransformedBounding();

                // These per-axis comparisons build the union of the parts' boxes. For example,
                // (0,0,0)-(1,1,1) and (-1,0.5,0)-(0.5,2,1) give (-1,0,0)-(1,2,1).
                if (box.Min.X < min.X)
                {
                    min.X = box.Min.X;
                }

                if (box.Min.Y < min.Y)
                {
                    min.Y = box.Min.Y;
                }

                if (box.Min.Z < min.Z)
                {
                    min.Z = box.Min.Z;
                }

                if (box.Max.X > max.X)
                {
                    max.X = box.Max.X;
                }

                if (box.Max.Y > max.Y)
                {
                    max.Y = box.Max.Y;
                }

                if (box.Max.Z > max.Z)
                {
                    max.Z = box.Max.Z;
                }
            }

            // Any bounding the mesh already had is replaced by this union.
            mesh.bounding = new BCCubeBounding(min, max, mesh);
        }

        public static void divide(float leafSize, BCMesh mesh, GraphicsDevice device, int drawDepth, float minBoundingSize)
        {
            if (mesh.bounding == null || !(mesh.bounding is BCCubeBounding))
            {
                calculateBounds(mesh, minBoundingSize);
            }

            BoundingBox boundingBox = ((BCCubeBounding)mesh.bounding).getTransformedBounding();
            calculateBounds(mesh, minBoundingSize);
            BCOctree<BCOctreeMeshPart> octree = new BCIrregularOctree<BCOctreeMeshPart>(null, null, boundingBox, leafSize, drawDepth);
            divide(mesh, octree, device);
        }

        /// <summary>
        /// Voxelizes the mesh and stores the different parts in the mesh. Resulting mesh will be an axis aligned cube!
        /// After calling this method, you shouldn't use your initial mesh but the new mesh-> every part of it!
        /// </summary>
        /// <param name="mesh">The mesh to divide</param>
        /// <param name="treeDepth">The deepness of the octree used to partition the mesh.</param>
        public static void divide(BCMesh mesh, int treeDepth, GraphicsDevice device, int drawDepth, float minBoundingSize)
        {
            //Determines the unit size to partition the space
            if (mesh.bounding == null || !(mesh.bounding is BCCubeBounding))
            {
                calculateBounds(mesh, minBoundingSize);
            }

            // The octree is described by centre and extents. For example, a box from (-2,0,0) to
            // (2,4,1) gives centre (0,2,0.5), width 4, height 4 and depth 1.
            BoundingBox boundingBox = ((BCCubeBounding)mesh.bounding).getTransformedBounding();
            Vector3 center = (boundingBox.Max + boundingBox.Min) / 2;
            float width = boundingBox.Max.X - boundingBox.Min.X;
            float height = boundingBox.Max.Y - boundingBox.Min.Y;
            float depth = boundingBox.Max.Z - boundingBox.Min.Z;

            //We iterate through every triangle and allocate them to the spatial division grid.
            BCOctree<BCOctreeMeshPart> octree = new BCOctree<BCOctreeMeshPart>(null, center, width, height, depth, treeDepth, drawDepth, true);
            divide(mesh, octree, device);
        }

        private static void divide(BCMesh mesh, BCOctree<BCOctreeMeshPart> octree, GraphicsDevice device)
        {
            List<BCOctree<BCOctreeMeshPart>> leafs = new List<BCOctree<BCOctreeMeshPart>>();
            // Leaves are gathered at octree.treeDepth. Only children that already exist are
            // followed, so a branch that stops short of that depth contributes no leaf.
            populateLeafs(octree, leafs, 0, octree.treeDepth);

            //We iterate through every triangle and allocate them to the spatial division grid.
            for (int partCount = 0; partCount < mesh.getPartCount(); partCount++)
            {
                BCMeshPart part = mesh.getPart(partCount);

                // Indices are read three at a time as a triangle list.
                for (int a = 0; a < part.indices.Length; a += 3)
                {
                    int index0 = part.indices[a];
                    int index1 = part.indices[a + 1];
                    int index2 = part.indices[a + 2];

                    // The position is used for the containment test. The full component array is
                    // also kept so the leaf can rebuild the vertex with all its attributes.
                    Vector3 v1 = BCVertexUtil.constructVector3(part.vertices.getVertexComponent(index0, BCVertexUsage.POSITION));
                    BCVertexComponent[] v1c = part.vertices.getVertex(index0);

                    Vector3 v2 = BCVertexUtil.constructVector3(part.vertices.getVertexComponent(index1, BCVertexUsage.POSITION));
                    BCVertexComponent[] v2c = part.vertices.getVertex(index1);

                    Vector3 v3 = BCVertexUtil.constructVector3(part.vertices.getVertexComponent(index2, BCVertexUsage.POSITION));
                    BCVertexComponent[] v3c = part.vertices.getVertex(index2);

                    foreach (BCOctree<BCOctreeMeshPart> leaf in leafs)
                    {
                        BoundingBox box = leaf.bounding.getTransformedBounding();

                        // A triangle goes to the first leaf that contains any of its corners (a
                        // corner on the leaf's faces counts); it is not split. A triangle with every
                        // corner outside all leaves is dropped.
                        if (box.Contains(v1).Equals(ContainmentType.Contains) ||
                            box.Contains(v2).Equals(ContainmentType.Contains) ||
                            box.Contains(v3).Equals(ContainmentType.Contains))
                        {
                            leaf.getData().addFace(v1, v1c, v2, v2c, v3, v3c);
                            break;
                        }
                    }
                }
            }

            // The first part's settings are captured before the parts are removed, and every new
            // part uses them. Differences between the original parts' effects, materials or
            // textures are not kept, and the mesh must have at least one part.
            BCVertexContainer vertexContainer = mesh.getPart(0).vertices.cloneContainer();
            BCEffect effect = mesh.getPart(0).effect;
            BCMaterialBase material = mesh.getPart(0).material;
            Dictionary<string, BCTextureStrategy> strategies = mesh.getPart(0).strategies;
            string texturesDescription = mesh.getPart(0).texturesDescription;

            // The original parts are removed only after their triangles have been copied into the
            // leaves.
            while (mesh.getPartCount() > 0)
            {
                mesh.removePart(0);
            }

            foreach (BCOctree<BCOctreeMeshPart> leaf in leafs)
            {
                // Each leaf gets its own clone of the container because createPart resets and
                // fills the container it is given.
                BCMeshPart part = leaf.getData().createPart(mesh, vertexContainer.cloneContainer(), texturesDescription, effect, material, strategies);

                // A leaf that received no triangles returns null and adds no part.
                if (part != null)
                {
                    mesh.addPart(part);
                }
            }

            // With a null device, the new parts are left as created and the device setter is not
            // run.
            if (device != null)
            {
                BCDeviceSetterVisitor setter = new BCDeviceSetterVisitor(device);
                mesh.visit(setter);
            }
        }

        /// <summary>
        /// Walks the tree depth-first in child-index order. At the target depth it replaces the
        /// node's data with a fresh BCOctreeMeshPart and records the node. This order decides which
        /// leaf wins a triangle that touches several leaves.
        /// </summary>
        private static void populateLeafs(BCOctree<BCOctreeMeshPart> octree, List<BCOctree<BCOctreeMeshPart>> leafs, int currentDepth, int targerDepth)
        {
            if (currentDepth == targerDepth)
            {
                octree.setData(new BCOctreeMeshPart());
                leafs.Add(octree);
            }
            else
            {
                for (int a = 0; a < octree.getChildArraySize(); a++)
                {
                    if (octree.getChild(a) != null)
                    {
                        populateLeafs(octree.getChild(a), leafs, currentDepth + 1, targerDepth);
                    }
                }
            }
        }
    }
}
