/*
 * Steers an agent to a point hidden behind an obstacle from a seeker, on the XZ plane with 3D X
 * and Z taken as 2D X and Y. Each call casts a ray from the seeker through one of the obstacle's
 * aiming spots, and the farthest perimeter crossing becomes the hiding point, stored in selected.
 * Far from the obstacle the agent seeks a near-side point with seekTarget. Once close, it uses
 * seekPerimeter to walk edge by edge toward the endpoint nearer the hiding point, and then to the
 * hiding point itself. On arrival it returns zero force and sets the agent's max speed penalty to
 * 0; otherwise the penalty is 1.
 */
using System;

using Microsoft.Xna.Framework;

using SyveVel.AI.SkirmishSpace;
using SyveVel.AI.SteeringBehaviors.Util;

using SyveVel.Util.Obstacle;

using SyveVel.Debug;

using SyveVel.Common.Bounding;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.AI.SteeringBehaviors
{
    public class BCBehaviorHide2D : BCSteeringBehavior, BCTargetResolver
    {
        public BCObstacle hidingObstacle;
        /// <summary>
        /// Index into hidingObstacle.aimingSpots; the seeker's ray is cast through that spot.
        /// </summary>
        public int hidingAimingIndex;
        public BCSkirmishAgent seeker;
        /// <summary>
        /// Kept squared so it compares with Vector2.DistanceSquared directly; minSeekDistance 4
        /// gives 16.
        /// </summary>
        public float minSeekDistanceSQ;
        
        /// <summary>
        /// Starts at infinity, so arrived() stays false until a crossing is found, because the
        /// squared distance to it is infinite.
        /// </summary>
        private Vector2 selected = new Vector2(Single.PositiveInfinity, Single.PositiveInfinity);
        
        /// <summary>
        /// Approach seek, with force behaviorMaxForce times seekTargetForceModulator; seekPerimeter
        /// below uses its own modulator.
        /// </summary>
        private BCBehaviorSeek2D seekTarget;
        private BCBehaviorSeek2D seekPerimeter;

        public BCBehaviorHide2D(BCSkirmishAgent agent, float behaviorMaxForce,
            BCObstacle hidingObstacle, int hidingAimingIndex, BCSkirmishAgent seeker, float minSeekDistance,
            float seekTargetForceModulator, float seekPerimeterForceModulator)
            : base(agent, behaviorMaxForce)
        {
            this.hidingObstacle = hidingObstacle;
            this.hidingAimingIndex = hidingAimingIndex;
            this.seeker = seeker;
            minSeekDistanceSQ = minSeekDistance * minSeekDistance;
            seekTarget = new BCBehaviorSeek2D(agent, behaviorMaxForce * seekTargetForceModulator, Vector2.Zero);
            seekPerimeter = new BCBehaviorSeek2D(agent, behaviorMaxForce * seekPerimeterForceModulator, Vector2.Zero);
        }

        /// <summary>
        /// Returns seekTarget's last approach point, not the hiding point in selected.
        /// </summary>
        public Vector2 getTarget()
        {
            return seekTarget.targetPos;
        }

        /// <summary>
        /// Same threshold at which getSteeringForceImpl stops the agent: with minSeekDistance 5 it
        /// is 25/10 = 2.5, about 1.58 units.
        /// </summary>
        public bool arrived()
        {
            return Vector2.DistanceSquared(agent.getPosition2D(), selected) < minSeekDistanceSQ/10;
        }

        protected override void getSteeringForceImpl(out Vector3 steeringForce, out bool isForceAuxiliary)
        {
            if (hidingObstacle == null)
            {
                isForceAuxiliary = false;
                steeringForce = Vector3.Zero;
                return;
            }
            
            Vector2 seekerPosition = seeker.getPosition2D();

            Vector2 directionHolder = Vector2.Zero, corner = Vector2.Zero, directionHolder2 = Vector2.Zero;
            
            float closest = Single.NegativeInfinity;
            int perimeterHolderIndex = -1;

            directionHolder.X = hidingObstacle.aimingSpots[hidingAimingIndex].X - seekerPosition.X;
            directionHolder.Y = hidingObstacle.aimingSpots[hidingAimingIndex].Z - seekerPosition.Y;
            directionHolder.Normalize();

            float coefHolder1, coefHolder2;

            // For edge a to b, coefHolder1 is the parameter along the seeker's ray and coefHolder2
            // the parameter along the edge, so 0 < coefHolder2 < 1 keeps hits strictly inside the
            // edge. The farthest hit wins, which puts the point on the far side. Example: seeker
            // (0,0), aiming spot (10,0), square x 8..12, y -2..2: the ray meets x 8 and x 12 at
            // edge parameter 0.5, and (12,0) is kept.
            for (int i = 0; i < hidingObstacle.perimeter.Length; i++)
            {
                corner.X = hidingObstacle.perimeter[i].a.X;
                corner.Y = hidingObstacle.perimeter[i].a.Z;
                directionHolder2.X = hidingObstacle.perimeter[i].b.X - hidingObstacle.perimeter[i].a.X;
                directionHolder2.Y = hidingObstacle.perimeter[i].b.Z - hidingObstacle.perimeter[i].a.Z;
                if (BCColissionUtil.rayToRayIntersection(seekerPosition, directionHolder, corner, directionHolder2, out coefHolder1, out coefHolder2)
                    && coefHolder2 > 0 && coefHolder2 < 1
                    && Vector2.DistanceSquared(seekerPosition, seekerPosition + directionHolder * coefHolder1) > closest)
                {
                    closest = Vector2.DistanceSquared(seekerPosition, seekerPosition + directionHolder * coefHolder1);
                    perimeterHolderIndex = i;
                    selected = seekerPosition + directionHolder * coefHolder1;
                }
            }
            
            // If no edge was hit this call, selected still holds an earlier point, or infinity.
            if (Vector2.DistanceSquared(agent.getPosition2D(), selected) < minSeekDistanceSQ/10)
            {
                isForceAuxiliary = false;
                steeringForce = Vector3.Zero;
                
                agent.setMaxSpeedPenalty(0);
                return;
            }

            agent.setMaxSpeedPenalty(1);

            // closest still at negative infinity means the seeker's ray crossed no edge; the else
            // branch returns zero force.
            if (!Single.IsNegativeInfinity(closest))
            {
                if (Vector2.DistanceSquared(agent.getPosition2D(), selected) < minSeekDistanceSQ)
                {
                    seekPerimeter.targetPos = selected;
                    
                    seekPerimeter.getSteeringForce(out steeringForce, out isForceAuxiliary);
                }
                else
                {
                    // Find a point on the side of the obstacle facing the agent, then walk the
                    // perimeter from it.
                    int indexPerimeter = 0;
                    Vector2 perimiterTarget = Vector2.Zero;
                    float targetDistance = Single.PositiveInfinity;
                    Vector2 targetVector = Vector2.Zero;

                    //direction to hidingTarget
                    targetVector.X = hidingObstacle.transform.M41;
                    targetVector.Y = hidingObstacle.transform.M43;
                    // M41 and M43 are the transform's translation X and Z, so this is the unit
                    // direction from the agent to the obstacle's origin.
                    targetVector -= agent.getPosition2D();
                    targetVector.Normalize();

                    // The crossing with the smallest ray parameter is the first edge the agent's
                    // ray meets; its point and edge index are kept.
                    for (int i = 0; i < hidingObstacle.perimeter.Length; i++)
                    {
                        corner.X = hidingObstacle.perimeter[i].a.X;
                        corner.Y = hidingObstacle.perimeter[i].a.Z;
                        directionHolder2.X = hidingObstacle.perimeter[i].b.X - hidingObstacle.perimeter[i].a.X;
                        directionHolder2.Y = hidingObstacle.perimeter[i].b.Z - hidingObstacle.perimeter[i].a.Z;
                        if (BCColissionUtil.rayToRayIntersection(agent.getPosition2D(), targetVector, corner, directionHolder2,
                            out coefHolder1, out coefHolder2)
                            && coefHolder2 > 0 && coefHolder2 < 1
                            && coefHolder1 < targetDistance)
                        {
                            targetDistance = coefHolder1;
                            indexPerimeter = i;
                            perimiterTarget = agent.getPosition2D() + targetVector * coefHolder1;
                        }
                    }

                    // Still infinite means the ray toward the origin crossed no edge.
                    if (float.IsPositiveInfinity(targetDistance))
                    {
                        //hiding target isn't in the obstacle, seek closest corner
                        for (int i = 0; i < hidingObstacle.perimeter.Length; i++)
                        {
                            corner.X = hidingObstacle.perimeter[i].a.X;
                            corner.Y = hidingObstacle.perimeter[i].a.Z;

                            // targetDistance now holds squared distances to each edge's start
                            // vertex a, and the nearest vertex and its edge index win.
                            if (Vector2.DistanceSquared(agent.getPosition2D(),corner) < targetDistance)
                            {
                                targetDistance = Vector2.DistanceSquared(agent.getPosition2D(),corner); ;
                                perimiterTarget = corner;
                                indexPerimeter = i;
                            }
                        }
                    }

                    // Still beyond the seek distance from the near-side point, so approach it with
                    // seekTarget.
                    if (Vector2.DistanceSquared(agent.getPosition2D(), perimiterTarget) > minSeekDistanceSQ)
                    {
                        seekTarget.targetPos = perimiterTarget;
                        seekTarget.getSteeringForce(out steeringForce, out isForceAuxiliary);
                    }
                    else
                    {
                        // Head for whichever end of the current edge, b or a, lies nearer the
                        // hiding point.
                        Vector2 target1 = new Vector2(hidingObstacle.perimeter[indexPerimeter].b.X, hidingObstacle.perimeter[indexPerimeter].b.Z);
                        Vector2 target2 = new Vector2(hidingObstacle.perimeter[indexPerimeter].a.X, hidingObstacle.perimeter[indexPerimeter].a.Z);
                        if (Vector2.DistanceSquared(target1, selected) < Vector2.DistanceSquared(target2, selected))
                        {
                            // Once at b, step to the next edge and target its b, with index Length
                            // wrapping to edge 0, or target the hiding point if that edge is the
                            // one holding it.
                            if (Vector2.DistanceSquared(agent.getPosition2D(), target1) < minSeekDistanceSQ)
                            {
                                indexPerimeter++;
                                if (indexPerimeter == perimeterHolderIndex)
                                {
                                    target1 = selected;
                                }
                                else
                                {
                                    target1.X = indexPerimeter == hidingObstacle.perimeter.Length ? 
                                        hidingObstacle.perimeter[0].b.X
                                        : hidingObstacle.perimeter[indexPerimeter].b.X;
                                    target1.Y = indexPerimeter == hidingObstacle.perimeter.Length ? 
                                        hidingObstacle.perimeter[0].b.Z
                                        : hidingObstacle.perimeter[indexPerimeter].b.Z;
                                }
                            }
                            seekPerimeter.targetPos = target1;
                            seekPerimeter.getSteeringForce(out steeringForce, out isForceAuxiliary);
                        }
                        else
                        {
                            // Mirror of the b case: step to the previous edge and target its a,
                            // with index -1 wrapping to the last edge, or the hiding point if that
                            // edge holds it.
                            if (Vector2.DistanceSquared(agent.getPosition2D(), target2) < minSeekDistanceSQ)
                            {
                                indexPerimeter--;
                                if (indexPerimeter == perimeterHolderIndex)
                                {
                                    target2 = selected;
                                }
                                else
                                {
                                    target2.X = indexPerimeter == -1 ? 
                                    hidingObstacle.perimeter[hidingObstacle.perimeter.Length - 1].a.X
                                    : hidingObstacle.perimeter[indexPerimeter].a.X;
                                    target2.Y = indexPerimeter == -1 ? 
                                    hidingObstacle.perimeter[hidingObstacle.perimeter.Length - 1].a.Z
                                    : hidingObstacle.perimeter[indexPerimeter].a.Z;
                                }
                            }
                            seekPerimeter.targetPos = target2;
                            seekPerimeter.getSteeringForce(out steeringForce, out isForceAuxiliary);
                        }
                    }
                }
            }
            else
            {
                isForceAuxiliary = false;
                steeringForce = Vector3.Zero;
            }

            
        }

        /// <summary>
        /// Marks the hiding point in yellow and the perimeter-walk target in black over the base
        /// drawing.
        /// </summary>
        public override void drawForce(GraphicsDevice device, float lengthModulator)
        {
            base.drawForce(device, lengthModulator);
            BCDrawUtil.draw2DMark(device, selected, Color.Yellow);
            BCDrawUtil.draw2DMark(device, seekPerimeter.targetPos, Color.Black);
        }
    }
}
