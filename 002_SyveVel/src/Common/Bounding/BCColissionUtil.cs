using System;
using Microsoft.Xna.Framework;

namespace SyveVel.Common.Bounding {
	/// <summary>
	/// Static collision helpers. Box tests work in coordinates where the box center is the origin.
	/// </summary>
	public class BCColissionUtil {

		public const byte CIRCLE_BOX_NOTHING = 0;
		public const byte CIRCLE_BOX_INITIAL = 1;
		public const byte CIRCLE_BOX_FINAL = 2;
		/// <summary>
		/// The values are bit flags and are OR'ed together; TRANSIT is set whenever INITIAL or
		/// FINAL is.
		/// </summary>
		public const byte CIRCLE_BOX_TRANSIT = 1 << 2;

		/// <summary>
		/// The box extends from -halfWidth to +halfWidth on X and from -halfHeight to +halfHeight
		/// on Y. Touching an edge is not an intersection.
		/// </summary>
		public static bool segmentVsCenteredAABBIntersection(Vector2 segmentStart, Vector2 segmentEnd, float halfWidth, float halfHeight) {
			if(
			SegmentVsSegment1DIntersection(segmentStart.X, segmentEnd.X, -halfWidth, halfWidth)
			&& SegmentVsSegment1DIntersection(segmentStart.Y, segmentEnd.Y, -halfHeight, halfHeight)) {
				return true;
			}
			return false;
		}

		/** This is strict in the case touching the line. It should work good
		 * We use this for tile based colissions, where touching the line means no colission
		 */
		public static bool SegmentVsSegment1DIntersection(float s1Start, float s1End, float s2Start, float s2End) {
			// Open-interval overlap test. For example, [0,2] against [2,4] gives false because
			// they only touch, while [0,2] against [0,3] or against [0,2] overlaps.
			float swp;
			if (s1Start > s1End) {swp = s1Start; s1Start = s1End; s1End = swp;}
			if (s2Start > s2End) {swp = s2Start; s2Start = s2End; s2End = swp;}

			if ( (s1Start <= s2Start && s1End > s2Start)
				|| (s1Start < s2End && s1End >= s2End)
				|| (s1Start > s2Start && s1End < s2End)) {
				return true;
			}

			return false;
		}


		/**
		 * Use this to test segment intersection. No assumptions on the ray length.
		 * The rays are represented by the form: p1+t*d1 where t has the range of
		 * actual floats.
		 * 
		 * The intersection values are:
		 * t1 for This Object Ray   p1+t1*d1
		 * t2 for The Argument Ray  p2+t2*d2
		 **/
		public static bool rayToRayIntersection(
		Vector2 p1, Vector2 d1, Vector2 p2, Vector2 d2,
		out float t1, out float t2
		) {
			// The helper divides by the first ray's X direction, so whichever ray has a nonzero X
			// is passed first. If both rays are vertical, the result is false even when they
			// overlap.
			if(d1.X != 0) {
				if(!rayToRayIntersectionImpl(p1, d1, p2, d2, out t2)) {
					t1 = 0;
					return false;
				}

				// Recover t1 from the X coordinate of the meeting point, using the t2 just solved.
				t1 = ((p2.X + d2.X*t2) - p1.X)/d1.X;
				return true;
			} else if(d2.X != 0) {
				if(!rayToRayIntersectionImpl(p2, d2, p1, d1, out t1)) {
					t2 = 0;
					return false;
				}

				t2 = ((p1.X + d1.X*t1) - p2.X)/d2.X;
				return true;
			} else {
				// d1.X == 0 and d2.X == 0
				t1 = t2 = 0;
				return false;
			}
		}

		private static bool rayToRayIntersectionImpl(
		Vector2 p1, Vector2 d1, Vector2 p2, Vector2 d2,
		out float t2
		) {
			// Caller guarantees d1.X != 0. m is the slope of ray 1. A zero d means the rays are
			// parallel or collinear, and that gives no single answer.
			float m = d1.Y/d1.X;
			float d = m * d2.X - d2.Y;
			if(d == 0) {
				t2 = 0;
				return false;
			}

			t2 = ((p2.Y - p1.Y) + m*(p1.X - p2.X))/d;
			return true;
		}

	public static bool circleRayIntersection(
		Vector2 circleCenter, float circleRadius,
		Vector2 raySource, Vector2 rayDirection,
		out Vector2 firstIntersection, out Vector2 secondIntersection
	) {
		// Work relative to the circle center. A, B and C then come from |raySource +
		// t*rayDirection|^2 = r^2.
		raySource -= circleCenter;

		float A = rayDirection.X*rayDirection.X + rayDirection.Y*rayDirection.Y;
		float B = 2*(rayDirection.X*raySource.X + rayDirection.Y*raySource.Y);
		float C = raySource.X*raySource.X + raySource.Y*raySource.Y - circleRadius*circleRadius;

		float t1 = 0, t2 = 0;
		// If there are no real roots, the ray's line misses the circle. Both t values are
		// parameters along the whole line, so they can be negative.
		if(!BCMathUtil.solveQuadraticEquation(A, B, C, out t1, out t2)) {
			firstIntersection = Vector2.Zero;
			secondIntersection = Vector2.Zero;
			return false;
		}

		// Add circleCenter back so the returned points are in the caller's coordinates.
		firstIntersection = circleCenter + raySource + rayDirection*t1;
		secondIntersection = circleCenter + raySource + rayDirection*t2;
		return true;
	}

	/**
	 * We assume that the circle and rect slightly intersect.
	 * 
	 * This should be considered the static "can't avoid" intersection test.
	 * Complexity is dependant on BCMathUtil.solveQuadraticEquation
	 */
	public static bool circleBoxIntersection(
		Vector2 circleCenter, float circleRadius,
		Vector2 AABB_Center, float AABB_Width, float AABB_Height,
		out Vector2 tangentCircleCenter
	) {
		// A circle centered on the box gives a zero direction, so nudge it to keep the rays
		// defined.
		if(Vector2.DistanceSquared(AABB_Center, circleCenter) < BCMathUtil.EPSILON) {
			circleCenter.Y += BCMathUtil.EPSILON;
		}

		float AABB_HalfWidth = AABB_Width/2;
		float AABB_HalfHeight = AABB_Height/2;

		// transform to axis (AABB_Center is origin)
		circleCenter.X -= AABB_Center.X;
		circleCenter.Y -= AABB_Center.Y;

		// let us assume temporarily that circleCenter is to origin
		Vector2 circleTangentDirection = -circleCenter;
		// Scale the direction by the box size before the reflections. Comparing X and Y afterwards
		// then measures which face the center-to-circle line reaches first.
		circleTangentDirection.X /= AABB_Width;
		circleTangentDirection.Y /= AABB_Height;

		// reflect on eigenvectors
		bool reflectOnX = false;
		// Mirror into the first quadrant and, if needed, swap the axes so the ray always exits
		// through the top face. Each reflection is undone in reverse order at the end.
		if(circleCenter.X < 0) {
			reflectOnX = true;
			circleTangentDirection.X = -circleTangentDirection.X;
			circleCenter.X = -circleCenter.X;
		}

		bool reflectOnY = false;
		if(circleCenter.Y < 0) {
			reflectOnY = true;
			circleTangentDirection.Y = -circleTangentDirection.Y;
			circleCenter.Y = -circleCenter.Y;
		}

		bool reflectedOnXY = false;
		if(circleTangentDirection.X < circleTangentDirection.Y) {
			reflectedOnXY = true;

			float t_swp = circleTangentDirection.X;
			circleTangentDirection.X = circleTangentDirection.Y;
			circleTangentDirection.Y = t_swp;

			t_swp = circleCenter.X;
			circleCenter.X = circleCenter.Y;
			circleCenter.Y = t_swp;

			t_swp = AABB_Width;
			AABB_Width = AABB_Height;
			AABB_Height = t_swp;

			t_swp = AABB_HalfWidth;
			AABB_HalfWidth = AABB_HalfHeight;
			AABB_HalfHeight = t_swp;
		}

		circleTangentDirection.X *= AABB_Width;
		circleTangentDirection.Y *= AABB_Height;

		Vector2 edge1s = Vector2.Zero; // AABB_Center == Vector2.Zero
		edge1s.X += AABB_HalfWidth;
		edge1s.Y += AABB_HalfHeight;

		// The top face runs from the (+halfW, +halfH) corner toward -X. This only holds while the
		// box is at the origin.
		Vector2 edge1d = new Vector2(-1, 0); //We cannot change this as long as we bring it to AABB_Center==zero

		float outT1, outT2;
		if(!rayToRayIntersection(Vector2.Zero, circleTangentDirection,
		edge1s, edge1d,
		out outT1, out outT2)) {
			tangentCircleCenter = Vector2.Zero;
			return false;
		}

		Vector2 firstIntersection = circleTangentDirection*outT1;

		// Now we calculate the other intersection (at distance circleRadius from origin to AABB_Center)
		Vector2 edge2s = circleCenter;
		// Point on the circle nearest the top face. The ray cast back from it finds where the
		// circle would first touch that face.
		edge2s.Y -= circleRadius;

		if(!rayToRayIntersection(edge2s, -circleTangentDirection,
		edge1s, edge1d,
		out outT1, out outT2)) {
			tangentCircleCenter = Vector2.Zero;
			return false;
		}

		Vector2 secondIntersection = edge2s - circleTangentDirection*outT1;

		// If the second intersection edge is closer than the size of the box, favor it.

		if(secondIntersection.X < AABB_HalfWidth) {
			tangentCircleCenter = secondIntersection;
			tangentCircleCenter.Y += circleRadius;
		} else {
			// perform the pure circle-ray instersection
			Vector2 circleRaySource = circleCenter;
			circleRaySource.X += (AABB_HalfWidth - firstIntersection.X);

			Vector2 circleRayIntersection1, circleRayIntersection2;

			if(!circleRayIntersection(circleCenter, circleRadius,
			circleRaySource, circleTangentDirection,
			out circleRayIntersection1, out circleRayIntersection2)) {
				tangentCircleCenter = Vector2.Zero;
				return false;
			}

			if(circleRayIntersection1.X > circleRayIntersection2.X) {
				circleRayIntersection1.X = circleRayIntersection2.X;
				circleRayIntersection1.Y = circleRayIntersection2.Y;
			}

			tangentCircleCenter = new Vector2(
					AABB_HalfWidth + (circleCenter.X - circleRayIntersection1.X),
					AABB_HalfHeight + (circleCenter.Y - circleRayIntersection1.Y)
				);
		}

		// reflect
		if(reflectedOnXY) {
			float t_swp = tangentCircleCenter.X;
			tangentCircleCenter.X = tangentCircleCenter.Y;
			tangentCircleCenter.Y = t_swp;
		}

		if(reflectOnX) {
			tangentCircleCenter.X = -tangentCircleCenter.X;
		}

		if(reflectOnY) {
			tangentCircleCenter.Y = -tangentCircleCenter.Y;
		}

		// True when the circle's center lies no farther from the box center than the tangent
		// position, which means it overlaps. The tangent center is returned in world coordinates
		// in both cases.
		if(circleCenter.LengthSquared() <= tangentCircleCenter.LengthSquared()) {
			tangentCircleCenter += AABB_Center;
			return true;
		} else {
			tangentCircleCenter += AABB_Center;
			return false;
		}
	}

	/**
	 * @returns: the CIRCLE_BOX_* flags of the intersection
	 * this is sweeping
	 */
	public static byte circleBoxIntersection(
		Vector2 circleCenter, float circleRadius,
		Vector2 AABB_Center, float AABB_Width, float AABB_Height,
		Vector2 velocity
	) {
		// Swept test: check the start position, then the end position, then tunneling in between.
		byte intersection = CIRCLE_BOX_NOTHING;
		Vector2 tempVec = Vector2.Zero;

		// check for start intersection
		if(circleBoxIntersection(
		circleCenter, circleRadius,
		AABB_Center, AABB_Width, AABB_Height,
		out tempVec)) {
			intersection |= (CIRCLE_BOX_INITIAL | CIRCLE_BOX_TRANSIT);
		}

		if(circleBoxIntersection(
		circleCenter + velocity, circleRadius,
		AABB_Center, AABB_Width, AABB_Height,
		out tempVec)) {
			intersection |= (CIRCLE_BOX_FINAL | CIRCLE_BOX_TRANSIT);
		}

		// Tunneling is only tested when neither end position overlaps.
		if(intersection != CIRCLE_BOX_NOTHING) {
			return intersection;
		}

		float AABB_HalfWidth = AABB_Width/2;
		float AABB_HalfHeight = AABB_Height/2;

		circleCenter.X -= AABB_Center.X;
		circleCenter.Y -= AABB_Center.Y;

		// The perpendicular to the velocity gives the two sides of the swept circle, which are
		// used as the ray starts for the tunneling test.
		Vector2 circleRayDirection = new Vector2(velocity.Y, -velocity.X);
		Vector2 circleAABBIntersection1, circleAABBIntersection2;
		if (!circleRayIntersection(circleCenter, circleRadius, circleCenter, circleRayDirection, out circleAABBIntersection1, out circleAABBIntersection2)) {
			return CIRCLE_BOX_NOTHING;
		}
		
		// test for tunneling
		Vector2 edgeSource;
		Vector2 edgeDirection0 = new Vector2(0, 1);
		Vector2 edgeSource1;
		Vector2 edgeDirection1 = new Vector2(1, 0);
		// Choose the vertical and horizontal faces that the motion approaches first.
		if(velocity.X > 0) {
			edgeSource = new Vector2(-AABB_HalfWidth, AABB_HalfHeight);
		} else {
			edgeSource = new Vector2(AABB_HalfWidth, AABB_HalfHeight);
		}

		if(velocity.Y > 0) {
			edgeSource1 = new Vector2(AABB_HalfWidth, -AABB_HalfHeight);
		} else {
			edgeSource1 = new Vector2(AABB_HalfWidth, AABB_HalfHeight);
		}

		if(testEdge(edgeSource, edgeDirection0, velocity, circleAABBIntersection1, AABB_HalfWidth, AABB_HalfHeight)) {
			return CIRCLE_BOX_TRANSIT;
		}

		if(testEdge(edgeSource, edgeDirection0, velocity, circleAABBIntersection2, AABB_HalfWidth, AABB_HalfHeight)) {
			return CIRCLE_BOX_TRANSIT;
		}

		if(testEdge(edgeSource1, edgeDirection1, velocity, circleAABBIntersection1, AABB_HalfWidth, AABB_HalfHeight)) {
			return CIRCLE_BOX_TRANSIT;
		}

		if(testEdge(edgeSource1, edgeDirection1, velocity, circleAABBIntersection2, AABB_HalfWidth, AABB_HalfHeight)) {
			return CIRCLE_BOX_TRANSIT;
		}

		return CIRCLE_BOX_NOTHING;
	}

	private static bool testEdge(Vector2 edgeSource, Vector2 edgeDirection, Vector2 velocity, Vector2 start, float AABB_HalfWidth, float AABB_HalfHeight) {
		float otherToEdgeIntersectionTime;
		float edgeToOtherIntersectionTime;

		if(!rayToRayIntersection(
		edgeSource, edgeDirection,
		start, velocity,
		out otherToEdgeIntersectionTime, out edgeToOtherIntersectionTime)) {
			return false;
		}

		// The circle's side point must reach the edge within this frame's movement, that is, with
		// t in [0, 1] of the velocity.
		if(edgeToOtherIntersectionTime < 0 || edgeToOtherIntersectionTime > 1.0f) {
			return false;
		}

		Vector2 finalPosition = edgeSource + edgeDirection*otherToEdgeIntersectionTime;
		
		// EPSILON widens the box so that hits exactly on a corner still count.
		if(finalPosition.X > -AABB_HalfWidth - BCMathUtil.EPSILON && finalPosition.X < AABB_HalfWidth + BCMathUtil.EPSILON
		&& finalPosition.Y > -AABB_HalfHeight - BCMathUtil.EPSILON && finalPosition.Y < AABB_HalfHeight + BCMathUtil.EPSILON
		) {
			return true;
		}

		return false;
	}

	public static void projectToPlane(Plane plane, Ray r, out float? distance, out Vector3? p) {
		// Ray.Intersects returns null when the ray is parallel to the plane or points away from
		// it.
		distance = r.Intersects(plane);
		if(distance.HasValue) {
			p = r.Position + r.Direction*distance.Value;
		} else {
			p = null;
		}
	}

}

}
