using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SyveVel.Common.Bounding;
using SyveVel.Environment.Camera;

namespace SyveVel.Common
{
    public static class BCMathUtil
    {
        public static float EPSILON = 0.001f;

        /// <summary>
        /// The eight corners of the clip-space view volume: four on the near plane (z = 0) and four
        /// on the far plane (z = 1), all with w = 1 so they can be unprojected through an inverse
        /// view-projection.
        /// </summary>
        static Vector4[] pSpaceCorners = new Vector4[] { new Vector4(1,  1, 0, 1),
                                                         new Vector4(1, -1, 0, 1),
                                                         new Vector4(-1,  1, 0, 1),
                                                         new Vector4(-1, -1, 0, 1),

                                                         new Vector4(1,  1, 1, 1),
                                                         new Vector4(1, -1, 1, 1),
                                                         new Vector4(-1,  1, 1, 1),
                                                         new Vector4(-1, -1, 1, 1)};

        #region Epsilon Ops

        /// <summary>
        /// Restricts a value to the range [min, max]
        /// </summary>        
        /// <returns>min if value is below it, max if value is above it, the value otherwise</returns>
        public static float clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }

            if (value > max)
            {
                return max;
            }

            return value;
        }

        #endregion

        /// <summary>
        /// Builds a planar shadow matrix that flattens geometry onto the plane as seen from light
        /// L; a W of 0 in L gives a directional light and a W of 1 a point light.
        /// </summary>
        public static Matrix createShadowMatrix(Vector4 L, Plane plane)
        {
            Vector4 P;

            P.X = plane.Normal.X;
            P.Y = plane.Normal.Y;
            P.Z = plane.Normal.Z;
            P.W = plane.D;

            // The plane is normalised as a 4D vector (normal and D together), so d and every entry
            // below share that one scale.
            P.Normalize();

            // d is the dot product of plane and light, which forms the diagonal term of the shadow
            // matrix.
            float d = Vector4.Dot(P, L);

            Matrix resM = Matrix.Identity;
            resM.M11 = -P.X * L.X + d; resM.M12 = -P.X * L.Y; resM.M13 = -P.X * L.Z; resM.M14 = -P.X * L.W;
            resM.M21 = -P.Y * L.X; resM.M22 = -P.Y * L.Y + d; resM.M23 = -P.Y * L.Z; resM.M24 = -P.Y * L.W;
            resM.M31 = -P.Z * L.X; resM.M32 = -P.Z * L.Y; resM.M33 = -P.Z * L.Z + d; resM.M34 = -P.Z * L.W;
            resM.M41 = -P.W * L.X; resM.M42 = -P.W * L.Y; resM.M43 = -P.W * L.Z; resM.M44 = -P.W * L.W + d;

            return resM;
        }

        /// <summary>
        /// Modifies a value to be =  EPSILON if it's false (0) and can be used for custom checks
        /// </summary>
        /// <returns>Either the EPSILON value or the value as is, if it was not an epsilonic value</returns>
        public static float epsilonize(float f)
        {
            // Any value within EPSILON of zero comes back as exactly EPSILON, so it can be divided by.
            if (eq(f, 0))
                return EPSILON;
            else
                return f;
        }

        /// <summary>
        /// Determines if two floats are equals within the EPSILON range
        /// </summary>
        /// <returns>TRUE if V1 = V2 +- EPSILON</returns>
        public static bool eq(float v1, float v2)
        {
            // The bound is strict, so a difference of exactly EPSILON is not counted as equal.
            if (Math.Abs(v2 - v1) < EPSILON)
                return true;

            return false;
        }

        /// <summary>
        /// Determines if a float >= the other within the EPSILON range
        /// </summary>
        /// <returns>TRUE if V1 >= V2</returns>
        public static bool gte(float v1, float v2)
        {
            if (v1 > v2)
                return true;
            if (eq(v1, v2))
                return true;
            return false;
        }

        /// <summary>
        /// Determines if a float <= the other within the EPSILON range
        /// </summary>
        /// <returns>TRUE if V1 <= V2</returns>
        public static bool lwe(float v1, float v2)
        {
            if (v1 < v2)
                return true;
            if (eq(v1, v2))
                return true;
            return false;
        }

        public static bool between(float min, float max, float val)
        {
            // True when val lies within [min, max], each bound within EPSILON.
            if ((gte(val, min)) && (lwe(val, max)))
                return true;
            return false;
        }


        #region Root resolution

        /// <summary>
        /// Solves a quadratic equation on the form ax^2 + bx + c = 0
        /// </summary>
        /// <returns>True if 2 roots could be resolved, false otherwise</returns>
        public static bool solveQuadraticEquation(float a, float b, float c, out float r1, out float r2)
        {
            float root = (b * b) - 4.0f * a * c;

            // A zero "a" is rejected, because the division below would otherwise be by zero; a
            // zero discriminant is accepted and yields two equal roots.
            if (root < 0 || a == 0)
            {
                r1 = 0.0f;
                r2 = 0.0f;

                return false;
            }


            float sqrt = (float)Math.Sqrt(root);
            // When a is positive r1 is the smaller root; when a is negative the order flips.
            r1 = (-b - sqrt) / (2 * a);
            r2 = (-b + sqrt) / (2 * a);

            return true;
        }

        /// <summary>
        /// Solves a quadratic equation on the form ax^2 + bx + c = 0 storing the lowest root (that is > 0 and < maxR)
        /// into root.
        /// </summary>
        /// <returns>True if the lowest root could be resolved, false otherwise</returns>
        public static bool getLowestRoot(float a, float b, float c, float maxR, ref float root)
        {
            // Unlike solveQuadraticEquation, this method does not check for a zero "a", so the
            // division below then gives infinities or NaN and neither bound test passes. The root
            // parameter is left untouched whenever it returns false.
            float discriminant = (b * b) - 4.0f * a * c;

            if (discriminant < 0)
            {
                return false;
            }
                        
            float sqrtd = (float)Math.Sqrt(discriminant);
            float r1 = (-b - sqrtd) / (2 * a);
            float r2 = (-b + sqrtd) / (2 * a);

            // The roots are ordered so that the smaller positive one is preferred; for example
            // roots 3 and 1 with maxR 5 give 1.
            if (r1 > r2)
            {
                float temp = r2;
                r2 = r1;
                r1 = temp;
            }

            // Both bounds are strict, so roots equal to 0 or to maxR are rejected.
            if (r1 > 0 && r1 < maxR)
            {
                root = r1;
                return true;
            }

            if (r2 > 0 && r2 < maxR)
            {
                root = r2;
                return true;
            }           

            return false;
        }

        #endregion


        #region Transformations
        /// <summary>
        /// Translation sits in row 4 (M41 to M43) under XNA's row-vector layout.
        /// </summary>
        public static Vector3 extractPosition(this Matrix transform)
        {
            return new Vector3(transform.M41, transform.M42, transform.M43);
        }
        // The assumed convention is COLUMN MAJOR! This produces matrices for COLUMN VECTORS!!
        // In this convention, the matrix is supposed to look like this:
        // I       T
        // J   =   U
        // K       F
        // 0       P
        // 
        // Where I means Side, J is Up, K is Front and T is translation.
        // This is the same as the calculation by XNA function CreateLookAt, but it's really just
        // a create change of frames matrix. Useful for those cases where you want to put stuff on a place
        // and keep a reference frame moving with them, or they might acquire the frame and use it for what-ever
        // they want to (f.e. Look Up, Track a target, etc)
        //
        // TAKE CARE WITH THE ABOVE MATRIX!! It's actually the inverse of what you need, it has to be inverted again
        // but it's more handy this way :)
        // Most of camera functions use bordering operations (like GetInverseView) to avoid carrying this properties around

        /// <summary>
        /// Builds a view matrix given a point, where the camera is, a front vector where it's looking towards, and an up vector.
        /// In this case, the side vector is calculated as the cross product between the up and front vectors 
        /// </summary>
        /// <returns>Returns a NEW transformation Matrix, to avoid object locality problems, (1)</returns>
        public static Matrix createChangeOfFrame(Vector3 position, Vector3 front, Vector3 up)
        {
            // The side vector is normalised here, but up and front are stored as given, so they
            // must already be unit length and perpendicular if an orthonormal frame is wanted.
            Vector3 side = Vector3.Cross(up, front);
            side.Normalize();

            return new Matrix(side.X, side.Y, side.Z, 0,
                              up.X, up.Y, up.Z, 0,
                              front.X, front.Y, front.Z, 0,
                              position.X, position.Y, position.Z, 1);
        }

        /// <summary>
        /// Builds a view matrix given a point, where the camera is, as well as all 3 of it's vectors 
        /// </summary>
        /// <returns>Returns a NEW transformation Matrix, to avoid object locality problems, (1)</returns>
        public static Matrix createChangeOfFrame(Vector3 position, Vector3 right, Vector3 up, Vector3 front)
        {
            return new Matrix(right.X, right.Y, right.Z, 0,
                              up.X, up.Y, up.Z, 0,
                              front.X, front.Y, front.Z, 0,
                              position.X, position.Y, position.Z, 1);
        }

        public static Matrix getNormalizedChangeOfFrame(Matrix changeOfFrame)
        {
            Vector3 side = new Vector3(changeOfFrame.M11,
                                       changeOfFrame.M12,
                                       changeOfFrame.M13);
            side.Normalize();
            Vector3 up = new Vector3(changeOfFrame.M21,
                                     changeOfFrame.M22,
                                     changeOfFrame.M23);
            up.Normalize();
            Vector3 front = new Vector3(changeOfFrame.M31,
                                     changeOfFrame.M32,
                                     changeOfFrame.M33);
            front.Normalize();
            Vector3 position = new Vector3(changeOfFrame.M41,
                                     changeOfFrame.M42,
                                     changeOfFrame.M43);

            // Each axis is normalised on its own, so the result is not re-orthogonalised; axes
            // that are skewed stay skewed.
            return createChangeOfFrame(position, side, up, front);
        }

        /// <summary>
        /// Given a transform, decompose it according to the COLUMN major convention
        /// The change of frames is assumed to be stand alone or ortogonal, since no normalization will be performed.
        /// 
        /// If non-ortogonal matrices are indeed being used, feel free to normalize them first.
        /// </summary>
        public static void decomposeChangeOfFrame3(Matrix changeOfFrame,
                                                   out Vector3 side, out Vector3 up, out Vector3 front, out Vector3 position)
        {
            side = new Vector3(changeOfFrame.M11, changeOfFrame.M12, changeOfFrame.M13);
            up = new Vector3(changeOfFrame.M21, changeOfFrame.M22, changeOfFrame.M23);
            front = new Vector3(changeOfFrame.M31, changeOfFrame.M32, changeOfFrame.M33);
            position = new Vector3(changeOfFrame.M41, changeOfFrame.M42, changeOfFrame.M43);
        }

        /// <summary>
        /// Given a transform, decompose it according to the COLUMN major convention
        /// The change of frames is assumed to be stand alone or ortogonal, since no normalization will be performed.
        /// 
        /// If non-ortogonal matrices are indeed being used, feel free to normalize them first.
        /// </summary>
        public static void decomposeChangeOfFrame4(Matrix changeOfFrame,
                                           out  Vector4 side, out Vector4 up, out Vector4 front, out Vector4 position)
        {
            side = new Vector4(changeOfFrame.M11, changeOfFrame.M12, changeOfFrame.M13, 0);
            up = new Vector4(changeOfFrame.M21, changeOfFrame.M22, changeOfFrame.M23, 0);
            front = new Vector4(changeOfFrame.M31, changeOfFrame.M32, changeOfFrame.M33, 0);
            // W is 0 for the three axes, which makes them directions, and 1 for the position,
            // which makes it a point, so transforming them treats each correctly.
            position = new Vector4(changeOfFrame.M41, changeOfFrame.M42, changeOfFrame.M43, 1);
        }
        #endregion

        #region Projections

        public static void getClosestPointData(Vector3 origin, Vector3 destiny, Vector3 position, out float t, out float distanceSQ)
        {
            Vector3 d = destiny - origin;

            // Here t is the fraction along origin to destiny; for example origin (0,0,0), destiny
            // (10,0,0) and position (4,3,0) give t = 0.4 and distanceSQ = 9. If origin equals
            // destiny the division is 0 by 0 and t becomes NaN.
            t = Vector3.Dot(d, position - origin) / Vector3.Dot(d, d);

            // Only a projection strictly inside the segment counts; at the endpoints or beyond
            // them the distance is reported as infinity.
            if (t > 0f && t < 1f)
            {
                Vector3 proj = origin + d * t;

                distanceSQ = Vector3.DistanceSquared(proj, position);
            }
            else
            {
                distanceSQ = Single.PositiveInfinity;
            }           
        }

        public static float getClosestPointParameter(Ray ray, Vector3 position)
        {
            // This returns an unclamped parameter along the ray in units of Direction, so for a
            // unit direction it is the signed distance along the ray.
            return Vector3.Dot(ray.Direction, position - ray.Position) / Vector3.Dot(ray.Direction, ray.Direction);
        }

        #endregion

        #region Camera and screen operations

        public static void getScreenCoordinates(
            Vector4 position, 
            Matrix transform, 
            Plane[] frutsum,
            BCCamera camera,
            Vector2 safeZoneMin, Vector2 safeZoneMax,
            
            out Vector2 coordinate, 
            out bool clamped)
        {

            

            // After the perspective divide, X and Y are in the range -1 to 1 and Z is 0 to 1
            // wherever the point lies inside the view volume.
            Vector4 p = Vector4.Transform(position, transform);
            p.X /= p.W;
            p.Y /= p.W;
            p.Z /= p.W;
            // This sets W to 1, or to NaN when W was 0.
            p.W /= p.W;
            
            clamped = false;


            //***
            // The position is outside of the FRUTSUM
            //***
            
            if ((p.X < safeZoneMin.X) ||
                (p.X > safeZoneMax.X) ||
                (p.Y < safeZoneMin.Y) ||
                (p.Y > safeZoneMax.Y) ||
                (p.Z < 0.0f) ||
                (p.Z > 1.0f))
            {
                // The start point is taken 10 units along the look vector; that distance is used
                // as is.
                clamped = true;

                // The Ray starts in the camera position
                Vector3 start = camera.position + camera.look * 10;

                // Casting a ray from the camera to the point. In this case we'd need to be very carefull
                // because for the POINT being to close of the near plane, rays might be generated with invalid directions...
                // therefore we push the ray away a bit from the camera. 
                Ray ray = new Ray();
                ray.Direction.X = position.X - start.X;
                ray.Direction.Y = position.Y - start.Y;
                ray.Direction.Z = position.Z - start.Z;
                ray.Direction.Normalize();
                ray.Position = start;

                float? mag = null;
                Vector3? collisionPoint = null;

                float lowestMag = Single.PositiveInfinity;

                for (int i = 0; i < frutsum.Length; ++i)
                {
                    BCColissionUtil.projectToPlane(frutsum[i], ray, out mag, out collisionPoint);                    

                    // The nearest positive intersection over all planes wins, which is the first
                    // plane the ray crosses on its way to the point.
                    if ((mag.HasValue) && (mag.Value > 0) && (mag.Value < lowestMag))
                    {                        
                        lowestMag = mag.Value;
                        position = new Vector4(collisionPoint.Value, 1);
                    }
                }
                

                // The point is projected again at its clamped hit position; if no plane was hit,
                // position is unchanged and the result matches the first projection.
                p = Vector4.Transform(position, transform);
                p.X /= p.W;
                p.Y /= p.W;
                p.Z /= p.W;
                p.W /= p.W;

            }

            coordinate = new Vector2(p.X, p.Y);
        }

        public static void getSpriteCoordinates(Vector2 safeZoneMin, Vector2 safeZoneMax,
                                                int screenWidth, int screenHeight,
                                                float screenOffset,
                                                ref Vector2 screenCoordinates,
                                                out Vector2 spriteCoordinates)
        {
            if (screenCoordinates.X < safeZoneMin.X)
            {
                screenCoordinates.X = safeZoneMin.X;
            }

            if (screenCoordinates.Y < safeZoneMin.Y)
            {
                screenCoordinates.Y = safeZoneMin.Y;
            }

            if (screenCoordinates.X > safeZoneMax.X)
            {
                screenCoordinates.X = safeZoneMax.X;
            }

            if (screenCoordinates.Y > safeZoneMax.Y)
            {
                screenCoordinates.Y = safeZoneMax.Y;
            }

            // This maps normalised device coordinates to pixels with Y flipped; for example an X
            // of 0 on an 800-wide screen gives 400 - screenOffset, and a Y of 1 gives 0 -
            // screenOffset.
            spriteCoordinates = new Vector2((screenCoordinates.X + 1) / 2 * screenWidth - screenOffset, 
                                            (1.0f - (screenCoordinates.Y + 1) / 2) * screenHeight - screenOffset);
        }





        /// <summary>
        /// Projection objective is to adjust a light so that all the shadows aries are within it's volume
        /// It also computes a Transform that can be used to rotate in order to properly align the shadow map.
        /// </summary>
        private static void getDirectLightProjection(BCCamera camera,
                                                     float zNear, float zFar,
                                                     float offset,
                                                     Vector3 lightDirection,
                                                     float lightBackAmmount,
                                                     float lightFrontAmmount,
                                                     long camUpdateVersion,

                                                     out Matrix lightProjectionTransform,
                                                     out float width,
                                                     out float height,
                                                     out float halfDepth)
        {

            // Of camera up and camera right, the helper axis is the one less aligned with the
            // light, so the cross product below does not degenerate.
            Vector3 axis = camera.up;

            // To find an auxiliar axis from which to calculate our Normal and Tangent, we find if the 
            // Plane is mostly lined with the UP or RIGHT, so that we take the most appropriate.  
            if (Math.Abs(Vector3.Dot(camera.right, lightDirection)) < Math.Abs(Vector3.Dot(axis, lightDirection)))
            {
                axis = camera.right;
            }

            lightDirection.Normalize();

            // Cross product yields a vector PERPENDICULAR to the two given ones
            Vector3 tangent = Vector3.Cross(axis, lightDirection);
            // Crossing again gives a third axis perpendicular to both tangent and light, which
            // completes an orthogonal basis.
            axis = Vector3.Cross(tangent, lightDirection);
            axis.Normalize();
            tangent.Normalize();

            // zNear is only pulled in when that keeps it positive, while zFar is always pushed
            // out.
            if (zNear > offset)
            {
                zNear -= offset;
            }
            
            zFar += offset;

            // Projecting...
            Matrix proj = camera.getViewMatrix(camUpdateVersion) * camera.getProjectionMatrix(camUpdateVersion, zNear, zFar);
            Matrix iProj = Matrix.Invert(proj);

            // AABB in light space
            float minDepth = float.PositiveInfinity;
            float maxDepth = float.NegativeInfinity;

            float minNormal = float.PositiveInfinity;
            float maxNormal = float.NegativeInfinity;

            float minTangent = float.PositiveInfinity;
            float maxTangent = float.NegativeInfinity;            

            // Getting the closest points to every aspect, aka, where would the light start and finish
            // from it's perspective
            Vector3 pPoint = Vector3.Zero;
            Vector4 temporal;

            Ray rayDepth = new Ray(camera.getPosition(), lightDirection);
            Ray rayNormal = new Ray(camera.getPosition(), tangent);
            Ray rayTangent = new Ray(camera.getPosition(), axis);

            // Each camera-frustum corner is unprojected and measured along three light-space rays
            // from the camera, building a light-aligned bounding box. These parameters equal
            // distances only because all three directions are normalised before this point.
            float reason;
            for (int i = 0; i < pSpaceCorners.Length; ++i)
            {
                // Transform into world space
                temporal = Vector4.Transform(pSpaceCorners[i], iProj);
                pPoint.X = temporal.X / temporal.W;
                pPoint.Y = temporal.Y / temporal.W;
                pPoint.Z = temporal.Z / temporal.W;

                // What's the reason of [point] X [projection direction]? 
                // This reason is a fraction of the vector maginitude on its own, which is enough
                // since Dot(L, L) = ||L||^2 = ||L||, because L's magnitude is 1!
                reason = getClosestPointParameter(rayDepth, pPoint);
                if (reason < minDepth)
                {
                    minDepth = reason;
                }

                if (reason > maxDepth)
                {
                    maxDepth = reason;
                }

                reason = getClosestPointParameter(rayNormal, pPoint);
                if (reason < minNormal)
                {
                    minNormal = reason;
                }

                if (reason > maxNormal)
                {
                    maxNormal = reason;
                }

                reason = getClosestPointParameter(rayTangent, pPoint);
                if (reason < minTangent)
                {
                    minTangent = reason;
                }

                if (reason > maxTangent)
                {
                    maxTangent = reason;
                }
            }

            // Adjusting according to the ammount that was passed in as argument
            maxDepth += lightFrontAmmount;
            // The box is extended backwards only by the part of lightBackAmmount that |minDepth|
            // does not already cover; for example a minDepth of -3 with an amount of 5 gives -5.
            minDepth = minDepth - Math.Max(0, lightBackAmmount - Math.Abs(minDepth));



            // New P-Space center is the average of our vectors, added to the initial position on light space (rayDepth.Position)
            Vector3 pCenter = rayDepth.Position +
                              rayDepth.Direction * (minDepth + maxDepth) / 2 +
                              rayNormal.Direction * (minNormal + maxNormal) / 2 +
                              rayTangent.Direction * (minTangent + maxTangent) / 2;

            // Now, the transform is... well, let's just give the inverse of the view
            lightProjectionTransform = createChangeOfFrame(pCenter,
                                                           -lightDirection, -tangent);

            width = maxTangent - minTangent;
            height = maxNormal - minNormal;
            halfDepth = (maxDepth - minDepth) / 2;
        }

        public static void getDirectLightProjection(BCCamera camera,
                                                    float zNear, float zFar,
                                                    float offset,
                                                    Vector3 lightDirection,
                                                    float lightBackAmmount,
                                                    float lightFrontAmmount,
                                                    long camUpdateVersion,
                                                    
                                                    out Matrix projection)
        {
            Matrix lightProjectionTransform;
            float width;
            float height;
            float halfDepth;

            getDirectLightProjection(camera, zNear, zFar, offset, lightDirection,
                                        lightBackAmmount, lightFrontAmmount,
                                        camUpdateVersion,
                                        out lightProjectionTransform,
                                        out width, out height, out halfDepth);

            // The inverted frame acts as the light view, and the orthographic depth is centred on
            // pCenter, from -halfDepth to +halfDepth.
            projection = Matrix.Invert(lightProjectionTransform) *
                                Matrix.CreateOrthographic(width, height, -halfDepth, halfDepth);
                        
        }

        public static void getDirectLightProjection(BCCamera camera,
                                                    float zNear, float zFar,
                                                    float offset,
                                                    Vector3 lightDirection, 
                                                    float lightBackAmmount,
                                                    float lightFrontAmmount,
                                                    long camUpdateVersion,

                                                    out Matrix projection,
                                                    out Vector3 lightProjectionExtent,
                                                    out Matrix lightProjectionTransform)
        {

            float width;
            float height;
            float halfDepth;

            getDirectLightProjection(camera, zNear, zFar, offset, lightDirection,
                                        lightBackAmmount, lightFrontAmmount, 
                                        camUpdateVersion,
                                        out lightProjectionTransform,
                                        out width, out height, out halfDepth);

            // The extent holds half of each size, in the order (half width, half height, half
            // depth).
            lightProjectionExtent = new Vector3(width / 2, height / 2, halfDepth);

            projection = Matrix.Invert(lightProjectionTransform) *
                                Matrix.CreateOrthographic(width, height, -halfDepth, halfDepth);
        }


        public static Matrix getViewMatrix(Vector3 right, Vector3 up, Vector3 look, Vector3 position)
        {
            float cameraTranslationX = -Vector3.Dot(position, right);
            float cameraTranslationY = -Vector3.Dot(position, up);
            // The camera looks down -Z, so look is negated and stored as the third column.
            float cameraTranslationZ = -Vector3.Dot(position, -look);

            Matrix cView = Matrix.Identity;
            cView.M11 = right.X;
            cView.M12 = up.X;
            cView.M13 = -look.X;
            cView.M14 = 0;

            cView.M21 = right.Y;
            cView.M22 = up.Y;
            cView.M23 = -look.Y;
            cView.M24 = 0;

            cView.M31 = right.Z;
            cView.M32 = up.Z;
            cView.M33 = -look.Z;
            cView.M34 = 0;

            cView.M41 = cameraTranslationX;
            cView.M42 = cameraTranslationY;
            cView.M43 = cameraTranslationZ;
            cView.M44 = 1;

            return cView;
        }


        /// <summary>
        /// Extracts six planes from the combined matrix, with frustumPlanes in the order near, far,
        /// left, right, top, bottom; the array must hold at least 6 entries. Normal signs follow
        /// the combinations written below.
        /// </summary>
        public static void calculateFrustum(Matrix M,
                                            Plane[] frustumPlanes)
        {
            // NEAR
            frustumPlanes[0].Normal.X = -M.M13;
            frustumPlanes[0].Normal.Y = -M.M23;
            frustumPlanes[0].Normal.Z = -M.M33;
            frustumPlanes[0].D = -M.M43;
            frustumPlanes[0].Normalize();

            // FAR
            frustumPlanes[1].Normal.X = M.M13 - M.M14;
            frustumPlanes[1].Normal.Y = M.M23 - M.M24;
            frustumPlanes[1].Normal.Z = M.M33 - M.M34;
            frustumPlanes[1].D = M.M43 - M.M44;
            frustumPlanes[1].Normalize();

            // LEFT
            frustumPlanes[2].Normal.X = M.M11 - M.M14;
            frustumPlanes[2].Normal.Y = M.M21 - M.M24;
            frustumPlanes[2].Normal.Z = M.M31 - M.M34;
            frustumPlanes[2].D = M.M41 - M.M44;
            frustumPlanes[2].Normalize();

            // RIGHT
            frustumPlanes[3].Normal.X = -M.M14 - M.M11;
            frustumPlanes[3].Normal.Y = -M.M24 - M.M21;
            frustumPlanes[3].Normal.Z = -M.M34 - M.M31;
            frustumPlanes[3].D = -M.M44 - M.M41;
            frustumPlanes[3].Normalize();

            // TOP
            frustumPlanes[4].Normal.X = -M.M14 - M.M12;
            frustumPlanes[4].Normal.Y = -M.M24 - M.M22;
            frustumPlanes[4].Normal.Z = -M.M34 - M.M32;
            frustumPlanes[4].D = -M.M44 - M.M42;
            frustumPlanes[4].Normalize();

            // BOTTOM
            frustumPlanes[5].Normal.X = M.M12 - M.M14;
            frustumPlanes[5].Normal.Y = M.M22 - M.M24;
            frustumPlanes[5].Normal.Z = M.M32 - M.M34;
            frustumPlanes[5].D = M.M42 - M.M44;
            frustumPlanes[5].Normalize();
        }

        #endregion

        public static Vector3[] getCircleBatch(Vector3 center, float radius, int segments)
        {
            // Each segment stores two endpoints for a line list, all placed on the Y = 0 plane;
            // center.Y is ignored.
            Vector3[] results = new Vector3[segments * 2];
            
            float arc;
            for (int i = 0; i < segments; ++i)
            {
                // The angle step is divided by segments, so the last segment ends where the first
                // starts and the circle closes.
                arc = ((float)i / (float)(segments)) * MathHelper.TwoPi;
                results[i*2] = new Vector3(center.X + (float)Math.Cos(arc) * radius, 0, center.Z + (float)Math.Sin(arc) * radius);

                arc = ((float)(i + 1) / (float)(segments)) * MathHelper.TwoPi;
                results[i*2 + 1] = new Vector3(center.X + (float)Math.Cos(arc) * radius, 0, center.Z + (float)Math.Sin(arc) * radius);

                results[i*2].Y = 0;
                results[i*2+1].Y = 0;
            }

            return results;
        }
    }
}
