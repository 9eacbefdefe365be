/*
 * Steering behavior that keeps a 2D agent, moving on the world X/Z plane, clear of circular
 * obstacles gathered from the agent's world list. Each call scans every obstacle and keeps one
 * threat: the overlapping obstacle most in front if any overlap, otherwise the nearest hit of the
 * heading ray against an obstacle grown by the agent radius. It then returns a braking and
 * sideways push that grows as the hit gets closer. When a target resolver is set and the threat
 * overlaps or lies within minSeekDistance, it instead uses an inner seek aimed at the target or at
 * a point beside the obstacle, and reports that force as desired rather than auxiliary. The last
 * hit and seek target are kept for drawForce.
 */
using System;
using SyveVel.Util.Obstacle;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.AI.SteeringBehaviors.Util;
using SyveVel.Common.Bounding;
using SyveVel.AI.SkirmishSpace;
using Microsoft.Xna.Framework;
using SyveVel.Debug;

namespace SyveVel.AI.SteeringBehaviors {
    public class BCBehaviorAvoidObstacles2D : BCSteeringBehavior {
        /// <summary>
        /// Base look-ahead range; the range grows to twice this value at full speed.
        /// </summary>
        private float minDetectionBoxLength;

        /// <summary>
        /// Obstacle to skip; if it ends up as the chosen threat no force is produced at all, even
        /// when other obstacles were also detected.
        /// </summary>
        public BCObstacle ignored;
        /// <summary>
        /// A hit closer than this switches to seeking mode, and the same distance sets how far
        /// beside the obstacle rim getPositionInCircle aims.
        /// </summary>
        public float minSeekDistance;
        public BCTargetResolver targetResolver;

        /// <summary>
        /// Its target is rewritten on every seeking call; it is built with the desired strength,
        /// while the push uses the auxiliary strength passed to the base.
        /// </summary>
        private BCBehaviorSeek2D seek;

        /// <summary>
        /// Length of the debug heading and perpendicular rays.
        /// </summary>
        public float headingLength = 2;

        public BCBehaviorAvoidObstacles2D(BCSkirmishAgent agent, float maxAuxiliaryStrength, float maxDesiredStrength, float minDetectionBoxLength)
            : base(agent, maxAuxiliaryStrength) {
            this.minDetectionBoxLength = minDetectionBoxLength;
            this.drawColor = Color.Red;
            seek = new BCBehaviorSeek2D(agent, maxDesiredStrength, Vector2.Zero);
        }

        public BCBehaviorAvoidObstacles2D(BCSkirmishAgent agent, float maxAuxiliaryStrength, float maxDesiredStrength, float minDetectionBoxLength, float minSeekDistance, BCTargetResolver targetResolver)
            : this(agent, maxAuxiliaryStrength, maxDesiredStrength, minDetectionBoxLength) {
            this.minSeekDistance = minSeekDistance;
            this.targetResolver = targetResolver;
        }

        protected override void getSteeringForceImpl(out Vector3 steeringForce, out bool isForceAuxiliary) {
            isForceAuxiliary = true;
            // A stopped agent or a zero max speed gives no force, and the check also keeps the
            // speed ratio below from dividing by zero.
            if(agent.getSpeed() == 0 || agent.getMaxSpeed() == 0) {
                isForceAuxiliary = true;
                steeringForce = Vector3.Zero;
                return;
            }

            // Example: minimum 5, speed 3 and max speed 6 give 5 + 0.5 * 5 = 7.5.
            var detectionBoxWidth = minDetectionBoxLength + agent.getSpeed() / agent.getMaxSpeed() * minDetectionBoxLength;
            var agentPos = agent.getPosition2D();
            var node = agent.world.First();
            var heading = agent.getHeading2D();
            var radius = agent.agentRadius;

            BCObstacle obstacle;
            Vector2 point = Vector2.Zero, localPos = Vector2.Zero;
            Vector2 localPoint1;
            Vector2 localPoint2;

            BCObstacle closestObstacle = null;
            Vector2 closestLocalPos = Vector2.Zero;
            bool withinCollisionDistance = false;
            float dot;
            float maxDot = float.NegativeInfinity;
            Vector2 closestIntersection = Vector2.Zero;
            float distanceToClosestIntersection = float.PositiveInfinity;
            // Each node of the world list holds a group of obstacles.
            for(; node != null; node = node.Next) {
                for(int i = 0; i < node.Value.getObstacleCount(); i++) {
                    obstacle = node.Value.getObstacle(i);
                    // The obstacle centre comes from the transform's translation row; world X and
                    // Z become 2D X and Y.
                    point.X = obstacle.transform.M41;
                    point.Y = obstacle.transform.M43;
                    // The overlap test compares squared distance against the squared sum of radii,
                    // which avoids a square root.
                    if(Vector2.DistanceSquared(agent.getPosition2D(), point) < (obstacle.radius + agent.agentRadius) * (obstacle.radius + agent.agentRadius)) {
                        // After any overlap, later non-overlapping obstacles are not tested. Among
                        // overlapping obstacles the one whose direction is most aligned with the
                        // heading wins, replacing any ray hit found earlier, and its hit distance
                        // of 0 marks it as found.
                        withinCollisionDistance = true;
                        var direction = point - agent.getPosition2D();
                        direction.Normalize();
                        dot = Vector2.Dot(agent.getHeading2D(), direction);
                        if(dot > maxDot) {
                            maxDot = dot;
                            closestObstacle = obstacle;
                            closestLocalPos = agent.pointToLocalSpace2D(point);
                            closestIntersection = Vector2.Zero;
                            distanceToClosestIntersection = 0;
                            intersection = point;
                        }
                    } else if(!withinCollisionDistance&&Vector2.DistanceSquared(agentPos,point)<(detectionBoxWidth+obstacle.radius)*(detectionBoxWidth+obstacle.radius)){
                        point -= agentPos;
                        
                        // Projects the offset onto the heading (local X, ahead) and onto its left
                        // perpendicular (local Y); the rotation near the end reverses this.
                        localPos.X = point.X * heading.X + point.Y * heading.Y;
                        localPos.Y = point.X * -(heading.Y) + point.Y * heading.X;
                        // A centre further to the side than the combined radius cannot be hit by a
                        // ray along the heading.
                        if(Math.Abs(localPos.Y) < obstacle.radius + radius) {
                            // Casts a ray along local X from the agent against the circle grown by
                            // the agent radius, so the agent can be treated as a point.
                            if(BCColissionUtil.circleRayIntersection(localPos, obstacle.radius + radius, Vector2.Zero, Vector2.UnitX, out localPoint1, out localPoint2)) {
                                // Both ray hits are checked; the nearest one ahead of the agent
                                // is kept.
                                if(localPoint1.X >= 0 && localPoint1.X < distanceToClosestIntersection) {
                                    closestObstacle = obstacle;
                                    closestLocalPos = localPos;
                                    closestIntersection = localPoint1;
                                    distanceToClosestIntersection = Math.Abs(localPoint1.X);
                                }
                                if(localPoint2.X >= 0 && localPoint2.X < distanceToClosestIntersection) {
                                    closestObstacle = obstacle;
                                    closestLocalPos = localPos;
                                    closestIntersection = localPoint2;
                                    distanceToClosestIntersection = Math.Abs(localPoint2.X);
                                }
                            }
                        }
                    }
                }
            }
            // World-space hit point, used only by drawForce.
            intersection = agent.pointToWorldSpace2D(closestIntersection);

            // Positive infinity means no obstacle was chosen.
            if(!Single.IsPositiveInfinity(distanceToClosestIntersection) && closestObstacle != ignored) {
                // Seeking mode needs a resolver and a threat that overlaps or is hit closer than
                // minSeekDistance; otherwise control drops to the push below.
                if(targetResolver != null && (withinCollisionDistance || closestIntersection.X < minSeekDistance)) {
                    this.seeking = true;
                    var obstaclePos = new Vector2(closestObstacle.transform.M41, closestObstacle.transform.M43);
                    var target = targetResolver.getTarget();
                    var toTarget = target - agent.getPosition2D();
                    var toObstacle = obstaclePos - agent.getPosition2D();
                    float mSquared = (minSeekDistance * minSeekDistance);
                    // Case one: the target lies within minSeekDistance of the obstacle rim. The
                    // agent seeks the target directly once it is within minSeekDistance of it, and
                    // otherwise heads for a point beside the rim.
                    if(Math.Abs(Vector2.Distance(obstaclePos, target) - closestObstacle.radius) < minSeekDistance) {
                        if(Vector2.DistanceSquared(agent.getPosition2D(), target) < mSquared) {
                            seek.targetPos = target;
                            seek.getSteeringForce(out steeringForce, out isForceAuxiliary);
                            // The seek force counts as desired force, whatever seek reported.
                            isForceAuxiliary = false;
                            return;
                        }
                        seek.targetPos = getPositionInCircle(obstaclePos, closestObstacle.radius, target);
                        seek.getSteeringForce(out steeringForce, out isForceAuxiliary);
                        isForceAuxiliary = false;
                        return;
                    }
                    // Case two: the target is farther than radius + minSeekDistance from the
                    // centre (compared squared).
                    float uOutterRadius = closestObstacle.radius + minSeekDistance;
                    uOutterRadius *= uOutterRadius;
                    // A negative dot between the agent-to-target and agent-to-obstacle vectors
                    // means the obstacle is not on the way, so the target is sought directly.
                    if(Vector2.DistanceSquared(obstaclePos, target) > uOutterRadius) {
                        //target is pretty far away
                        if(Vector2.Dot(toTarget, toObstacle) < 0) {
                            // target is behind the circle
                            seek.targetPos = target;
                            seek.getSteeringForce(out steeringForce, out isForceAuxiliary);
                            isForceAuxiliary = false;
                            return;
                        }
                        seek.targetPos = getPositionInCircle(obstaclePos, closestObstacle.radius, target);
                        seek.getSteeringForce(out steeringForce, out isForceAuxiliary);
                        isForceAuxiliary = false;
                        return;
                    }
                    // Case three: the target is closer than radius - minSeekDistance to the
                    // centre, compared squared.
                    float lOutterSquared = closestObstacle.radius - minSeekDistance;
                    lOutterSquared *= lOutterSquared;
                    if(Vector2.DistanceSquared(obstaclePos, target) < lOutterSquared) {
                        // Seeks straight at the target when the helper finds that the line to it
                        // misses the obstacle; otherwise aims beside the rim.
                        if(!BCCircumventionHelper.intersects(agent.getPosition2D(), toTarget, closestObstacle)) {
                            //target is inside circle, seek desired
                            seek.targetPos = target;
                            seek.getSteeringForce(out steeringForce, out isForceAuxiliary);
                            isForceAuxiliary = false;
                            return;
                        }
                        //targeted circumvention
                        int perimeterPoint;
                        float distance;
                        BCCircumventionHelper.getClosestPointInPerimeter(agent.getPosition2D(), closestObstacle, out perimeterPoint, out distance);

                        seek.targetPos = getPositionInCircle(obstaclePos, closestObstacle.radius, target);
                        seek.getSteeringForce(out steeringForce, out isForceAuxiliary);
                        isForceAuxiliary = false;
                        return;
                    }
                } else {
                    seeking = false;
                }

                // Reached with no resolver, with a hit beyond minSeekDistance, or when no seek
                // case returned. Example: range 7.5 and a hit at X 2.5 give 7.5/2.5 - 1 = 2; a hit
                // at 7.5 or farther gives 0; an overlap (X 0) uses the 0.1 floor and gives 74.
                float multiplier = ((detectionBoxWidth) / Math.Max(0.1f, closestIntersection.X)) - 1f;
                multiplier = Math.Max(multiplier, 0);
                // Pushes sideways away from the obstacle centre; a centre exactly on the heading
                // line pushes to positive Y.
                float sign = closestLocalPos.Y > 0 ? -1f : 1f;
                var ret = Vector2.Zero;
                float maxRange = radius + closestObstacle.radius;
                // The sideways weight is 1 when the centre is on the heading line and 0 when it
                // sits a full combined radius to the side.
                float yMulplier = (maxRange - Math.Abs(closestLocalPos.Y)) / maxRange;

                // Braking acts along minus heading and is strongest when the centre is near the
                // heading line; the sideways offset is floored at 0.1.
                ret.X = -multiplier / Math.Max(0.1f, Math.Abs(closestLocalPos.Y));
                ret.Y = sign * multiplier * yMulplier;

                var rotation = Vector2.Zero;
                // Rotates local (ahead, left) back into world axes by the heading.
                rotation.X = ret.X * heading.X - ret.Y * heading.Y;
                rotation.Y = ret.X * heading.Y + ret.Y * heading.X;

                ret = rotation;
                // Only vectors longer than 1 are shortened, so the force never exceeds
                // behaviorMaxForce but weak pushes stay weak.
                if(ret.LengthSquared() > 1) {
                    ret.Normalize();
                }
                ret *= this.behaviorMaxForce;
                // 2D Y maps back to world Z.
                steeringForce = new Vector3(ret.X, 0, ret.Y);
                return;
            } else {
                // isForceAuxiliary is still true from the start of the method.
                steeringForce = Vector3.Zero;
            }
        }

        /// <summary>
        /// Takes the rim point facing the agent and steps minSeekDistance along whichever tangent
        /// side leans more toward the target. Example: centre (0,0), radius 2, agent (0,-5), target
        /// (3,5), minSeekDistance 1 give c2r (0,-1) and normal (1,0), which points toward the
        /// target, so the result is (1,-2).
        /// </summary>
        private Vector2 getPositionInCircle(Vector2 circleCenter, float circleRadius, Vector2 target) {
            var r2target = target - agent.getPosition2D();
            r2target.Normalize();
            var c2r = agent.getPosition2D() - circleCenter;
            c2r.Normalize();
            Vector2 normal = new Vector2(-c2r.Y, c2r.X);

            float dot = Vector2.Dot(r2target, normal);

            if(Vector2.Dot(r2target,-normal)>dot) {
                normal = -normal;
            }

            return circleCenter + (c2r * circleRadius) + (normal * minSeekDistance);
        }

        private bool seeking;
        private Vector2 intersection;

        /// <summary>
        /// Draws the heading and perpendicular guide rays, a red mark at the last hit, and a cyan
        /// mark at the seek target only while seeking.
        /// </summary>
        public override void drawForce(GraphicsDevice device, float lengthModulator) {
            base.drawForce(device, lengthModulator);
            var heading = new Ray(agent.getPosition(), agent.getHeading());
            BCDrawUtil.drawRay(heading, Color.Cyan, device, headingLength);
            var perpendicular = new Ray(agent.getPosition(), new Vector3(-heading.Direction.Z, 0, heading.Direction.X));
            BCDrawUtil.drawRay(perpendicular, Color.Cyan, device, headingLength);
            BCDrawUtil.draw2DMark(device, intersection, Color.Red);
            if(seeking) {
                BCDrawUtil.draw2DMark(device, seek.targetPos, Color.Cyan);
            }
        }
    }
}
