/*
 * Represents an oriented box as half-extents along the local axes of a parent node. It answers
 * overlap, containment, plane, ray and point queries by mapping the other geometry into that
 * node's local frame, where the box is the axis-aligned workerBox centred on the origin.
 * Box-versus-box overlap is decided by a separating axis test with one box as the axis-aligned
 * reference. Containment first asks Intersects, then checks the other shape's eight corners
 * against workerBox. Drawing uses a mesh built lazily in prepareForDrawing, so that call must come
 * before Draw.
 */
namespace SyveVel.Common.Bounding.OrientedCube
{
	using System;
		
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Content;
		
	using SyveVel.Common.Bounding;
	using SyveVel.Common.Bounding.Cube;
	using SyveVel.Common.Bounding.Sphere;
	using SyveVel.Common.Bounding.Ellipse;
	using SyveVel.Environment.Mesh;
	using SyveVel.Util;
	using SyveVel.Common.Vertex;
	using SyveVel.Util.Procedural;
	using SyveVel.Util.Obstacle;
	
	public class BCOrientedCubeBounding : BCDrawableBounding
	{
	        /// <summary>
	        /// Half-size of the box along each local axis; the full edge length is twice each
	        /// component.
	        /// </summary>
	        private Vector3 localExtent;
	        /// <summary>
	        /// Null until the first prepareForDrawing call creates it.
	        /// </summary>
	        private BCMesh cubeMesh;
	        /// <summary>
	        /// The local-space box from -localExtent to +localExtent. Every query compares against
	        /// it, so it must be rebuilt whenever localExtent changes.
	        /// </summary>
	        private BoundingBox workerBox;
	        /// <summary>
	        /// Kept from prepareForDrawing so that setLocalExtent can rebuild the mesh with the
	        /// same device and color.
	        /// </summary>
	        private GraphicsDevice device;
	        private Color color;
	
	        /// <summary>
	        /// Builds one bounding per entry, in the same order, from the transform of each entry's
	        /// second element; an empty input gives an empty array. Each bounding gets its own new
	        /// BCBasicNode rather than a node taken from the input.
	        /// </summary>
	        public static BCOrientedCubeBounding[] createFromTransforms (BCPair<string, BCObstacle>[] boundingData)
	        {
	                BCOrientedCubeBounding[] boundings = new BCOrientedCubeBounding[boundingData.Length];
	                for (int a = 0; a < boundingData.Length; a++) {
	                        Vector3 vOrigin;
	                        Vector3 v0;
	                        Vector3 v1;
	                        Vector3 v2;
	                        // The lengths of the first three decomposed vectors become the extent.
	                        // The node frame is built from the fourth vector, passed as
	                        // decomposed, plus the normalised v1 and v0.
	                        BCMathUtil.decomposeChangeOfFrame3 (boundingData [a].b.transform, out vOrigin, out v0, out v1, out v2);
	                        
	                        float originMagnitude = vOrigin.Length ();
	                        float v0Magnitude = v0.Length ();
	                        float v1Magnitude = v1.Length ();
	                        // Lengths are read before normalising, so the extent keeps the
	                        // original magnitudes.
	                        v0.Normalize ();
	                        v1.Normalize ();
	                        BCBasicNode pNode = new BCBasicNode ();
	                        pNode.transform = BCMathUtil.createChangeOfFrame (v2, v1, v0);
	                        Vector3 localExtent = new Vector3 (originMagnitude, v0Magnitude, v1Magnitude);
	                        boundings [a] = new BCOrientedCubeBounding (pNode, localExtent);
	                }
	                return boundings;
	        }
	
	        /// <summary>
	        /// The extent is a half-size per axis. For example, (1,2,3) gives a workerBox from
	        /// (-1,-2,-3) to (1,2,3), a 2 by 4 by 6 box centred on the node's origin.
	        /// </summary>
	        public BCOrientedCubeBounding (BCNode parentNode, Vector3 localExtent)
	                : base(BoundingInt.OBB, parentNode)
	        {
	                this.localExtent = localExtent;
	                this.workerBox = new BoundingBox (-localExtent, localExtent);
	        }
	
	        public Vector3 getLocalExtent ()
	        {
	                return localExtent;
	        }
	
	        /// <summary>
	        /// The three axis vectors carry both direction and half-size. Their lengths become
	        /// localExtent, and wrapWithOffset turns the position and the unit directions into an
	        /// offset node under parentNode.
	        /// </summary>
	        public BCOrientedCubeBounding (BCNode parentNode, Vector3 cubesPosition, Vector3 cubesLocalX, Vector3 cubesLocalY, Vector3 cubesLocalZ)
	                : base(BoundingInt.OBB, wrapWithOffset (parentNode, cubesPosition, cubesLocalX, cubesLocalY, cubesLocalZ))
	        {
	                this.localExtent = new Vector3 (cubesLocalX.Length (), cubesLocalY.Length (), cubesLocalZ.Length ());
	                this.workerBox = new BoundingBox (-localExtent, localExtent);
	        }
	
	        /// <summary>
	        /// Static because it runs inside the base constructor call, before the instance exists.
	        /// Each axis is divided by its own length, so (2,0,0) becomes (1,0,0); a zero-length
	        /// axis divides by zero.
	        /// </summary>
	        private static BCNode wrapWithOffset (BCNode parent, Vector3 cubesPosition, Vector3 cubesLocalX, Vector3 cubesLocalY, Vector3 cubesLocalZ)
	        {
	                Vector3 localExtent = new Vector3 (cubesLocalX.Length (), cubesLocalY.Length (), cubesLocalZ.Length ());
	                cubesLocalX = cubesLocalX / localExtent.X;
	                cubesLocalY = cubesLocalY / localExtent.Y;
	                cubesLocalZ = cubesLocalZ / localExtent.Z;
	                // Only the position and the unit Z and Y axes are passed on; cubesLocalX
	                // contributes just its length to the extent.
	                return new BCOffsetNode (parent, BCMathUtil.createChangeOfFrame (cubesPosition, cubesLocalZ, cubesLocalY));
	        }
	
	        /// <summary>
	        /// known tells whether result means anything. OBB, CUBE, ELLIPSE and SPHERE set known
	        /// to true; any other type leaves known false and result false.
	        /// </summary>
	        protected override void IntersectsImpl (BCBoundingVolume otherGeneral, out bool result, out bool known)
	        {
	                if (otherGeneral.type == BoundingInt.OBB) {
	                        BCOrientedCubeBounding other = (BCOrientedCubeBounding)otherGeneral;
	                        // Composing the other transform with this inverse expresses the other
	                        // box in this box's local frame. There this box is the axis-aligned
	                        // workerBox at the origin, so the general test can take this
	                        // localExtent as its reference box.
	                        Matrix thisInverse = Matrix.Invert (this.parentNode.getTransform ());
	                        Matrix otherTransformed = other.parentNode.getTransform () * thisInverse;
	                        Vector3 vSide, vUp, vFront, vTrans;
	                        BCMathUtil.decomposeChangeOfFrame3 (otherTransformed, out vSide, out vUp, out vFront, out vTrans);
	                        result = AABB_OBB_Intersect (this.localExtent, vTrans, vSide, vUp, vFront, other.localExtent);
	                        known = true;
	                } else if (otherGeneral.type == BoundingInt.CUBE || otherGeneral.type == BoundingInt.ELLIPSE) {
	                        BoundingBox box;
	                        if (otherGeneral.type == BoundingInt.CUBE) {
	                                BCCubeBounding cube = (BCCubeBounding)otherGeneral;
	                                box = cube.getTransformedBounding ();
	                        } else {
	                                BCEllipseBounding ellipse = (BCEllipseBounding)otherGeneral;
	                                box = ellipse.getTransformedBounding ();
	                        }
	                        // The other shape arrives as a world-space axis-aligned box, and its
	                        // centre and half-size make it the reference box. For example, Min
	                        // (0,0,0) and Max (4,2,2) give centre (2,1,1) and half-size (2,1,1).
	                        Vector3 mod = (box.Max + box.Min) / 2;
	                        Vector3 bounding = box.Max - mod;
	                        Matrix paux = this.parentNode.getTransform ();
	                        // Subtracting the centre from the translation row moves this box into
	                        // the frame where the other box sits on the origin. Rotation and scale
	                        // rows stay untouched, so here this box takes the oriented role.
	                        paux.M41 = paux.M41 - mod.X;
	                        paux.M42 = paux.M42 - mod.Y;
	                        paux.M43 = paux.M43 - mod.Z;
	
	                        Vector3 vSide, vUp, vFront, vTrans;
	                        BCMathUtil.decomposeChangeOfFrame3 (paux, out vSide, out vUp, out vFront, out vTrans);
	                        result = AABB_OBB_Intersect (bounding, vTrans, vSide, vUp, vFront, this.localExtent);
	                        known = true;
	                } else if (otherGeneral.type == BoundingInt.SPHERE) {
	                        // The sphere centre is mapped into the local frame while its radius is
	                        // used as given, then compared with workerBox.
	                        Matrix thisInverse = Matrix.Invert (this.parentNode.getTransform ());
	                        BCSphereBounding other = (BCSphereBounding)otherGeneral;
	                        BoundingSphere sphere = other.getTransformedBounding ();
	                        sphere.Center = Vector3.Transform (sphere.Center, thisInverse);
	                        result = sphere.Intersects (workerBox);
	                        known = true;
	                } else {
	                        result = false;
	                        known = false;
	                }
	        }
	
	        /// <summary>
	        /// Separating axis test between an axis-aligned box centred on the origin and an
	        /// oriented box at OBBPosition, whose axes in the same frame are OBBSide, OBBUp and
	        /// OBBFront. Each block projects both boxes onto one candidate axis: d is the distance
	        /// between centres, and r and r1 are the two projected half-sizes. If d &gt; r + r1
	        /// there is a gap, so the method returns false at the first separating axis and true
	        /// only after all fifteen fail. Touching boxes, where d == r + r1, count as
	        /// intersecting.
	        /// </summary>
	        public static bool AABB_OBB_Intersect (Vector3 AABBExtent,
	                Vector3 OBBPosition, Vector3 OBBSide, Vector3 OBBUp, Vector3 OBBFront, Vector3 OBBExtent)
	        {
	                float d, r, r1;
	
	                // On the world X axis, the oriented box's projected half-size sums its extents
	                // weighted by the X component of each of its axes. For example, with both
	                // extents (1,1,1), identity axes and position (3,0,0), d is 3, which is more
	                // than 2, so it returns false. At (2,0,0), d equals 2 and the test passes.
	                d = Math.Abs (OBBPosition.X);
	                r = AABBExtent.X;
	                r1 = OBBExtent.X * Math.Abs (OBBSide.X)
	                        + OBBExtent.Y * Math.Abs (OBBUp.X) + OBBExtent.Z * Math.Abs (OBBFront.X);
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (OBBPosition.Y);
	                r = AABBExtent.Y;
	                r1 = OBBExtent.X * Math.Abs (OBBSide.Y)
	                        + OBBExtent.Y * Math.Abs (OBBUp.Y) + OBBExtent.Z * Math.Abs (OBBFront.Y);
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (OBBPosition.Z);
	                r = AABBExtent.Z;
	                r1 = OBBExtent.X * Math.Abs (OBBSide.Z)
	                        + OBBExtent.Y * Math.Abs (OBBUp.Z) + OBBExtent.Z * Math.Abs (OBBFront.Z);
	                if (d > r + r1)
	                        return false;
	
	                // On the oriented box's own axes, r1 is just the matching extent. This holds
	                // only when OBBSide, OBBUp and OBBFront are unit length and mutually
	                // perpendicular.
	                d = Math.Abs (Vector3.Dot (OBBPosition, OBBSide));
	                r = AABBExtent.X * Math.Abs (OBBSide.X) + AABBExtent.Y * Math.Abs (OBBSide.Y) + AABBExtent.Z * Math.Abs (OBBSide.Z);
	                r1 = OBBExtent.X;
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (Vector3.Dot (OBBPosition, OBBUp));
	                r = AABBExtent.X * Math.Abs (OBBUp.X) + AABBExtent.Y * Math.Abs (OBBUp.Y) + AABBExtent.Z * Math.Abs (OBBUp.Z);
	                r1 = OBBExtent.Y;
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (Vector3.Dot (OBBPosition, OBBFront));
	                r = AABBExtent.X * Math.Abs (OBBFront.X) + AABBExtent.Y * Math.Abs (OBBFront.Y) + AABBExtent.Z * Math.Abs (OBBFront.Z);
	                r1 = OBBExtent.Z;
	                if (d > r + r1)
	                        return false;
	
	                // These are cross products of the world X axis with each oriented axis. X ×
	                // Side is (0, -Side.Z, Side.Y), which gives d and r here, and for an
	                // orthonormal frame the oriented axes project onto it as Front.X and Up.X.
	                d = Math.Abs (-OBBSide.Z * OBBPosition.Y + OBBSide.Y * OBBPosition.Z);
	                r = AABBExtent.Y * Math.Abs (OBBSide.Z) + AABBExtent.Z * Math.Abs (-OBBSide.Y);
	                r1 = OBBExtent.Y * Math.Abs (OBBFront.X) + OBBExtent.Z * Math.Abs (OBBUp.X);
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (-OBBUp.Z * OBBPosition.Y + OBBUp.Y * OBBPosition.Z);
	                r = AABBExtent.Y * Math.Abs (OBBUp.Z) + AABBExtent.Z * Math.Abs (-OBBUp.Y);
	                r1 = OBBExtent.X * Math.Abs (OBBFront.X) + OBBExtent.Z * Math.Abs (OBBSide.X);
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (-OBBFront.Z * OBBPosition.Y + OBBFront.Y * OBBPosition.Z);
	                r = AABBExtent.Y * Math.Abs (OBBFront.Z) + AABBExtent.Z * Math.Abs (-OBBFront.Y);
	                r1 = OBBExtent.X * Math.Abs (OBBUp.X) + OBBExtent.Y * Math.Abs (OBBSide.X);
	                if (d > r + r1)
	                        return false;
	
	                // Cross products of the world Y axis with each oriented axis; for example, Y ×
	                // Side is (Side.Z, 0, -Side.X).
	                d = Math.Abs (OBBSide.Z * OBBPosition.X - OBBSide.X * OBBPosition.Z);
	                r = AABBExtent.X * Math.Abs (OBBSide.Z) + AABBExtent.Z * Math.Abs (OBBSide.X);
	                r1 = OBBExtent.Y * Math.Abs (OBBFront.Y) + OBBExtent.Z * Math.Abs (OBBUp.Y);
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (OBBUp.Z * OBBPosition.X - OBBUp.X * OBBPosition.Z);
	                r = AABBExtent.X * Math.Abs (OBBUp.Z) + AABBExtent.Z * Math.Abs (OBBUp.X);
	                r1 = OBBExtent.X * Math.Abs (OBBFront.Y) + OBBExtent.Z * Math.Abs (OBBSide.Y);
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (OBBFront.Z * OBBPosition.X - OBBFront.X * OBBPosition.Z);
	                r = AABBExtent.X * Math.Abs (OBBFront.Z) + AABBExtent.Z * Math.Abs (OBBFront.X);
	                r1 = OBBExtent.X * Math.Abs (OBBUp.Y) + OBBExtent.Y * Math.Abs (OBBSide.Y);
	                if (d > r + r1)
	                        return false;
	
	                // Cross products of the world Z axis with each oriented axis; for example, Z ×
	                // Side is (-Side.Y, Side.X, 0). A near-parallel pair gives an almost zero
	                // axis, where d and both radii shrink toward zero and the test cannot
	                // separate.
	                d = Math.Abs (-OBBSide.Y * OBBPosition.X + OBBSide.X * OBBPosition.Y);
	                r = AABBExtent.X * Math.Abs (OBBSide.Y) + AABBExtent.Y * Math.Abs (OBBSide.X);
	                r1 = OBBExtent.Y * Math.Abs (OBBFront.Z) + OBBExtent.Z * Math.Abs (OBBUp.Z);
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (-OBBUp.Y * OBBPosition.X + OBBUp.X * OBBPosition.Y);
	                r = AABBExtent.X * Math.Abs (OBBUp.Y) + AABBExtent.Y * Math.Abs (OBBUp.X);
	                r1 = OBBExtent.X * Math.Abs (OBBFront.Z) + OBBExtent.Z * Math.Abs (OBBSide.Z);
	                if (d > r + r1)
	                        return false;
	
	                d = Math.Abs (-OBBFront.Y * OBBPosition.X + OBBFront.X * OBBPosition.Y);
	                r = AABBExtent.X * Math.Abs (OBBFront.Y) + AABBExtent.Y * Math.Abs (OBBFront.X);
	                r1 = OBBExtent.X * Math.Abs (OBBUp.Z) + OBBExtent.Y * Math.Abs (OBBSide.Z);
	                if (d > r + r1)
	                        return false;
	
	                // No candidate axis separates the boxes, so they overlap.
	                return true;
	        }
	
	        /// <summary>
	        /// The copy shares only the extent. It has no mesh, device or color, so it needs its
	        /// own prepareForDrawing before Draw.
	        /// </summary>
	        public override BCBoundingVolume clone (BCNode parent)
	        {
	                return new BCOrientedCubeBounding (parent, localExtent);
	        }
	
	        /// <summary>
	        /// Measures to the node's translation, which is the box centre, not to the nearest
	        /// point of the surface, so a point inside still gets a positive distance.
	        /// </summary>
	        public override float getDistance (Vector3 point)
	        {
	                return Vector3.Distance (point, BCMathUtil.extractPosition (this.parentNode.getTransform ()));
	        }
	
	        /// <summary>
	        /// Containment is decided in two stages. No overlap gives Disjoint; otherwise the other
	        /// shape's eight corners are mapped into this local frame. The first corner outside
	        /// workerBox gives Intersects, and the result is Contains only when all eight are
	        /// inside, which for convex boxes means the whole shape is inside.
	        /// </summary>
	        protected override void ContainsImpl (BCBoundingVolume otherGeneral, out ContainmentType result, out bool known)
	        {
	                if (otherGeneral.type == BoundingInt.OBB) {
	                        known = true;
	                        // Without this check, a shape wholly outside would be reported as
	                        // Intersects rather than Disjoint, because the corner checks return
	                        // Intersects at the first outside corner.
	                        if (!this.Intersects (otherGeneral)) {
	                                result = ContainmentType.Disjoint;
	                                return;
	                        }
	                        BCOrientedCubeBounding other = (BCOrientedCubeBounding)otherGeneral;
	                        Matrix thisInverse = Matrix.Invert (this.parentNode.getTransform ());
	                        Matrix otherTransformed = other.parentNode.getTransform () * thisInverse;
	                        Vector3 vAux = Vector3.Zero;
	                        vAux.X = other.localExtent.X;
	                        vAux.Y = other.localExtent.Y;
	                        vAux.Z = other.localExtent.Z;
	                        // A corner counts as inside unless Contains reports Disjoint, so
	                        // corners lying on the surface count as inside. The eight blocks cover
	                        // every sign combination of the other box's extent.
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, otherTransformed)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	                        vAux.X = other.localExtent.X;
	                        vAux.Y = other.localExtent.Y;
	                        vAux.Z = -other.localExtent.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, otherTransformed)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	
	                        vAux.X = other.localExtent.X;
	                        vAux.Y = -other.localExtent.Y;
	                        vAux.Z = other.localExtent.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, otherTransformed)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	
	                        vAux.X = other.localExtent.X;
	                        vAux.Y = -other.localExtent.Y;
	                        vAux.Z = -other.localExtent.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, otherTransformed)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	
	                        vAux.X = -other.localExtent.X;
	                        vAux.Y = other.localExtent.Y;
	                        vAux.Z = other.localExtent.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, otherTransformed)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	
	                        vAux.X = -other.localExtent.X;
	                        vAux.Y = other.localExtent.Y;
	                        vAux.Z = -other.localExtent.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, otherTransformed)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	
	                        vAux.X = -other.localExtent.X;
	                        vAux.Y = -other.localExtent.Y;
	                        vAux.Z = other.localExtent.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, otherTransformed)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	
	                        vAux.X = -other.localExtent.X;
	                        vAux.Y = -other.localExtent.Y;
	                        vAux.Z = -other.localExtent.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, otherTransformed)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	
	                        result = ContainmentType.Contains;
	                } else if (otherGeneral.type == BoundingInt.CUBE
	                        || otherGeneral.type == BoundingInt.ELLIPSE) {
	                        known = true;
	                        if (!this.Intersects (otherGeneral)) {
	                                result = ContainmentType.Disjoint;
	                                return;
	                        }
	                        BoundingBox box;
	                        if (otherGeneral.type == BoundingInt.CUBE) {
	                                BCCubeBounding cube = (BCCubeBounding)otherGeneral;
	                                box = cube.getTransformedBounding ();
	                        } else {
	                                BCEllipseBounding ellipse = (BCEllipseBounding)otherGeneral;
	                                box = ellipse.getTransformedBounding ();
	                        }
	                        // Corners here come from the world-space Min and Max, so only the
	                        // inverse of this transform is needed to bring them into the local
	                        // frame.
	                        Matrix thisInverse = Matrix.Invert (this.parentNode.getTransform ());
	
	                        Vector3 vAux = Vector3.Zero;
	                        vAux.X = box.Min.X;
	                        vAux.Y = box.Min.Y;
	                        vAux.Z = box.Min.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, thisInverse)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	                        vAux.X = box.Max.X;
	                        vAux.Y = box.Min.Y;
	                        vAux.Z = box.Min.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, thisInverse)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	                        vAux.X = box.Max.X;
	                        vAux.Y = box.Max.Y;
	                        vAux.Z = box.Min.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, thisInverse)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	                        vAux.X = box.Min.X;
	                        vAux.Y = box.Max.Y;
	                        vAux.Z = box.Min.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, thisInverse)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	                        vAux.X = box.Min.X;
	                        vAux.Y = box.Min.Y;
	                        vAux.Z = box.Max.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, thisInverse)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	                        vAux.X = box.Max.X;
	                        vAux.Y = box.Min.Y;
	                        vAux.Z = box.Max.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, thisInverse)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	                        vAux.X = box.Max.X;
	                        vAux.Y = box.Max.Y;
	                        vAux.Z = box.Max.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, thisInverse)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	                        vAux.X = box.Min.X;
	                        vAux.Y = box.Max.Y;
	                        vAux.Z = box.Max.Z;
	                        if (this.workerBox.Contains (Vector3.Transform (vAux, thisInverse)) == ContainmentType.Disjoint) {
	                                result = ContainmentType.Intersects;
	                                return;
	                        }
	                        result = ContainmentType.Contains;
	                } else if (otherGeneral is BCSphereBounding) {
	                        Matrix thisInverse = Matrix.Invert (this.parentNode.getTransform ());
	                        BCSphereBounding other = (BCSphereBounding)otherGeneral;
	                        BoundingSphere sphere = other.getTransformedBounding ();
	                        sphere.Center = Vector3.Transform (sphere.Center, thisInverse);
	                        result = this.workerBox.Contains (sphere);
	                        known = true;
	                } else {
	                        result = ContainmentType.Disjoint;
	                        known = false;
	                }
	        }
	
	        /// <summary>
	        /// The inverse is recomputed on every call, and the point is tested against workerBox
	        /// in the local frame.
	        /// </summary>
	        public override ContainmentType Contains (Vector3 point)
	        {
	                Matrix thisInverse = Matrix.Invert (this.parentNode.getTransform ());
	                point = Vector3.Transform (point, thisInverse);
	                return workerBox.Contains (point);
	        }
	
	        /// <summary>
	        /// The plane is moved into the local frame. Front, the side the plane normal points to,
	        /// maps to OUTSIDE, Back maps to INSIDE, and a box straddling the plane maps to
	        /// INTERSECT.
	        /// </summary>
	        public override int Intersects (Plane plane)
	        {
	                Matrix thisInverse = Matrix.Invert (this.parentNode.getTransform ());
	                plane = Plane.Transform (plane, thisInverse);
	                PlaneIntersectionType p = this.workerBox.Intersects (plane);
	                if (p == PlaneIntersectionType.Front)
	                        return BCBoundingVolume.OUTSIDE;
	                else if (p == PlaneIntersectionType.Back)
	                        return BCBoundingVolume.INSIDE;
	                else
	                        return BCBoundingVolume.INTERSECT;
	        }
	
	        /// <summary>
	        /// The position uses w 1 so that translation applies, while the direction uses w 0 so
	        /// that only rotation and scale apply. The direction is not renormalised, so the
	        /// returned value is measured in units of the transformed direction; null means no hit.
	        /// </summary>
	        public override float? Intersects (Ray ray)
	        {
	                Vector4 v = new Vector4 (ray.Position, 1);
	                Vector4 v2 = new Vector4 (ray.Direction, 0);
	                Matrix m = Matrix.Invert (this.parentNode.getTransform ());
	                v = Vector4.Transform (v, m);
	                v2 = Vector4.Transform (v2, m);
	                Ray r = new Ray ();
	                r.Position.X = v.X;
	                r.Position.Y = v.Y;
	                r.Position.Z = v.Z;
	                r.Direction.X = v2.X;
	                r.Direction.Y = v2.Y;
	                r.Direction.Z = v2.Z;
	                return workerBox.Intersects (r);
	        }
	
	        /// <summary>
	        /// Device and color are stored on every call, but the mesh is built only the first
	        /// time, so a later color does not reach an existing mesh. The mesh uses full edge
	        /// lengths, which are twice each half-size.
	        /// </summary>
	        public override void prepareForDrawing (GraphicsDevice device, Color color)
	        {
	                this.device = device;
	                this.color = color;
	                if (this.cubeMesh == null) {
	                        this.cubeMesh = ProceduralModelers.CUBE_MODELER.createCube (localExtent.X * 2, localExtent.Y * 2, localExtent.Z * 2, new BCVertexPosNormalContainer ());
	                        BCMeshGraphicUtil.init (cubeMesh, device);
	                        BCMeshGraphicUtil.setColorEffect (cubeMesh, color, device);
	                }
	        }
	
	        /// <summary>
	        /// Keeps localExtent and workerBox in step. The mesh is rebuilt only if it already
	        /// exists, using the device and color stored by prepareForDrawing.
	        /// </summary>
	        public void setLocalExtent (Vector3 localExtent)
	        {
	                this.localExtent = localExtent;
	                this.workerBox = new BoundingBox (-localExtent, localExtent);
	                if (this.cubeMesh != null) {
	                        this.cubeMesh = ProceduralModelers.CUBE_MODELER.createCube (localExtent.X * 2, localExtent.Y * 2, localExtent.Z * 2, new BCVertexPosNormalContainer ());
	                        BCMeshGraphicUtil.init (cubeMesh, device);
	                        BCMeshGraphicUtil.setColorEffect (cubeMesh, color, device);
	                }
	        }
	
	        /// <summary>
	        /// cubeMesh is null until prepareForDrawing runs, so calling Draw first throws. The
	        /// mesh takes the node's current transform every frame, so it follows the node.
	        /// </summary>
	        public override void Draw (GameTime time)
	        {
	                this.cubeMesh.transform = this.parentNode.getTransform ();
	                this.cubeMesh.Draw (time);
	        }
	}
}
