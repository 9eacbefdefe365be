/*
 * Steers an agent away from walls by casting three whisker rays from its position against the wall
 * segments of every space in agent.world, with everything projected onto the X–Z plane. One
 * whisker runs along the agent's local X axis and the other two lean 45 degrees to either side of
 * it. Of all the hits, only the deepest penetration counts. The returned force points along that
 * wall's normal and is scaled by how far the whisker reaches past the hit. drawForce draws the
 * same whiskers as magenta rays.
 */
using System.Collections.Generic;

using SyveVel.AI.SkirmishSpace;
using Microsoft.Xna.Framework;
using SyveVel.Util;
using SyveVel.Common.Bounding;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Debug;


namespace SyveVel.AI.SteeringBehaviors{
    public class BCBehaviorAvoidWalls2D : BCSteeringBehavior{


        public float wishkersLength;
        /// <summary>
        /// Unit-length directions in the agent's own frame (0.7071 ≈ 1/√2 keeps the diagonals unit
        /// length). They are rotated to world space on every call.
        /// </summary>
        private Vector2[] wishkers ={  new Vector2(0.7071f, 0.7071f),
                       Vector2.UnitX,
                      new Vector2(0.7071f, -0.7071f) };


        public BCBehaviorAvoidWalls2D(BCSkirmishAgent agent, float behaviorMaxForce, float wishkersLength) : base(agent, behaviorMaxForce){
            this.wishkersLength = wishkersLength;
        }

          /// <summary>
          /// Projects onto the ground plane by keeping X and Z and dropping the height Y, so the 2D
          /// Y component holds world Z.
          /// </summary>
          private Vector2 toVector2(Vector3 vector){
              return new Vector2(vector.X, vector.Z);
          }


        protected override void getSteeringForceImpl( out Vector3 steeringForce, out bool isForceAuxiliary){

            Vector2 wishkerRS;  //each wishker is in agent RS
            LinkedListNode<BCSkirmishSpace> space;
            BCPair<Vector3,Vector3>[] walls;
            Vector3[] normals;
            float rayProgresion,  segmentProgression;
            // Negative infinity marks that nothing has been hit yet. Any real penetration replaces
            // it, and the check at the end uses it to tell whether anything was hit.
            float currentMaxPenetration = float.NegativeInfinity;
            Vector2 maxPenetrationNormal = Vector2.Zero;

            for (int i = 0; i < wishkers.Length; i++){
                wishkerRS = agent.vectorToWorldSpace2D(wishkers[i]);
                for (space = agent.world.First(); space != null; space = space.Next){
                    space.Value.getWalls(out walls, out normals);
                    if (walls != null){
                        for (int j = 0; j < walls.Length; j++){
                            if (BCColissionUtil.rayToRayIntersection(agent.getPosition2D(), wishkerRS, toVector2(walls[j].a), toVector2(walls[j].b - walls[j].a), out rayProgresion, out segmentProgression)){
                                // Keeps a hit only if it lies ahead of the agent, strictly between
                                // the wall's endpoints a and b, within whisker length, and deeper
                                // than the best hit so far.
                                if (rayProgresion > 0 &&  segmentProgression > 0 &&  segmentProgression < 1 &&
                                    rayProgresion < wishkersLength && wishkersLength - rayProgresion > currentMaxPenetration){
                                    // Penetration is the part of the whisker beyond the hit. With
                                    // wishkersLength 10 and a hit at progression 4, penetration is
                                    // 6.
                                    currentMaxPenetration = wishkersLength - rayProgresion;
                                    maxPenetrationNormal = toVector2(normals[j]);
                                }                            
                            }
                        }
                    }

                }
            }


            isForceAuxiliary = true;
            steeringForce = Vector3.Zero;
            if (!float.IsNegativeInfinity(currentMaxPenetration)){
                // Scales the normal by penetration relative to wishkersLength minus the agent's
                // diameter. Length 10, radius 1 and penetration 6 give 6 / 8 = 0.75 of
                // behaviorMaxForce. The 2D result is lifted back to 3D with Y = 0.
                Vector2 vector = maxPenetrationNormal * behaviorMaxForce * ( currentMaxPenetration / (wishkersLength - 2 * agent.agentRadius));
                steeringForce = new Vector3(vector.X, 0, vector.Y);
            }
            
        }




        public override void drawForce(GraphicsDevice device, float lengthModulator){
            base.drawForce(device, lengthModulator);
            for (int i = 0; i < wishkers.Length; i++)  {
                    Vector2 wishkerRS = agent.vectorToWorldSpace2D(wishkers[i]);
                    BCDrawUtil.drawRay(new Ray(agent.getPosition(), new Vector3(wishkerRS.X, 0, wishkerRS.Y)), Color.Magenta, device, wishkersLength);
            }
        }

    }

}
