/*
 * A particle initializer that places particles around recorded traces, each a start and end point.
 * Callers add up to 40 traces with addTrace and clear them with reset, and init picks one trace at
 * random for each particle. A trace whose ends nearly coincide gives a point one unit from its
 * start, moving outward at speed 2. A longer trace gives a random point along the segment, offset
 * one unit along a random perpendicular and moving that way at speed 0.25.
 */
using Microsoft.Xna.Framework;
using SyveVel.Environment.Particles.Initializers;
using SyveVel.Environment.Particles;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common;
using Starter.Match.Util;
using System;

namespace Starter.Match.Items.Homing
{
    public class TraceParticleInitializer : BCFixedInitializer
    {
        #region fields
        private struct Trace 
        {
            public Vector3 start;
            public Vector3 end;
        }

        private static Random randomGenerator = new Random();
        private const float RADIUS = 1.0f;
        private const float STATIC_SPEED = 2.0f;
	    private const float DYNAMIC_SPEED = 0.25f;
        private const int MAX_TRACES = 40;

        private int traceCount = 0;
        private Trace[] traces = new Trace[MAX_TRACES];
        #endregion

        public TraceParticleInitializer() : base(Vector4.Zero, 2.5f, Color.White, 8, 16, 0.01f, 0.1f, Vector4.Zero, Vector4.Zero) { }

        #region modifyMethods
        public void addTrace(Vector3 start, Vector3 end) {
            // The lock keeps the capacity check and the slot write together when several callers
            // add at once.
            lock (this) {
                // Traces past the fortieth are dropped without notice.
                if (traceCount < MAX_TRACES) {
                    traces[traceCount].start = start;
                    traces[traceCount].end = end;

                    traceCount++;
                }
            }
        }

        public void reset() {
            // Only the count is cleared; old entries stay in the array until later adds overwrite
            // them.
            traceCount = 0;
        }
        #endregion
        
        #region modifyingMethods
        public int count() {
            return traceCount;
        }
        #endregion

        #region infoMethods
        public override void init(ref BCParticle particle, float time) { 
            base.init(ref particle, time);

            //getting trace:
            Trace trace = traces[randomGenerator.Next(traceCount)];

    	    Vector3 startPosition;
    	    Vector3 randomVector;
    	    float speed;

    	    // A squared length below EPSILON counts as a point trace, which has no axis to measure
    	    // a perpendicular from.
    	    if (Vector3.DistanceSquared(trace.start, trace.end) < BCMathUtil.EPSILON) {
    		    randomVector = TransformsUtil.getRandomVector();
                
                startPosition = trace.start;
                speed = STATIC_SPEED;
    	    }
    	    else {
    		    Vector3 axis = trace.end - trace.start;
    		
    		    // For example, start (0,0,0), end (4,0,0) and a random 0.25 give a start position
    		    // of (1,0,0).
    		    startPosition = trace.start + axis * (float)randomGenerator.NextDouble();
    		
    		    axis.Normalize();
                // The axis is normalized first because getRandomPerpendicular compares it against
                // a unit vector by dot product.
                randomVector = TransformsUtil.getRandomPerpendicular(axis);

                speed = DYNAMIC_SPEED;
    	    }

            particle.position.X = startPosition.X + randomVector.X * RADIUS;
            particle.position.Y = startPosition.Y + randomVector.Y * RADIUS;
            particle.position.Z = startPosition.Z + randomVector.Z * RADIUS;
            // W is 1 for the position, a point, and 0 for the velocity, a direction.
            particle.position.W = 1;

            particle.velocity.X = randomVector.X * speed;
            particle.velocity.Y = randomVector.Y * speed;
            particle.velocity.Z = randomVector.Z * speed;
            particle.velocity.W = 0;
        }
        #endregion
    }
}
