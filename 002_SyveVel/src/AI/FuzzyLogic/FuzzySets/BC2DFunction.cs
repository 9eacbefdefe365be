/*
 * Functions that define a fuzzy set's membership over one interval [start, end], in constant and
 * linear forms. Each one returns its value at x and a representative x with a length, which
 * BCFuzzySet uses to choose the set's representative value. Each one also returns the center and
 * area under its curve with the height capped at a clamp, and BCFuzzySet sums these across its
 * parts. draw renders the interval as one straight ray.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Debug;

namespace SyveVel.AI.FuzzyLogic.FuzzySets
{
    public abstract class BC2DFunction
    {
        public abstract float fX(float x);
        public abstract float getRepresentativeValue(float start, float end);
        public abstract float getRepresentativeValueLength(float start, float end);
        public abstract void getCenterOfMass(float start, float end, float clamp, out float center, out float mass);
        /// <summary>
        /// Only x is scaled by xScale; the ray starts at the start point offset by origin and runs
        /// the segment's length.
        /// </summary>
        public void draw(float start, float end, GraphicsDevice device, Color color, Vector3 origin, float xScale)
        {
            Vector3 start_v = new Vector3(start * xScale, fX(start), 0);
            Vector3 end_v = new Vector3(end * xScale, fX(end), 0);

            float length = Vector3.Distance(start_v, end_v);
            end_v -= start_v;
            end_v.Normalize();
            Ray ray = new Ray(start_v+origin, end_v);
            BCDrawUtil.drawRay(ray, color, device, length);
        }
    }

    public class BCConstant2DFunction : BC2DFunction
    {
        private float constantResult;

        public BCConstant2DFunction(float constantResult)
        {
            this.constantResult = constantResult;
        }

        public override float fX(float x)
        {
            return constantResult;
        }

        public override float getRepresentativeValue(float start, float end)
        {
            return (start + end) / 2;
        }

        public override float getRepresentativeValueLength(float start, float end)
        {
            return end - start;
        }

        /// <summary>
        /// This is a rectangle of height min(constant, clamp). For example, [0,4] with constant 1
        /// and clamp 0.5 gives center 2 and mass 2.
        /// </summary>
        public override void getCenterOfMass(float start, float end, float clamp, out float center, out float mass)
        {
            center = (start + end) / 2;
            mass = (end - start) * Math.Min(constantResult, clamp);
        }
    }

    public class BCLinear2DFunction : BC2DFunction
    {
        private float m;
        private float b;
        
        public BCLinear2DFunction(float m, float b)
        {
            this.m = m;
            this.b = b;
        }

        /// <summary>
        /// The slope comes from the point difference, and b follows from p1; points with equal X
        /// give a non-finite slope.
        /// </summary>
        public BCLinear2DFunction(Vector2 p1, Vector2 p2)
        {
            Vector2 p_diff = p2 - p1;
            m = p_diff.Y / p_diff.X;
            b = p1.Y - m * p1.X;
        }

        public override float fX(float x)
        {
            return m * x + b;
        }

        /// <summary>
        /// Returns the endpoint with the higher value; on a tie it returns end.
        /// </summary>
        public override float getRepresentativeValue(float start, float end)
        {
            if (fX(start) > fX(end))
            {
                return start;
            }
            else
            {
                return end;
            }
        }

        /// <summary>
        /// With length 0, a constant part of positive width and equal or higher value replaces a
        /// linear one in BCFuzzySet's choice.
        /// </summary>
        public override float getRepresentativeValueLength(float start, float end)
        {
            return 0;
        }

        /// <summary>
        /// The mass is a triangle's area, and the center is the integral of x·(m·x+b) divided by
        /// that mass. For example, f=x on [0,2] with height 2 gives mass 2 and center 4/3.
        /// </summary>
        private void getUnclampedCenterOfMass(float start, float end, float height, out float center, out float mass)
        {
            mass = (end-start) * height/2;
          
            center = (m/mass)*((end*end*end)/3-(start*start*start)/3) + 
                (b/mass) * ((end*end)/2-(start*start)/2);
        }

        public override void getCenterOfMass(float start, float end, float clamp, out float center, out float mass)
        {
            float f_start = fX(start);
            float f_end = fX(end);

            // This is the x where the line reaches the clamp height.
            float midpoint = (clamp - b) / m;
            
            // When the clamp cuts below the higher endpoint, the area splits into a flat rectangle
            // of height clamp and a sloped piece.
            if (clamp < Math.Max(f_start, f_end))
            {
                float extrudeCenter=0;
                float extrudeMass = 0;

                // The start is above the clamp, so the rectangle runs from start to the crossing,
                // and the slope runs from the crossing to end.
                if (clamp < f_start)
                {
                    extrudeCenter = (start + midpoint) / 2;
                    extrudeMass = (midpoint - start) * clamp;
                    getUnclampedCenterOfMass(midpoint, end, clamp, out center, out mass);
                }
                else
                {
                    extrudeCenter = (midpoint + end) / 2;
                    extrudeMass = (end - midpoint) * clamp;
                    getUnclampedCenterOfMass(start, midpoint, clamp, out center, out mass);
                }

                // These lines merge the two pieces by mass-weighted moments: (c1·m1 + c2·m2) / (m1
                // + m2).
                center = center * mass;
                center += extrudeCenter * extrudeMass;
                mass+=extrudeMass;
                center /= mass;
            }
            else
            {
                // The clamp is at or above the peak, so the height is the higher endpoint value.
                getUnclampedCenterOfMass(start, end, Math.Min(clamp, Math.Max(f_start,f_end)), out center, out mass);
            }
        }
    }
}
