/*
 * Steers an agent into cover behind an obstacle, relative to a seeker. While the agent is farther
 * than minSeekDistance from the nearest point on the obstacle's perimeter, it seeks that point
 * directly. Once there, it picks whichever side of the obstacle, as seen from the seeker, lies
 * nearer to the agent. If shooting is set, the goal is the exposed edge of that side; otherwise,
 * it is the hidden far side behind an aiming spot. The agent is then steered along the perimeter
 * toward the goal by a second seek behavior.
 */
#region using directives

using System;
using Microsoft.Xna.Framework;
using SyveVel.Util.Obstacle;
using SyveVel.Common;
using SyveVel.AI.SteeringBehaviors.Util;
using SyveVel.AI.SkirmishSpace;
using SyveVel.Debug;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace SyveVel.AI.SteeringBehaviors
{
	public class BCBehaviorCover2D : BCSteeringBehavior, BCTargetResolver
	{
		#region Fields

		public BCObstacle obstacle;

		public BCSkirmishAgent seeker;

		private float minSeekDistance;

		private float minSeekDistanceSQ;

		/// <summary>
		/// Seek used while the agent is still approaching the obstacle. Its max force is
		/// behaviorMaxForce scaled by seekTargetForceModulator.
		/// </summary>
		private BCBehaviorSeek2D seekTarget;

		/// <summary>
		/// Seek used to move around the perimeter once the agent is near the obstacle.
		/// </summary>
		private BCBehaviorSeek2D seekPerimeter;

		public bool shooting;

		private Vector2 desiredPosition;

		private Vector2 startingPos;

		/// <summary>
		/// Only drawForce reads this ray.
		/// </summary>
		private Ray fromSeeker;
		#endregion

		#region "constructors"
		public BCBehaviorCover2D( BCSkirmishAgent agent, float behaviorMaxForce, BCObstacle hidingObstacle,
			BCSkirmishAgent seeker, float minSeekDistance, float seekTargetForceModulator, 
			float seekPerimeterForceModulator)
			: base(agent, behaviorMaxForce)
		{
			this.obstacle = hidingObstacle;
			this.seeker = seeker;

			this.minSeekDistance = minSeekDistance;
			// Kept squared so distances can be compared with DistanceSquared.
			minSeekDistanceSQ = minSeekDistance * minSeekDistance;

			seekTarget = new BCBehaviorSeek2D(agent, 
				behaviorMaxForce * seekTargetForceModulator, Vector2.Zero);

			seekPerimeter = new BCBehaviorSeek2D(agent,
				behaviorMaxForce * seekPerimeterForceModulator, Vector2.Zero);
		}
		#endregion

		#region implementation of BCTargetResolver
		public Vector2 getTarget()
		{
			// Returns the last approach point. It does not change while the agent stays within
			// minSeekDistance.
			return seekTarget.targetPos;
		}
		#endregion

		#region Implementation of BCSteeringBehavior
		protected override void getSteeringForceImpl(out Vector3 steeringForce, 
			out bool isForceAuxiliary)
		{
			isForceAuxiliary = false;

			// If there is no seeker or no obstacle, the behavior produces no force.
			if (seeker == null || obstacle == null)
			{
				steeringForce = Vector3.Zero;
				return;
			}

			int perimeterPos;
			float parameterPos;

			// find the closest point of the obstacle
			BCCircumventionHelper.getClosestPointInPerimeter(agent.getPosition2D(),
				obstacle, out perimeterPos, out parameterPos);
			
			startingPos = Vector2.Zero;
			// Interpolates along the segment, using Z as the 2D Y. Example: a = (0, 0), b = (4, 2)
			// and parameter 0.5 give (2, 1).
			startingPos.X = obstacle.perimeter[perimeterPos].a.X +
				(obstacle.perimeter[perimeterPos].b.X - obstacle.perimeter[perimeterPos].a.X) * parameterPos;
			startingPos.Y = obstacle.perimeter[perimeterPos].a.Z +
				(obstacle.perimeter[perimeterPos].b.Z - obstacle.perimeter[perimeterPos].a.Z) * parameterPos;

			// obstacle has not yet been secured
			if (Vector2.DistanceSquared(agent.getPosition2D(), startingPos) > minSeekDistanceSQ)
			{
				// The agent is too far away, so it heads straight for the nearest perimeter point.
				seekTarget.targetPos = startingPos;
				seekTarget.getSteeringForce(out steeringForce, out isForceAuxiliary);
				return;
			}

			// find the direction away from the obstacle
			Vector2 awayDir = new Vector2(-(obstacle.transform.M43 - seeker.getPosition2D().Y),
				(obstacle.transform.M41 - seeker.getPosition2D().X));

			Vector2 closestPoint = Vector2.Zero;
			int perimeterIndex = 0;
			float parameter = 0;

			// find the point on the perimeter to go to before aiming from 
			// hidden position
			Vector2 closestFront = Vector2.Zero;
			Vector2 closestBack = Vector2.Zero;
			float minForwardDist = float.PositiveInfinity;
			float maxForwardDist = float.NegativeInfinity;
			// awayDir is the seeker-to-center vector turned 90 degrees. Projecting each segment
			// start point onto it, relative to the center, ranks the points across the seeker's
			// line of sight. The smallest projection is taken as the front side and the largest as
			// the back side.
			Vector2 center = new Vector2(obstacle.transform.M41, obstacle.transform.M43);
			int frontPerimeterIndex = 0, backPerimeterIndex = 0;

			Vector2 curPerimeterPos = Vector2.Zero;
			float curPerimeterDist;
			for (int i = 0; i < obstacle.perimeter.Length; i++)
			{
				curPerimeterPos.X = obstacle.perimeter[i].a.X;
				curPerimeterPos.Y = obstacle.perimeter[i].a.Z;
				curPerimeterDist = (curPerimeterPos.X - center.X) * awayDir.X
					+ (curPerimeterPos.Y - center.Y) * awayDir.Y;

				if (curPerimeterDist < minForwardDist) 
				{
					minForwardDist = curPerimeterDist;
					closestFront = curPerimeterPos;
					frontPerimeterIndex = i;
				}

				if (curPerimeterDist > maxForwardDist)
				{
					maxForwardDist = curPerimeterDist;
					closestBack = curPerimeterPos;
					backPerimeterIndex = i;
				}	
			}

			// decide whether front or back closest to agent;
			bool isFront = true;
			if (Vector2.DistanceSquared(agent.getPosition2D(), closestFront) < 
				Vector2.DistanceSquared(agent.getPosition2D(), closestBack))
			{
				closestPoint = closestFront;
				perimeterIndex = frontPerimeterIndex;
			}
			else
			{
				isFront = false;

				closestPoint = closestBack;
				perimeterIndex = backPerimeterIndex;
			}

			if (shooting)
			{
				// get the direction from the seeker to the target reference
				Vector2 fromSeekerDir = Vector2.Zero;
				awayDir.Normalize();					
				if (isFront)
				{
                    // Moves the point outward by the agent's radius, against awayDir for the front
                    // side and along it for the back side, so the line from the seeker passes just
                    // beside the obstacle.
                    fromSeekerDir = closestPoint - awayDir * agent.agentRadius - seeker.getPosition2D();
				}
				else
				{
                    fromSeekerDir = closestPoint + awayDir * agent.agentRadius - seeker.getPosition2D();
				}
				fromSeeker.Position = seeker.getPosition();
                fromSeeker.Position.Y = 0;
				fromSeeker.Direction.X = fromSeekerDir.X;
                fromSeeker.Direction.Y = 0;
				fromSeeker.Direction.Z = fromSeekerDir.Y;

				bool intersects; int pos; float parameter2;
				// The closest intersection is the first perimeter point hit coming from the
				// seeker.
				BCCircumventionHelper.getCloestIntersection(seeker.getPosition2D(),
					fromSeekerDir, obstacle, out intersects, out pos, out parameter2);
				if (intersects)
				{
					closestPoint.X = obstacle.perimeter[pos].a.X + 
						(obstacle.perimeter[pos].b.X - obstacle.perimeter[pos].a.X) * parameter2;
					closestPoint.Y = obstacle.perimeter[pos].a.Z + 
						(obstacle.perimeter[pos].b.Z - obstacle.perimeter[pos].a.Z) * parameter2;
					perimeterIndex = pos;
					// With no hit, parameter stays 0, which matches closestPoint being segment
					// perimeterIndex's start point a.
					parameter = parameter2;
				}

				// finalize the desiredPosition
				desiredPosition = closestPoint;

				// desired position has been secured
				if (Vector2.DistanceSquared(agent.getPosition2D(), closestPoint) <
					minSeekDistanceSQ / 10)
				{
					// Within minSeekDistance over the square root of 10 (about 0.32 times it), the
					// agent is in place and stops. Example: a minSeekDistance of 10 stops the
					// agent within about 3.16.
					steeringForce = Vector3.Zero;
					return;
				}

				// get the seek target
				seekPerimeter.targetPos = BCCircumventionHelper.getSeekTarget(obstacle,
					perimeterPos, parameterPos,
					perimeterIndex, parameter, minSeekDistance);
				seekPerimeter.getSteeringForce(out steeringForce, out isForceAuxiliary);
			}
			else
			{
				Vector2 farthestDir = closestPoint - seeker.getPosition2D();
				Vector2 cur = Vector2.Zero;
				Vector2 farthestAimingSpot = Vector2.Zero;
				float test;
				// The aiming spot chosen is the one reaching farthest along the seeker-to-side
				// direction. A spot with a dot product of -1 or less is never chosen, and if none
				// qualifies the spot stays at the origin.
				float curFarthestDist = -1f;
				for (int i = 0; i < obstacle.aimingSpots.Length; i++)
				{
					cur.X = obstacle.aimingSpots[i].X - seeker.getPosition2D().X;
					cur.Y = obstacle.aimingSpots[i].Z - seeker.getPosition2D().Y;
					test = Vector2.Dot(cur, farthestDir);
					if (test > curFarthestDist)
					{
						curFarthestDist = test;
						farthestAimingSpot.X = obstacle.aimingSpots[i].X;
						farthestAimingSpot.Y = obstacle.aimingSpots[i].Z;
					}
				}

				cur = farthestAimingSpot - seeker.getPosition2D();
				bool intersects; int pos; float parameter2;
				// The farthest intersection on the seeker's line through that spot is the point on
				// the obstacle's far side.
				BCCircumventionHelper.getFarthestIntersection(seeker.getPosition2D(),
					cur, obstacle, out intersects, out pos, out parameter2);
				if (!intersects)
				{
					isForceAuxiliary = false;
					steeringForce = Vector3.Zero;
					return;
				}

				// set the desired position
				desiredPosition.X = obstacle.perimeter[pos].a.X +
					(obstacle.perimeter[pos].b.X - obstacle.perimeter[pos].a.X) * parameter2;
                desiredPosition.Y = obstacle.perimeter[pos].a.Z +
					(obstacle.perimeter[pos].b.Z - obstacle.perimeter[pos].a.Z) * parameter2;

				// desired position has been secured
				if (Vector2.DistanceSquared(agent.getPosition2D(), desiredPosition) <
					minSeekDistanceSQ / 10)
				{
					steeringForce = Vector3.Zero;
					return;
				}

				// The seek point comes from getSeekTarget, given the agent's nearest perimeter
				// spot, the goal spot and minSeekDistance.
				seekPerimeter.targetPos = BCCircumventionHelper.getSeekTarget(obstacle,
					perimeterPos, parameterPos,
					pos, parameter2, minSeekDistance);
				seekPerimeter.getSteeringForce(out steeringForce, out isForceAuxiliary);
			}
		}
		#endregion


		public override void drawForce(GraphicsDevice device, float lengthModulator)
		{
			base.drawForce(device, lengthModulator);
            BCDrawUtil.draw2DMark(device, seekPerimeter.targetPos, Color.DarkGreen);
            // Debug marks: the perimeter seek point in dark green and the goal position in blue.
            BCDrawUtil.draw2DMark(device, desiredPosition, Color.Blue);
			if (shooting)
			{
				BCDrawUtil.drawRay(fromSeeker, Color.Green, device, 1f);
			}
		}
	}
}
