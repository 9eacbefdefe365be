/*
 * Moves an ellipsoid through triangle geometry by dividing every position, vector and vertex by
 * the per-axis radius. That turns the ellipsoid into a unit sphere, so every contact test becomes
 * a distance of 1. The public getPositionAfterMovement and Intersects convert into that space and
 * call the private Intersects over a list of collision parts. That walks each part's triangles and
 * runs a plane, vertex and edge sweep per triangle, and the results are scaled back. Cheaper box
 * tests, a debug mesh and the base-class containment queries use an axis-aligned box of half-size
 * radius that follows only the parent's translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SyveVel.Util.Procedural;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common.Vertex;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Util;

namespace SyveVel.Common.Bounding.Ellipse
{
    /// <summary>
    /// Bounding volume of type ELLIPSE whose shape is the ellipsoid with semi-axes radius, centred
    /// on the parent node's position. Every conversion into unit-sphere space divides by radius
    /// component by component, so each component must be nonzero.
    /// </summary>
    public class BCEllipseBounding : BCDrawableBounding
    {
        /// <summary>
        /// Semi-axes along X, Y and Z in world units, and also the per-axis divisor into
        /// unit-sphere space.
        /// </summary>
        public Vector3 radius;

        /// <summary>
        /// Debug mesh built once by prepareForDrawing; Draw needs it to exist.
        /// </summary>
        private BCMesh sphere;

        /// <summary>
        /// Small threshold reused in several roles: the too-slow cutoff, the back-off of contact
        /// times, the gap pushed between body and surface, and the floor for embedded depths.
        /// </summary>
        private float minDistance;
        /// <summary>
        /// Cached square of minDistance, so the slow-movement check can compare against
        /// LengthSquared without a square root.
        /// </summary>
        public float minDistanceSquared;

        /// <summary>
        /// Box of half-size radius around the origin, set once in the constructor.
        /// </summary>
        private BoundingBox original;
        /// <summary>
        /// Reused copy of original, shifted to the parent's position by getTransformedBounding;
        /// returned as it stands when there is no parent.
        /// </summary>
        private BoundingBox worker;

        /// <summary>
        /// Counts calls to the per-triangle test across all instances; nothing here resets it.
        /// </summary>
        public static long triangleCount;

        /// <summary>
        /// Example: radius (1, 2, 1) and minDistance 0.01 give original from (-1, -2, -1) to (1, 2,
        /// 1) and minDistanceSquared 0.0001.
        /// </summary>
        public BCEllipseBounding(Vector3 radius, BCNode parentNode,float minDistance) : base(ELLIPSE, parentNode)
        {
            this.radius = radius;

            this.minDistance = minDistance;
            minDistanceSquared = minDistance * minDistance;

            original = new BoundingBox(new Vector3(-radius.X, -radius.Y, -radius.Z), new Vector3(radius.X, radius.Y, radius.Z));

            worker = original;
        }

        /// <summary>
        /// Adds only the translation of the parent's transform to original, so rotation and scale
        /// of the node never change this box.
        /// </summary>
        public BoundingBox getTransformedBounding()
        {
            if (parentNode == null)
            {
                return worker;
            }

            Vector3 transformation = BCMathUtil.extractPosition(parentNode.getTransform());
            worker.Min = original.Min + transformation;
            worker.Max = original.Max + transformation;
            return worker;
        }

        /// <summary>
        /// Entry point for sliding movement. velocity is one step in world units. The outputs say
        /// whether anything was hit and give the contact point in world space, a contact normal and
        /// a replacement velocity that slides along the surface. previousCollision and
        /// normalOfPreviusPlane feed the crease handling of the private overload, which compares
        /// them with the new contact normal.
        /// </summary>
        public void getPositionAfterMovement(Vector3 velocity, bool previousCollision, Vector3 normalOfPreviusPlane, BCPooledLinkedList<BCCollisionModelPart> world, out bool collided, out float t, out Vector3 newVelocity, out Vector3 normalOfCollisionPlane, out Vector3 collisionPoint)
        {

            // Requires a parent node; its translation is the ellipsoid centre.
            Vector3 position = BCMathUtil.extractPosition(parentNode.getTransform());

            // filtering cases where the movement is to slow. for instance a few millimeters per frame.
            if (velocity.LengthSquared() > minDistanceSquared)
            {
                // Into unit-sphere space: divide each axis by its radius.
                position.X /= radius.X;
                position.Y /= radius.Y;
                position.Z /= radius.Z;

                // The world-space length is taken before scaling, so the reply can be restored to
                // the caller's speed afterwards.
                float velocityLength = velocity.Length();
                velocity.X /= radius.X;
                velocity.Y /= radius.Y;
                velocity.Z /= radius.Z;
                // The direction cannot have zero length here, because its squared world length
                // already exceeded minDistanceSquared, which is never negative.
                Vector3 normalizedVelocity = velocity;
                float normalizedVelocityLength = velocity.Length();
                normalizedVelocity /= normalizedVelocityLength;

                getPositionAfterMovement(position, velocity, normalizedVelocity, previousCollision, normalOfPreviusPlane, world, out collided, out t, out newVelocity, out normalOfCollisionPlane, out collisionPoint);

                // The reply is compared with minDistance while still in unit-sphere space; shorter
                // replies are dropped to zero.
                float newVelocityLength = newVelocity.Length();

                if (newVelocityLength > minDistance)
                {
                    // Back to world axes, keeping only the direction. The new length is the world
                    // speed times the ratio of reply length to input length in unit-sphere space,
                    // capped at 0.7. Example: world speed 10, input length 5 and reply length 2
                    // give 10 * min(0.4, 0.7) = 4.
                    newVelocity.X *= radius.X;
                    newVelocity.Y *= radius.Y;
                    newVelocity.Z *= radius.Z;

                    newVelocity.Normalize();
                    newVelocity = newVelocity * velocityLength * Math.Min(newVelocityLength / normalizedVelocityLength, 0.7f);
                }
                else
                {
                    newVelocity = Vector3.Zero;
                }

                // The contact point goes back to world space; t and the normal stay in unit-sphere
                // terms.
                collisionPoint.X *= radius.X;
                collisionPoint.Y *= radius.Y;
                collisionPoint.Z *= radius.Z;
            }
            else
            {
                // Too slow to test: report no contact, zero t and zero velocity without looking at
                // the world.
                t = 0;
                newVelocity = Vector3.Zero;
                collided = false;
                normalOfCollisionPlane = Vector3.Zero;
                collisionPoint = Vector3.Zero;
            }
        }




        /// <summary>
        /// Works wholly in unit-sphere space. It finds the earliest contact in world, then builds a
        /// slide velocity by either a crease rule or a plane projection. t is a fraction of
        /// velocity, or negative when the sphere starts embedded.
        /// </summary>
        private void getPositionAfterMovement(Vector3 position, Vector3 velocity, Vector3 normalizedVelocity, bool previousCollision, Vector3 normalOfPreviusPlane, BCPooledLinkedList<BCCollisionModelPart> world, out bool collided, out float t, out Vector3 newVelocity, out Vector3 normalOfCollisionPlane, out Vector3 collisionPoint)
        {
            t = float.PositiveInfinity;

            // obtain t (the faster value) that produce the first collision. collisionPoint is the point where the collision occurs.
            Intersects(position, velocity, normalizedVelocity, world, out collided, ref t, out collisionPoint);
            // No contact: newVelocity is zeroed, which the public overload turns into a full stop.
            if (!collided)
            {
                newVelocity = Vector3.Zero;
                collided = false;
                normalOfCollisionPlane = Vector3.Zero;
                return;
            }

            // finalT backs the contact time off by minDistance, so the reported time stops short
            // of the surface; contacts closer than that report 0. Example: t 0.5 with minDistance
            // 0.01 gives 0.49.
            float finalT = 0;

            if (t > minDistance + BCMathUtil.EPSILON)
            {
                finalT = t - minDistance;
            }

            // obtain the normal of the plane. the plane is produced by the collision point and the sphere center.
            normalOfCollisionPlane = (position + velocity * t) - collisionPoint;


            // if there was a collision in the previous position, then do not use the gradient (it is what that produce the 'infinite' collisions from changing radium factors)
            // instead use the product of the normals of the current and previous collision planes and calculate the new velocity vector.
            if (previousCollision && Vector3.Dot(normalOfPreviusPlane, normalOfCollisionPlane) < 0)
            {
                // calculate the cross product between current and next collision plane.
                newVelocity = Vector3.Cross(normalOfPreviusPlane, normalOfCollisionPlane);


                // make it unitary.
                newVelocity.Normalize();

                // n is the sum of both normals. It is negated when the crease direction points
                // against the motion, and after normalizing it is added with weight 50 *
                // minDistance.
                Vector3 n = normalOfPreviusPlane + normalOfCollisionPlane;

                if (Vector3.Dot(newVelocity, normalizedVelocity) < 0)
                {
                    n = -n;
                }

                n.Normalize();

                newVelocity = newVelocity + n * 50 * minDistance;
                // The length becomes the input length times the dot product with the motion
                // direction; a negative dot turns the vector around.
                newVelocity = newVelocity * velocity.Length() * Vector3.Dot(newVelocity, normalizedVelocity); // this produced the min distance between the object and the plane.
            }
            else
            {

                // d completes the plane through the contact point with normal
                // normalOfCollisionPlane, so Dot(p, normal) + d is zero on that plane.
                float d = -(normalOfCollisionPlane.X * collisionPoint.X + normalOfCollisionPlane.Y * collisionPoint.Y + normalOfCollisionPlane.Z * collisionPoint.Z);

                // obtain the point where the sphere was at instant of colliding.
                Vector3 interPosition = position + velocity * t;

                // direction to move from the point where the sphere instersected the normal line to the point where the collision was produced in the plane.
                Vector3 correction = (collisionPoint - interPosition);

                // calcualte the new position where the sphere should be.
                Vector3 destinyPosition = position + velocity + correction;

                // c is how far the destination lies from that plane, in units of the normal's
                // length. The destination is then lifted along the normal by that amount plus 50 *
                // minDistance.
                float c = Math.Abs(Vector3.Dot(destinyPosition, normalOfCollisionPlane) + d);

                destinyPosition += normalOfCollisionPlane * (c + 50 * minDistance); // this produced the min distance between the object and the plane.

                // The reply runs from the contact point to the lifted destination, not from the
                // start position.
                newVelocity = destinyPosition - collisionPoint;
            }

            // Only positive times take the backed-off value; 0 and negative embedded depths pass
            // through unchanged.
            if (t > 0)
            {
                t = finalT;
            }
        }

        /// <summary>
        /// World-space sweep test with no response. It scales velocity and the parent's position
        /// into unit-sphere space, then scales the contact point back only when there is a contact.
        /// On zero velocity it returns before touching t, so t keeps the caller's value.
        /// </summary>
        public void Intersects(Vector3 velocity, BCPooledLinkedList<BCCollisionModelPart> world, out bool collided, ref float t, out Vector3 collisionPoint)
        {
            if (velocity.Length() == 0)
            {
                collided = false;
                collisionPoint = Vector3.Zero;
                return;
            }

            Vector3 position = BCMathUtil.extractPosition(parentNode.getTransform());
            position.X /= radius.X;
            position.Y /= radius.Y;
            position.Z /= radius.Z;

            velocity.X /= radius.X;
            velocity.Y /= radius.Y;
            velocity.Z /= radius.Z;

            Vector3 normalizedVelocity = velocity;
            normalizedVelocity.Normalize();

            Intersects(position, velocity, normalizedVelocity, world, out collided, ref t, out collisionPoint);

            if (collided)
            {
                collisionPoint.X *= radius.X;
                collisionPoint.Y *= radius.Y;
                collisionPoint.Z *= radius.Z;
            }
        }

        /// <summary>
        /// Runs the part test on every part and merges the results. Among embedded contacts (part
        /// time 0) it keeps the deepest; otherwise it keeps the smallest time. collisionPoint stays
        /// zero when nothing is hit.
        /// </summary>
        private void Intersects(Vector3 basePoint, Vector3 velocity, Vector3 normalizedVelocity,BCPooledLinkedList<BCCollisionModelPart> world, out bool collided, ref float t, out Vector3 collisionPoint)
        {
            t = float.PositiveInfinity;
            collided = false;

            bool innerCollided = false;
            float innerT = float.PositiveInfinity;

            float maxEmbededDistance = float.NegativeInfinity;
            Vector3 workingCollisionPoint = Vector3.Zero;

            collisionPoint = Vector3.Zero;

            for (LinkedListNode<BCCollisionModelPart> node = world.First(); node != null; node = node.Next)
            {
                BCCollisionModelPart part = node.Value;

                // The part test resets innerCollided and innerT on entry, so these shared locals
                // carry only the current part's result.
                Intersects(ref basePoint,ref velocity, ref normalizedVelocity, ref part, ref innerCollided, ref innerT, ref workingCollisionPoint);

                if (innerCollided)
                {
                    // Depth is measured from the contact point to the point one unit from the
                    // centre toward it, which is the sphere's surface in this space. Example: a
                    // contact 0.7 from the centre lies 0.3 inside, for a squared depth of 0.09.
                    if (innerT == 0)
                    {
                        Vector3 dif = workingCollisionPoint - basePoint;
                        dif.Normalize();

                        dif = basePoint + dif;

                        if (Vector3.DistanceSquared(workingCollisionPoint, dif) > maxEmbededDistance)
                        {
                            t = 0;
                            maxEmbededDistance = Vector3.DistanceSquared(workingCollisionPoint, dif);
                            // Squared depths below minDistance are raised to it, giving a floor
                            // for the push-out.
                            if (maxEmbededDistance < minDistance)
                            {
                                maxEmbededDistance = minDistance;
                            }
                            collisionPoint = workingCollisionPoint;
                        }
                    }
                    else
                    {
                        // Non-embedded contacts keep the earliest fraction of the move.
                        if (innerT < t)
                        {
                            t = innerT;
                            collisionPoint = workingCollisionPoint;
                        }
                    }

                    collided = true;
                }
            }

            // When any contact was embedded, t becomes the negative depth, for example -0.3 for a
            // squared depth of 0.09. A negative t therefore marks an embedded start, and its size
            // is the depth.
            if (!float.IsNegativeInfinity(maxEmbededDistance))
            {
                t = -(float)Math.Sqrt(maxEmbededDistance);
            }
        }

        /// <summary>
        /// Tests every triangle of one part; indices holds three entries per triangle into
        /// getPositions(). Among embedded triangles the one whose contact is closest to the centre
        /// wins; among the others, the earliest time wins.
        /// </summary>
        private void Intersects(ref Vector3 basePoint, ref Vector3 velocity, ref Vector3 normalizedVelocity, ref BCCollisionModelPart part, ref bool collided, ref float t, ref Vector3 collisionPoint)
        {
            collided = false;
            t = float.PositiveInfinity;

            bool innerEmbedded = false;
            // batch processing;
            bool innerCollided = false;
            Vector3 innerCollisionPoint = Vector3.Zero;
            float innerT = 0;
            float maxEmbededDistance = float.PositiveInfinity;

            // Each pass reads indices i, i + 1 and i + 2, so the index count has to be a multiple
            // of 3.
            for (int i = 0; i < part.indices.Length; i += 3)
            {
                // collided is cleared for each triangle because the triangle test does not clear
                // it on every early return.
                innerCollided = false;
                Intersects(ref basePoint,ref velocity, ref normalizedVelocity,part.getPositions()[part.indices[i]], part.getPositions()[part.indices[i + 1]], part.getPositions()[part.indices[i + 2]], ref innerEmbedded, ref innerCollided, ref innerT, ref innerCollisionPoint);

                if (innerCollided)
                {
                    collided = true;
                    if (innerEmbedded)
                    {
                        // Embedded contacts are ranked by closeness to the centre, which means
                        // deepest first, and they force t to 0.
                        if (Vector3.DistanceSquared(innerCollisionPoint, basePoint) < maxEmbededDistance)
                        {
                            t = 0;
                            maxEmbededDistance = Vector3.DistanceSquared(innerCollisionPoint, basePoint);
                            collisionPoint = innerCollisionPoint;
                        }
                    }
                    else
                    {
                        if (innerT < t)
                        {
                            t = innerT;
                            collisionPoint = innerCollisionPoint;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sweeps the unit sphere from basePoint along velocity, with t running from 0 to 1,
        /// against one triangle given in world units. It sets collided, t as the contact fraction,
        /// collisionPoint on the triangle, and embeddedInPlane when the start already overlaps. The
        /// caller must clear collided first.
        /// </summary>
        private void Intersects(ref Vector3 basePoint, ref Vector3 velocity, ref Vector3 normalizedVelocity, Vector3 p1, Vector3 p2, Vector3 p3, ref bool embeddedInPlane, ref bool collided, ref float t, ref Vector3 collisionPoint)
        {
            triangleCount++;
            // the four steps are. compute the plane, if the movement would cross this plane, next if the plane itself cut the sphere, next 
            // what happend if the velocity vector crush any vertex, finally what happend if the velocity vector crush face borders.

            p1.X /= radius.X;
            p1.Y /= radius.Y;
            p1.Z /= radius.Z;

            p2.X /= radius.X;
            p2.Y /= radius.Y;
            p2.Z /= radius.Z;

            p3.X /= radius.X;
            p3.Y /= radius.Y;
            p3.Z /= radius.Z;

            

            // XNA builds a unit normal whose direction follows the winding of p1, p2, p3 in
            // unit-sphere space.
            Plane trianglePlane = new Plane(p1, p2, p3);


            // if the direction normal vector and the movement vector are source pointing if they source in the same direction easy run away.
            if (Vector3.Dot(trianglePlane.Normal, normalizedVelocity) > 0)
            {
                collided = false;
                return;
            }


            // quick rejection: the movement must come near a sphere around the triangle enlarged by the unit radius.
            float radiusSquared = 0;

            // The centroid plus the largest vertex distance plus 1 bounds every point within one
            // unit of the triangle. Example: a farthest vertex 2 from the centroid gives radius 3
            // and radiusSquared 9.
            Vector3 mid = (p1 + p2 + p3) / 3;

            float r = Vector3.DistanceSquared(p1, mid);
            float hr = Vector3.DistanceSquared(p2, mid);

            if (hr > r)
            {
                r = hr;
            }

            hr = Vector3.DistanceSquared(p3, mid);

            if (hr > r)
            {
                r = hr;
            }

            radiusSquared = (float)Math.Sqrt(r) + 1;

            radiusSquared *= radiusSquared;

            bool possible = false;

            if (Vector3.DistanceSquared(basePoint, mid) < radiusSquared)
            {
                possible = true;
            }

            if (Vector3.DistanceSquared(basePoint + velocity, mid) < radiusSquared)
            {
                possible = true;
            }

            // tt is the fraction of the move that passes closest to the centroid; it counts only
            // for 0 < tt < 1, because the two ends were checked above.
            float tt = Vector3.Dot(mid - basePoint, velocity) / velocity.LengthSquared();

            if (tt > 0 && tt < 1 && Vector3.DistanceSquared(basePoint + (velocity * tt), mid) < radiusSquared)
            {
                possible = true;
            }

            if (!possible)
            {
                // Returns without touching collided, t or collisionPoint.
                return;
            }
            
            float t0 = 0, t1 = 0;

            embeddedInPlane = false;

            // Signed distance of the centre from the plane; the unit normal makes it a true
            // distance in this space.
            float distToPlane = Vector3.Dot(trianglePlane.Normal, basePoint) + trianglePlane.D;

            // Squared-distance threshold for treating a vertex or edge as already touching. It
            // starts at 1 (the unit radius) and shrinks to the plane depth squared if the face is
            // already embedded.
            float tempClosestDistance = 1;


            // if the distance to the plane is less than the 'unit' then the sphere is touching the plane already.
            if (Math.Abs(distToPlane) < 1)
            {
                // Foot of the perpendicular from the centre onto the plane; if it lies inside the
                // triangle, the sphere already overlaps the face.
                collisionPoint = basePoint - trianglePlane.Normal * distToPlane;

                if (BCVertexUtil.pointInTriangle(p1, p2, p3, collisionPoint))
                {
                    // collision at initial point.
                    tempClosestDistance = distToPlane * distToPlane;
                    embeddedInPlane = true;
                    collided = true;
                    t = 0;
                }
            }

            // compute the must influential movement vector.
            // this will be the movement at t'(the portion of the vector sometimes the module of the vector itself) this is compute how much of the vector will be used to reach the 
            // plane from the origin point (base).

            float planeAndVelocityDotProduct = Vector3.Dot(trianglePlane.Normal, velocity);

            float initialPoint;

            // A move exactly parallel to the plane either never comes within one unit (reject) or
            // stays within it for the whole step.
            if (planeAndVelocityDotProduct == 0f)
            {
                // the normal and the velocity vector are perpendicular (so velocity and plane are paralel no matter if the sphere embedded).

                if (Math.Abs(distToPlane) >= 1)
                {
                    collided = false;
                    return;
                }
                else
                {
                    t0 = 0;
                    t1 = 1;
                }
            }
            else
            {
                if (!embeddedInPlane)
                {
                    // Times when the signed distance reaches -1 and +1, solving distToPlane + t *
                    // planeAndVelocityDotProduct = ±1. Example: distance 3 and dot -4 give 1 and
                    // 0.5, which are swapped to t0 0.5 and t1 1.
                    t0 = (-1 - distToPlane) / planeAndVelocityDotProduct;
                    t1 = (1 - distToPlane) / planeAndVelocityDotProduct;

                    if (t0 > t1)
                    {
                        initialPoint = t1;
                        t1 = t0;
                        t0 = initialPoint;
                    }

                    // The contact band must overlap the step; after that the interval is clamped
                    // to [0, 1].
                    if (t0 > 1 || t1 < 0)
                    {
                        collided = false;
                        return;
                    }

                    if (t0 < 0)
                    {
                        t0 = 0;
                    }

                    if (t1 < 0)
                    {
                        t1 = 0;
                    }

                    if (t0 > 1)
                    {
                        t0 = 1;
                    }

                    if (t1 > 1)
                    {
                        t1 = 1;
                    }
                }
            }

            if (!embeddedInPlane && planeAndVelocityDotProduct != 0f)
            {
                // The sphere point that touches the plane first: the centre at t0, moved one unit
                // against the normal.
                collisionPoint = (basePoint - trianglePlane.Normal) + t0 * velocity;
                if (BCVertexUtil.pointInTriangle(p1, p2, p3, collisionPoint))
                {
                    // will use this value just if any in the other collision detection step #2,#3,#4 is closer by this t value to the 
                    // starting point. this means the sphere will hit the plane before it hit nothing.
                    collided = true;
                    t = t0;
                    return;
                }
            }


            // step 2. if the sphere did not collided with the plane to simply with its vertices, then determinate in which vertex it will collide (if any.)

            t = 1;

            // squared length of the movement, used by the vertex and edge equations.
            float a = velocity.LengthSquared();

            float b, c;

            // compute temporally 't' (portion of the movement vector)
            // we need the smallest portion of the movement vector that will cause the collision with the vertices.
            // the movement vector with smallest module will the one who produce intersection with the closest vertex to the 
            // center of the sphere not in a future frame. and with any other vertex.

            float tempT = 0, tempARaising2 = 0;

            float tempA = a;

            // Vertex test. The vertex already touches when its squared distance is under the
            // threshold. Otherwise solve |basePoint + t*velocity - p|^2 = 1 with a = |velocity|^2,
            // b = 2 velocity·(basePoint - p) and c = |p - basePoint|^2 - 1.
            if (Vector3.DistanceSquared(basePoint, p1) < tempClosestDistance)
            {
                embeddedInPlane = true;
                collisionPoint = p1;
                collided = true;
                t = 0;
            }

            if (!embeddedInPlane)
            {
                b = 2 * Vector3.Dot(velocity, basePoint - p1);
                Vector3 d = p1 - basePoint;
                c = d.LengthSquared() - 1;

                // Each accepted root overwrites t before the next vertex or edge search receives
                // it.
                if (BCMathUtil.getLowestRoot(tempA, b, c, t, ref tempT))
                {
                    t = tempT;
                    collided = true;
                    collisionPoint = p1;
                }

                // The edge blocks run only while nothing is embedded, which means this block ran,
                // so this copy always holds |velocity|^2 when they use it.
                tempARaising2 = tempA;
            }

            if (Vector3.DistanceSquared(basePoint, p2) < tempClosestDistance)
            {
                embeddedInPlane = true;
                collisionPoint = p2;
                collided = true;
                t = 0;
            }

            if (!embeddedInPlane)
            {
                b = 2 * Vector3.Dot(velocity, basePoint - p2);
                Vector3 d = p2 - basePoint;
                c = d.LengthSquared() - 1;
                if (BCMathUtil.getLowestRoot(tempA, b, c, t, ref tempT))
                {
                    t = tempT;
                    collided = true;
                    collisionPoint = p2;
                }
            }

            if (Vector3.DistanceSquared(basePoint, p3) < tempClosestDistance)
            {
                embeddedInPlane = true;
                collisionPoint = p3;
                collided = true;
                t = 0;
            }

            if (!embeddedInPlane)
            {
                b = 2 * Vector3.Dot(velocity, basePoint - p3);
                Vector3 d = p3 - basePoint;
                c = d.LengthSquared() - 1;
                if (BCMathUtil.getLowestRoot(tempA, b, c, t, ref tempT))
                {
                    t = tempT;
                    collided = true;
                    collisionPoint = p3;
                }
            }


            // step 3. compute the collision against the edge of the face.

            // if the previous step couln't determinate any hit point move the sphere to the space spanned by the triangle plane. with first have 
            // to proyect the vector along the normal of teh plane. seconda, extract the remaining part of the movement vector (velocity - normal / t). 
            // and compute the possible collision with the face edges.

            Vector3 edge, baseToVertex;
            float edgeDotVelocity, edgeDotBaseToVertex;
            float aEdge;
            Vector3 rr;
            double fInternal, f;

            // Edge from p2 toward p1. tt projects the centre onto the edge; an interior foot point
            // within the threshold marks the sphere as already touching the edge.
            edge = p1 - p2;
            tt = Vector3.Dot(basePoint - p2, edge) / edge.LengthSquared();
            if (tt > 0 && tt < 1)
            {
                rr = p2 + (edge * tt);

                if (Vector3.DistanceSquared(basePoint, rr) < tempClosestDistance)
                {
                    collisionPoint = rr;
                    embeddedInPlane = true;
                    collided = true;
                    t = 0;
                }
            }

            if (!embeddedInPlane)
            {
                // Swept edge test: contact is when the centre's distance to the edge's line equals
                // 1. a, b and c are that quadratic with every term multiplied by |edge|^2.
                aEdge = edge.LengthSquared();
                Vector3 n = p2 - basePoint;
                baseToVertex = n;

                edgeDotVelocity = Vector3.Dot(edge, velocity);

                edgeDotBaseToVertex = Vector3.Dot(edge, baseToVertex);

                a = aEdge * (-1 * tempARaising2) + edgeDotVelocity * edgeDotVelocity;
                b = aEdge * (2 * Vector3.Dot(velocity, baseToVertex)) - 2 * edgeDotVelocity * edgeDotBaseToVertex;
                c = aEdge * (1 - baseToVertex.LengthSquared()) + edgeDotBaseToVertex * edgeDotBaseToVertex;

                if (BCMathUtil.getLowestRoot(a, b, c, t, ref tempT))
                {
                    // Fraction along the edge, measured from p2, where the contact lies. Roots
                    // outside [0, 1] hit the line beyond the segment and are left to the vertex
                    // tests.
                    fInternal = (edgeDotVelocity * tempT - edgeDotBaseToVertex) / aEdge;

                    if (fInternal >= 0 && fInternal <= 1d)
                    {
                        t = tempT;
                        collided = true;
                        collisionPoint = p2 + ((float)fInternal * edge);
                    }
                }
            }

            // Same embedded and swept tests for the edge from p3 toward p2.
            edge = p2 - p3;

            tt = Vector3.Dot(basePoint - p3, edge) / edge.LengthSquared();

            if (tt > 0 && tt < 1)
            {
                rr = p3 + (edge * tt);

                if (Vector3.DistanceSquared(basePoint, rr) < tempClosestDistance)
                {
                    collisionPoint = rr;
                    embeddedInPlane = true;
                    collided = true;
                    t = 0;
                }
            }

            if (!embeddedInPlane)
            {
                aEdge = edge.LengthSquared();
                Vector3 n = p3 - basePoint;
                baseToVertex = n;

                edgeDotVelocity = Vector3.Dot(edge, velocity);

                edgeDotBaseToVertex = Vector3.Dot(edge, baseToVertex);

                a = aEdge * (-1 * tempARaising2) + edgeDotVelocity * edgeDotVelocity;
                b = aEdge * (2 * Vector3.Dot(velocity, baseToVertex)) - 2 * edgeDotVelocity * edgeDotBaseToVertex;
                c = aEdge * (1 - baseToVertex.LengthSquared()) + edgeDotBaseToVertex * edgeDotBaseToVertex;

                if (BCMathUtil.getLowestRoot(a, b, c, t, ref tempT))
                {
                    fInternal = (edgeDotVelocity * tempT - edgeDotBaseToVertex) / aEdge;

                    if (fInternal >= 0 && fInternal <= 1)
                    {
                        t = tempT;
                        collided = true;
                        collisionPoint = p3 + (edge * (float)fInternal);
                    }
                }
            }




            // Same tests for the last edge, from p1 toward p3.
            edge = p3 - p1;

            tt = Vector3.Dot(basePoint - p1, edge) / edge.LengthSquared();

            if (tt > 0 && tt < 1)
            {
                rr = p1 + (edge * tt);

                if (Vector3.DistanceSquared(basePoint, rr) < tempClosestDistance)
                {
                    collisionPoint = rr;
                    embeddedInPlane = true;
                    collided = true;
                    t = 0;
                }
            }

            if (!embeddedInPlane)
            {
                aEdge = edge.LengthSquared();
                Vector3 n = p1 - basePoint;
                baseToVertex = n;

                edgeDotVelocity = Vector3.Dot(edge, velocity);

                edgeDotBaseToVertex = Vector3.Dot(edge, baseToVertex);

                a = aEdge * (-1 * tempARaising2) + edgeDotVelocity * edgeDotVelocity;
                b = aEdge * (2 * Vector3.Dot(velocity, baseToVertex)) - 2 * edgeDotVelocity * edgeDotBaseToVertex;
                c = aEdge * (1 - baseToVertex.LengthSquared()) + edgeDotBaseToVertex * edgeDotBaseToVertex;

                if (BCMathUtil.getLowestRoot(a, b, c, t, ref tempT))
                {
                    f = ((edgeDotVelocity * tempT) - edgeDotBaseToVertex) / aEdge;

                    if (f >= 0 && f <= 1)
                    {
                        t = tempT;
                        collided = true;
                        collisionPoint = p1 + ((float)f * edge);
                    }
                }
            }
        }

        /// <summary>
        /// Coarse filter. It grows the box by the unit radius in unit-sphere space and checks the
        /// centre's movement segment against it in the XZ, XY and YZ projections. A segment that
        /// meets the box meets it in every projection, so a miss in any one proves no contact.
        /// Passing all three can still be a false positive.
        /// </summary>
        public bool CheapIntersects(BoundingBox box, Vector3 velocityIn)
        {
            Vector3 boxMin = box.Min;
            boxMin.X /= radius.X;
            boxMin.Y /= radius.Y;
            boxMin.Z /= radius.Z;

            // Example: a box from 0 to 2 with radius 1 becomes -1 to 3, with centre 1 and
            // half-extent 2.
            boxMin.X -= 1;
            boxMin.Y -= 1;
            boxMin.Z -= 1;

            Vector3 boxMax = box.Max;
            boxMax.X /= radius.X;
            boxMax.Y /= radius.Y;
            boxMax.Z /= radius.Z;

            boxMax.X += 1;
            boxMax.Y += 1;
            boxMax.Z += 1;

            Vector3 boxCenter = (boxMin + boxMax) / 2;

            float dx = (boxMax.X - boxMin.X) / 2;
            float dy = (boxMax.Y - boxMin.Y) / 2;
            float dz = (boxMax.Z - boxMin.Z) / 2;

            Vector3 start = BCMathUtil.extractPosition(getParentNode().getTransform());
            start.X /= radius.X;
            start.Y /= radius.Y;
            start.Z /= radius.Z;

            // Both ends are made relative to the box centre, as the centred test expects; adding
            // start turns velocity into the end point.
            start -= boxCenter;

            Vector3 velocity = velocityIn;
            velocity.X /= radius.X;
            velocity.Y /= radius.Y;
            velocity.Z /= radius.Z;

            velocity += start;

            Vector2 xzStart = new Vector2();
            Vector2 xzEnd = new Vector2();

            xzStart.X = start.X;
            xzStart.Y = start.Z;

            xzEnd.X = velocity.X;
            xzEnd.Y = velocity.Z;

            if (BCColissionUtil.segmentVsCenteredAABBIntersection(xzStart, xzEnd, dx, dz) == false)
            {
                return false;
            }


            Vector2 xyStart = new Vector2();
            Vector2 xyEnd = new Vector2();

            xyStart.X = start.X;
            xyStart.Y = start.Y;

            xyEnd.X = velocity.X;
            xyEnd.Y = velocity.Y;

            if (BCColissionUtil.segmentVsCenteredAABBIntersection(xyStart, xyEnd, dx, dy) == false)
            {
                return false;
            }

            Vector2 zyStart = new Vector2();
            Vector2 zyEnd = new Vector2();

            zyStart.X = start.Y;
            zyStart.Y = start.Z;

            zyEnd.X = velocity.Y;
            zyEnd.Y = velocity.Z;

            if (BCColissionUtil.segmentVsCenteredAABBIntersection(zyStart, zyEnd, dy, dz) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Static overlap test. It clamps the centre, taken relative to the box centre, into the
        /// box's half-extents to get the nearest box point, and reports overlap when that point is
        /// less than one unit away. Example: a centre 1.5 past one face gives a squared distance of
        /// 2.25, so no overlap.
        /// </summary>
        public bool Intersects(BoundingBox box)
        {
            Vector3 start = box.Min;
            start.X /= radius.X;
            start.Y /= radius.Y;
            start.Z /= radius.Z;

            Vector3 end = box.Max;
            end.X /= radius.X;
            end.Y /= radius.Y;
            end.Z /= radius.Z;

            Vector3 center = (start + end) / 2;

            float dx = (end.X - start.X) / 2;
            float dy = (end.Y - start.Y) / 2;
            float dz = (end.Z - start.Z) / 2;

            start = BCMathUtil.extractPosition(getParentNode().getTransform());
            start.X /= radius.X;
            start.Y /= radius.Y;
            start.Z /= radius.Z;

            start -= center;

            end.X = BCMathUtil.clamp(start.X, -dx, dx);
            end.Y = BCMathUtil.clamp(start.Y, -dy, dy);
            end.Z = BCMathUtil.clamp(start.Z, -dz, dz);

            center = end - start;

            if (center.LengthSquared() < 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Three 2D circle-versus-rectangle tests, on the XZ, XY and YZ projections, using a unit
        /// circle at the parent's translation (M41, M42, M43) and full box widths. Any
        /// CIRCLE_BOX_NOTHING ends the test early; otherwise the three result codes are combined
        /// with bitwise AND.
        /// </summary>
        public byte Intersects(BoundingBox box, Vector3 velocityIn)
        {
            Vector3 start = box.Min;
            start.X /= radius.X;
            start.Y /= radius.Y;
            start.Z /= radius.Z;

            Vector3 end = box.Max;
            end.X /= radius.X;
            end.Y /= radius.Y;
            end.Z /= radius.Z;


            Vector3 velocity = velocityIn;
            velocity.X /= radius.X;
            velocity.Y /= radius.Y;
            velocity.Z /= radius.Z;


            Vector3 start2 = new Vector3(getParentNode().getTransform().M41, getParentNode().getTransform().M42, getParentNode().getTransform().M43);
            start2.X /= radius.X;
            start2.Y /= radius.Y;
            start2.Z /= radius.Z;

            Vector2 center = new Vector2((end.X + start.X) / 2, (end.Z + start.Z) / 2);
            Vector2 vv = new Vector2(start2.X, start2.Z);
            Vector2 vv2 = new Vector2(velocity.X, velocity.Z);

            byte ss1 = BCColissionUtil.circleBoxIntersection(vv, 1, center, Math.Abs(end.X - start.X), Math.Abs(end.Z - start.Z), vv2);

            if (ss1 == BCColissionUtil.CIRCLE_BOX_NOTHING)
            {
                return BCColissionUtil.CIRCLE_BOX_NOTHING;
            }

            center = new Vector2((end.X + start.X) / 2, (end.Y + start.Y) / 2);
            vv = new Vector2(start2.X, start2.Y);
            vv2 = new Vector2(velocity.X, velocity.Y);

            byte ss2 = BCColissionUtil.circleBoxIntersection(vv, 1, center, Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y), vv2);

            if (ss2 == BCColissionUtil.CIRCLE_BOX_NOTHING)
            {
                return BCColissionUtil.CIRCLE_BOX_NOTHING;
            }

            center = new Vector2((end.Y + start.Y) / 2, (end.Z + start.Z) / 2);
            vv = new Vector2(start2.Y, start2.Z);
            vv2 = new Vector2(velocity.Y, velocity.Z);

            byte ss3 = BCColissionUtil.circleBoxIntersection(vv, 1, center, Math.Abs(end.Y - start.Y), Math.Abs(end.Z - start.Z), vv2);

            if (ss3 == BCColissionUtil.CIRCLE_BOX_NOTHING)
            {
                return BCColissionUtil.CIRCLE_BOX_NOTHING;
            }

            return (byte)(ss2 & ss1 & ss3);
        }



        /// <summary>
        /// Distance from the centre, or from the origin when there is no parent; unlike the
        /// unit-sphere tests, it ignores radius.
        /// </summary>
        public override float getDistance(Vector3 point)
        {
            if (parentNode == null)
            {
                return Vector3.Distance(Vector3.Zero, point);
            }

            return Vector3.Distance(BCMathUtil.extractPosition(parentNode.getTransform()), point);
        }

        /// <summary>
        /// The containment, plane and ray queries use the axis-aligned box of half-size radius, not
        /// the ellipsoid.
        /// </summary>
        public override ContainmentType Contains(Vector3 point)
        {
            return getTransformedBounding().Contains(point);
        }

        /// <summary>
        /// The back of the plane maps to INSIDE and the front to OUTSIDE; a box that crosses the
        /// plane is INTERSECT.
        /// </summary>
        public override int Intersects(Plane plane)
        {
            PlaneIntersectionType result = getTransformedBounding().Intersects(plane);

            if (result == PlaneIntersectionType.Back)
            {
                return INSIDE;
            }

            if (result == PlaneIntersectionType.Front)
            {
                return OUTSIDE;
            }

            return INTERSECT;
        }

        public override float? Intersects(Ray ray)
        {
            return getTransformedBounding().Intersects(ray);
        }

        /// <summary>
        /// A null parent keeps this volume's own parent; radius is a struct, so the clone gets its
        /// own values.
        /// </summary>
        public override BCBoundingVolume clone(BCNode parent)
        {
            if (parent == null)
            {
                return new BCEllipseBounding(radius, parentNode,minDistance);
            }

            return new BCEllipseBounding(radius, parent,minDistance);
        }


        /// <summary>
        /// Builds the debug mesh once, scaling each vertex position by radius. Later calls do
        /// nothing, so a different color has no effect after the first call.
        /// </summary>
        public override void prepareForDrawing(GraphicsDevice device, Color color)
        {
            if (sphere == null)
            {
                sphere = ProceduralModelers.SPHERE_MODELER.createSlicedSphere(8, 4, 1, new BCVertexPosContainer());

                BCVertexContainer container = sphere.getPart(0).vertices;

                for (int i = 0; i < container.getSize(); i++)
                {
                    float[] sss = container.getVertexComponent(i, BCVertexUsage.POSITION);

                    sss[0] *= radius.X;
                    sss[1] *= radius.Y;
                    sss[2] *= radius.Z;

                    container.setVertexComponent(i, BCVertexComponent.init(BCVertexUsage.POSITION, sss));

                }
                BCMeshGraphicUtil.init(sphere, device);
                BCMeshGraphicUtil.setColorEffect(sphere, color, device);
            }
        }

        /// <summary>
        /// Needs prepareForDrawing first and a parent. The mesh takes the full parent transform, so
        /// unlike the bounding box it also rotates.
        /// </summary>
        public override void Draw(GameTime time)
        {
            sphere.transform = parentNode.getTransform();
            sphere.Draw(time);
            
        }

        /// <summary>
        /// Only CUBE and ELLIPSE volumes are handled, both by comparing axis-aligned boxes; other
        /// types report Disjoint with known = false.
        /// </summary>
        protected override void ContainsImpl(BCBoundingVolume volume, out ContainmentType result, out bool known)
        {
            if (volume.type == CUBE)
            {
                BCCubeBounding cube = (BCCubeBounding)volume;

                result = getTransformedBounding().Contains(cube.getTransformedBounding());
                known = true;
            }
            else
            {
                if (volume.type == ELLIPSE)
                {
                    BCEllipseBounding ellipse = (BCEllipseBounding)volume;

                    result = getTransformedBounding().Contains(ellipse.getTransformedBounding());
                    known = true;
                }
                else
                {
                    result = ContainmentType.Disjoint;
                    known = false;
                }
            }
        }

        /// <summary>
        /// Against a cube the exact unit-sphere box test is used; two ellipses only compare their
        /// boxes; other types report known = false.
        /// </summary>
        protected override void IntersectsImpl(BCBoundingVolume volume, out bool result, out bool known)
        {
            if (volume.type == CUBE)
            {
                BCCubeBounding cube = (BCCubeBounding)volume;
                result = Intersects(cube.getTransformedBounding());
                known = true;
            }
            else
            {
                if (volume.type == ELLIPSE)
                {
                    BCEllipseBounding ellipse = (BCEllipseBounding)volume;

                    result = ellipse.getTransformedBounding().Intersects(getTransformedBounding());
                    known = true;
                }
                else
                {
                    result = false;
                    known = false;
                }
            }
        }
    }
}
