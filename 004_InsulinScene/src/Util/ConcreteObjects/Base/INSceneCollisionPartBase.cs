/*
 * Provides a collision-only scene part. It copies the given collision model parts into the world
 * frame built from position, front and up, and derives a world-space axis-aligned box from the
 * first part's bound. It reports that transform, box and center to the scene. It draws nothing,
 * since both registrator arrays are null and the update and draw hooks are empty. When the owner
 * has several forms, addCollisionModelParts hands out the part for the current form and, on a form
 * change, calls forceOnAir on ground-change listeners in the nodes of the owner's first visual
 * part.
 */
using System;
using System.Collections.Generic;

using SyveVel.Common.Bounding;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Environment.Mesh;
using SyveVel.Script;
using Insulin.Scene.Object;
using Insulin.Scene.Conditions.ModelRegistrator;
using Microsoft.Xna.Framework;

using Insulin.Scene.Object.Dynamic;
using SyveVel.Common;
using SyveVel.Util.Sort.Octree;
using SyveVel.Util;
using SyveVel.Dynamic;
using SyveVel.Environment.Mesh.Collision;

namespace Insulin.Scene.Util.ConcreteObjects.Base
{
    /// <summary>
    /// This is the standard implementation of a collision part and is used for most cases of collision objects in Insulin.
    /// You can make your collision part extend directly INScenePart, which would require you to implement
    /// many methods. But by extending this class, most methods are already implemented.
    /// </summary>
    public class INSceneCollisionPartBase<D> : INScenePart<D>, INCollisionModelHolder
    {
        private const float offset = 0.5f;
        private Vector3 center;
        private Matrix transform;
        private BCBoundingVolume bounding;

        /// <summary>
        /// One collision part per owner form, each built with this part's transform; index 0 is
        /// used when there is only one.
        /// </summary>
        public BCCollisionModelPart[] collisionPart;

        /// <summary>
        /// Running minimum and maximum that recalculateCorner widens while recalculateBounding
        /// visits the eight box corners.
        /// </summary>
        private Vector3 newMin;
        private Vector3 newMax;

        /// <summary>
        /// Form index seen on the last addCollisionModelParts call; it starts at 0, so the first
        /// change reported is a move away from form 0.
        /// </summary>
        private int lastForm;

        public INSceneCollisionPartBase(INSceneObject<D> owner, BCCollisionModelPart[] collisionPart,
            BCPropertyScript script, Vector3 front, Vector3 up, Vector3 position, int concretePartId)
            : base(owner, 1, concretePartId)
        {
            // The change of frame maps local collision coordinates into the world using position,
            // front and up.
            transform = BCMathUtil.createChangeOfFrame(position, front, up);
            this.collisionPart = new BCCollisionModelPart[collisionPart.Length];

            for (int i = 0; i < collisionPart.Length; i++)
            {
                this.collisionPart[i] = new BCCollisionModelPart(collisionPart[i], transform);
            }

            // Must come after the copies are filled, because recalculateBounding reads the field's
            // first part.
            recalculateBounding(transform);

            // Reads the constructor argument, not the copied field, and applies the transform here
            // to get the world center.
            center = Vector3.Transform(collisionPart[0].center, transform);

            materialProperties = new INMaterialProperties(script);
        }

        /// <summary>
        /// Transforms one corner and widens newMin and newMax to include it; recalculateBounding
        /// resets them to infinities first so the first corner sets both.
        /// </summary>
        private void recalculateCorner(float x, float y, float z, Matrix transform)
        {
            Vector3 pos = new Vector3(x, y, z);
            pos = Vector3.Transform(pos, transform);
            if (pos.X < newMin.X)
            {
                newMin.X = pos.X;
            }
            if (pos.Y < newMin.Y)
            {
                newMin.Y = pos.Y;
            }
            if (pos.Z < newMin.Z)
            {
                newMin.Z = pos.Z;
            }
            if (pos.X > newMax.X)
            {
                newMax.X = pos.X;
            }
            if (pos.Y > newMax.Y)
            {
                newMax.Y = pos.Y;
            }
            if (pos.Z > newMax.Z)
            {
                newMax.Z = pos.Z;
            }
        }

        private void recalculateBounding(Matrix transform)
        {
            newMin = new Vector3(Single.PositiveInfinity, Single.PositiveInfinity, Single.PositiveInfinity);
            newMax = new Vector3(Single.NegativeInfinity, Single.NegativeInfinity, Single.NegativeInfinity);

            // Transforming only the min and max points would not bound a rotated box, so all eight
            // corners are transformed. For a box from (-1,-1,-1) to (1,1,1) turned 45 degrees
            // about Y, some corner lands at x = ±1.414, so the new box spans about 2.83 in X and Z
            // instead of 2.
            BoundingBox newBounding = ((BCCubeBounding)(object)collisionPart[0].boundingAtOrigin).getTransformedBounding();
            recalculateCorner(newBounding.Min.X, newBounding.Max.Y, newBounding.Max.Z, transform);
            recalculateCorner(newBounding.Max.X, newBounding.Max.Y, newBounding.Max.Z, transform);
            recalculateCorner(newBounding.Min.X, newBounding.Min.Y, newBounding.Max.Z, transform);
            recalculateCorner(newBounding.Max.X, newBounding.Min.Y, newBounding.Max.Z, transform);
            recalculateCorner(newBounding.Min.X, newBounding.Max.Y, newBounding.Min.Z, transform);
            recalculateCorner(newBounding.Max.X, newBounding.Max.Y, newBounding.Min.Z, transform);
            recalculateCorner(newBounding.Min.X, newBounding.Min.Y, newBounding.Min.Z, transform);
            recalculateCorner(newBounding.Max.X, newBounding.Min.Y, newBounding.Min.Z, transform);

            bounding = new BCCubeBounding(newMin, newMax, null);
        }


        public override Vector3 getCenter()
        {
            return center;
        }

        public override Matrix getTransform()
        {
            return transform;
        }

        public override BCBoundingVolume getBounding()
        {
            return bounding;
        }

        protected override void update(GameTime gameTime)
        {
        }

        protected override void onSceneUpdateEnd(GameTime gameTime)
        {

        }

        protected override void slowerDrawImpl(GameTime gameTime)
        {
        }

        protected override void slowerShadowMapDrawImpl(GameTime gameTime)
        {
        }

        /// <summary>
        /// Both null: this part registers no model for drawing or for shadow maps.
        /// </summary>
        protected override void resolveRegistrators(out INModelRegistrator<D>[] drawRegistrator, out INModelRegistrator<D>[] shadowRegistrator)
        {
            drawRegistrator = null;
            shadowRegistrator = null;
        }

        /// <summary>
        /// With two forms and the owner switching from form 0 to 1, this call adds part 1 and,
        /// since lastForm was 0, updates lastForm and calls adviseCollisionChange once. Later calls
        /// in form 1 only add the part. A single-part holder never advises.
        /// </summary>
        public void addCollisionModelParts(BCPooledLinkedList<BCCollisionModelPart> partList)
        {
            if (collisionPart.Length > 1)
            {
                partList.AddLast(collisionPart[owner.getCurrentFormIndex()]);

                if (lastForm != owner.getCurrentFormIndex())
                {
                    lastForm = owner.getCurrentFormIndex();
                    adviseCollisionChange();
                }
            }
            else
            {
                partList.AddLast(collisionPart[0]);
            }
        }

        private void adviseCollisionChange()
        {
            // Advise visual parts
            if (owner.getVisualPartCount() > 0)
            {
                // The first visual part's node list is filled from the draw octree, using this
                // collision part's bounding, only when it is empty; a non-empty list is used as it
                // stands.
                if (owner.getVisualPart(0).intersecctingNodes.Count() == 0)
                {
                    List<BCOctree<INSceneNode<D>>> result = new List<BCOctree<INSceneNode<D>>>();
                    owner.owner.getDrawIntersectingNodes(result, getBounding());

                    for (int i = 0; i < result.Count; i++)
                    {
                        owner.getVisualPart(0).intersecctingNodes.AddLast(result[i].getData());
                    }
                }


                for (LinkedListNode<INSceneNode<D>> itNode = owner.getVisualPart(0).intersecctingNodes.First();
                    itNode != null; itNode = itNode.Next)
                {
                    for (LinkedListNode<INScenePart<D>> itPart = itNode.Value.getDynamicVisualParts().First();
                        itPart != null; itPart = itPart.Next)
                    {
                        // Only parts whose owner is an INGroundChangeListener are touched; all
                        // other dynamic visual parts in the nodes are skipped.
                        if (itPart.Value.owner is INGroundChangeListener<D>)
                        {
                            ((INGroundChangeListener<D>)(itPart.Value.owner)).forceOnAir();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null, so callers must handle a missing aggravator array.
        /// </summary>
        public float[] getDamageAggravators()
        {
            return null;
        }
    }
}
