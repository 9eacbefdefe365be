using System;
using System.Linq;
using SyveVel.Util.Obstacle;
using Microsoft.Xna.Framework;
using SyveVel.Common.Bounding;

namespace SyveVel.AI.SteeringBehaviors.Util
{
	/// <summary>
	/// Geometry helpers for moving around an obstacle's perimeter, projected to the XZ plane, with
	/// Z mapped to Y.
	/// </summary>
	public class BCCircumventionHelper
	{
		/// <summary>
		/// Finds the perimeter point hit by the ray from toTest to the obstacle centre, or else the
		/// nearest segment start.
		/// </summary>
		public static void getClosestPointInPerimeter(Vector2 toTest, BCObstacle hidingObstacle, out int segment, out float tValue)
		{
			segment = 0;
			tValue = 0;
			Vector2 a = Vector2.Zero;
			Vector2 b = Vector2.Zero;
			float colissionPoint = 0.0f;

			//position along the segment of the collision point
			float segmentT;

			//the shortest distance found so far between the object and a point on the obstacle's perimeter
			float closestSoFar = float.PositiveInfinity;

			//ray from object's position to the obstacle
			Vector2 toCheck = Vector2.Zero;
			toCheck.X = hidingObstacle.transform.M41;
			toCheck.Y = hidingObstacle.transform.M43;
			// The obstacle centre is the translation row of its transform, taking X and Z.
			toCheck -= toTest;
			toCheck.Normalize();

			for (int x = 0; x < hidingObstacle.perimeter.Length; x++)
			{
				a.X = hidingObstacle.perimeter[x].a.X;
				a.Y = hidingObstacle.perimeter[x].a.Z;
				b.X = hidingObstacle.perimeter[x].b.X;
				b.Y = hidingObstacle.perimeter[x].b.Z;
				b.X -= hidingObstacle.perimeter[x].a.X;
				// b becomes the segment direction rather than its end point, as the ray test
				// expects.
				b.Y -= hidingObstacle.perimeter[x].a.Z;
					
				//see if target intersects with the checking ray to the hiding obstacle
				if (BCColissionUtil.rayToRayIntersection(toTest, toCheck, a, b, out colissionPoint, out segmentT))
				{
					// Hits exactly on segment end points are rejected because of the strict
					// bounds.
					if (segmentT > 0 && segmentT < 1 && colissionPoint < closestSoFar)
					{
						closestSoFar = colissionPoint;
						tValue = segmentT;
						segment = x;
					}
				}
			}

			//if the ray from the object to the hiding obstacle doesnt intersect the perimeter
			//just find the closest point on the perimeter and use that point
			if (float.IsPositiveInfinity(closestSoFar))
			{
				for (int x = 0; x < hidingObstacle.perimeter.Length; x++)
				{
					a.X = hidingObstacle.perimeter[x].a.X;
					a.Y = hidingObstacle.perimeter[x].a.Z;

					// The fallback compares squared distances and only considers segment start
					// points, so tValue is always 0 here.
					if (Vector2.DistanceSquared(toTest, a) < closestSoFar)
					{
						closestSoFar = Vector2.DistanceSquared(toTest, a);
						segment = x;
						tValue = 0.0f;
					}
				}
			}
		}

		/// <summary>
		/// Returns the next perimeter corner to seek when travelling from the start point to the
		/// end point along the shorter way around.
		/// </summary>
		public static Vector2 getSeekTarget(BCObstacle obstacle, int startingSegment, float startingT, int endingSegment, float endingT, float minSeekDistance)
		{
			Vector2 temp = Vector2.Zero;
			Vector3 endingPosition;
			Vector3 startingPosition;
			endingPosition = obstacle.perimeter[endingSegment].a + (obstacle.perimeter[endingSegment].b - obstacle.perimeter[endingSegment].a) * endingT;

			//if this condition is true, the best perimeter position to move towards will be the target
			if (endingSegment == startingSegment)
			{
				temp.X = endingPosition.X;
				temp.Y = endingPosition.Z;

				return temp;
			}

			//get the starting position of the object and the ending perimeter position
			startingPosition = obstacle.perimeter[startingSegment].a + (obstacle.perimeter[startingSegment].b - obstacle.perimeter[startingSegment].a) * startingT;

			//use clock-wise or counter-clock-wise traversal between the starting and ending perimter position to get the best target to move towards
			//get the sum of the clock traversal length from start to end positions
			float clockWiseSum = Vector3.Distance(startingPosition, obstacle.perimeter[startingSegment].b) + Vector3.Distance(obstacle.perimeter[endingSegment].a, endingPosition);
			// Walks forward from the starting segment, wrapping around, until it reaches the
			// ending segment; the perimeter length bounds the loop.
			for (int x = obstacle.perimeter.Length, y = startingSegment; x > 0; x--)
			{
				if (y == endingSegment)
					break;

				clockWiseSum += Vector3.Distance(obstacle.perimeter[y].a, obstacle.perimeter[y].b);

				y++;
				if (y == obstacle.perimeter.Length)
					y = 0;
			}

			//get the sum of the ccw traversal length from start to end positions
			float ccwSum = Vector3.Distance(startingPosition, obstacle.perimeter[startingSegment].a) + Vector3.Distance(obstacle.perimeter[endingSegment].b, endingPosition);
			// The same walk run backward for the counter-clockwise direction.
			for (int x = obstacle.perimeter.Length, y = startingSegment; x > 0; x--)
			{
				if (y == endingSegment)
					break;

				ccwSum += Vector3.Distance(obstacle.perimeter[y].a, obstacle.perimeter[y].b);

				y--;
				if (y == -1)
					y = obstacle.perimeter.Length - 1;
			}

			//path with the least amount of travel is the path we will take
			if (clockWiseSum < ccwSum)
			{
				// When already within minSeekDistance of the corner, the target moves on to the
				// following corner, or to the end point on its segment, so the agent does not stall.
				if (Vector3.DistanceSquared(startingPosition, obstacle.perimeter[startingSegment].b) < minSeekDistance * minSeekDistance)
				{
					startingSegment += 1;
					if (startingSegment == obstacle.perimeter.Length)
						startingSegment = 0;
					if (startingSegment == endingSegment)
						return new Vector2(endingPosition.X, endingPosition.Z);
				}

				temp.X = obstacle.perimeter[startingSegment].b.X;
				temp.Y = obstacle.perimeter[startingSegment].b.Z;
				return temp;
			}
			else
			{
				if (Vector3.DistanceSquared(startingPosition, obstacle.perimeter[startingSegment].a) < minSeekDistance * minSeekDistance)
				{
					startingSegment -= 1;
					if (startingSegment == -1)
						startingSegment = obstacle.perimeter.Length - 1;
					if (startingSegment == endingSegment)
						return new Vector2(endingPosition.X, endingPosition.Z);
				}

				temp.X = obstacle.perimeter[startingSegment].a.X;
				temp.Y = obstacle.perimeter[startingSegment].a.Z;
				return temp;
			}
		}

		/// <summary>
		/// True if the ray crosses any perimeter segment strictly between its end points.
		/// </summary>
		public static bool intersects(Vector2 position, Vector2 direction, BCObstacle hidingObstacle)
		{
			Vector2 a = Vector2.Zero;
			Vector2 b = Vector2.Zero;
			float colissionPoint = 0;
			float segmentT = 0;
			for (int x = 0; x < hidingObstacle.perimeter.Length; x++)
			{
				a.X = hidingObstacle.perimeter[x].a.X;
				a.Y = hidingObstacle.perimeter[x].a.Z;
				b.X = hidingObstacle.perimeter[x].b.X - hidingObstacle.perimeter[x].a.X;
				b.Y = hidingObstacle.perimeter[x].b.Z - hidingObstacle.perimeter[x].a.Z;

				if (BCColissionUtil.rayToRayIntersection(position, direction, a, b, out colissionPoint, out segmentT) && segmentT > 0 && segmentT < 1)
					return true;
            }

			return false;
		}

		/// <summary>
		/// Returns the crossing with the smallest ray parameter; intersects is false when there is
		/// none.
		/// </summary>
		public static void getCloestIntersection(Vector2 position, Vector2 direction, BCObstacle hidingObstacle, out bool intersects, out int segment, out float segmentT)
		{
			Vector2 a = Vector2.Zero;
			Vector2 b = Vector2.Zero;
			float colissionPoint = 0;
			segment = 0;
			segmentT = 0;
			float currentT;
			float closest = float.PositiveInfinity;
			intersects = false;
			for (int x = 0; x < hidingObstacle.perimeter.Length; x++)
			{
				a.X = hidingObstacle.perimeter[x].a.X;
				a.Y = hidingObstacle.perimeter[x].a.Z;
				b.X = hidingObstacle.perimeter[x].b.X - hidingObstacle.perimeter[x].a.X;
				b.Y = hidingObstacle.perimeter[x].b.Z - hidingObstacle.perimeter[x].a.Z;

				if (BCColissionUtil.rayToRayIntersection(position, direction, a, b, out colissionPoint, out currentT) && currentT > 0 && currentT < 1 && colissionPoint < closest)
				{
					closest = colissionPoint;
					segmentT = currentT;
					segment = x;
					intersects = true;
                }
			}
		}

		/// <summary>
		/// Returns the crossing with the largest ray parameter.
		/// </summary>
		public static void getFarthestIntersection(Vector2 position, Vector2 direction, BCObstacle hidingObstacle, out bool intersects, out int segment, out float segmentT)
		{
			Vector2 a = Vector2.Zero;
			Vector2 b = Vector2.Zero;
			float colissionPoint = 0;
			segment = 0;
			segmentT = 0;
			float currentT;
			float farthest = float.NegativeInfinity;
			intersects = false;
			for (int x = 0; x < hidingObstacle.perimeter.Length; x++)
			{
				a.X = hidingObstacle.perimeter[x].a.X;
				a.Y = hidingObstacle.perimeter[x].a.Z;
				b.X = hidingObstacle.perimeter[x].b.X - hidingObstacle.perimeter[x].a.X;
				b.Y = hidingObstacle.perimeter[x].b.Z - hidingObstacle.perimeter[x].a.Z;

				if (BCColissionUtil.rayToRayIntersection(position, direction, a, b, out colissionPoint, out currentT) && currentT > 0 && currentT < 1 && colissionPoint > farthest)
				{
					farthest = colissionPoint;
					segmentT = currentT;
					segment = x;
					intersects = true;
				}
			}
		}
	}
}
