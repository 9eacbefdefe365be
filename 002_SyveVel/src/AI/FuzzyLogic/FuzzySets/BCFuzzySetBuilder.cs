/*
 * Factory methods for piecewise fuzzy membership shapes. Each one cuts the x-range into
 * consecutive parts that share their end points, gives each part either a constant or a straight
 * line through two points, and wraps the array in a BCFuzzySet. Shoulder sets hold a flat height
 * on one side and slope to zero on the other, while triangular and trapezoidal sets start and end
 * at zero.
 */
using SyveVel.Util;
using Microsoft.Xna.Framework;

namespace SyveVel.AI.FuzzyLogic.FuzzySets {
    public class BCFuzzySetBuilder {
        /// <summary>
        /// Example: start (0,1), shoulderEnd 10 and end 20 give membership 1 on [0,10], then a line
        /// from (10,1) down to (20,0); start.Y is the plateau height, not a zero point.
        /// </summary>
        public static BCFuzzySet createLeftShoulderSet(Vector2 start, float shoulderEnd, float end) {
            var parts = new BCFuzzySetPart[2];
            parts[0] = BCFuzzySetPart.create(start.X, shoulderEnd, new BCConstant2DFunction(start.Y));
            parts[1] = BCFuzzySetPart.create(shoulderEnd, end, new BCLinear2DFunction(new Vector2(shoulderEnd, start.Y), new Vector2(end, 0)));
            return new BCFuzzySet(parts);
        }

        public static BCFuzzySet createRightShoulderSet(float start, Vector2 shoulderStart, float end) {
            var parts = new BCFuzzySetPart[2];
            parts[0] = BCFuzzySetPart.create(start, shoulderStart.X, new BCLinear2DFunction(new Vector2(start, 0), shoulderStart));
            parts[1] = BCFuzzySetPart.create(shoulderStart.X, end, new BCConstant2DFunction(shoulderStart.Y));
            return new BCFuzzySet(parts);
        }

        /// <summary>
        /// The peak point ends the rising line and starts the falling one, so the two lines meet at
        /// peek.X.
        /// </summary>
        public static BCFuzzySet createTriangularSet(float start, Vector2 peek, float end) {
            var parts = new BCFuzzySetPart[2];
            parts[0] = BCFuzzySetPart.create(start, peek.X, new BCLinear2DFunction(new Vector2(start, 0), peek));
            parts[1] = BCFuzzySetPart.create(peek.X, end, new BCLinear2DFunction(peek, new Vector2(end, 0)));
            return new BCFuzzySet(parts);
        }

        /// <summary>
        /// Rises from 0 at start to planeHeight at planeStart, stays flat until planeEnd, then
        /// falls back to 0 at end.
        /// </summary>
        public static BCFuzzySet createTrapezoidalSet(float start, float planeStart, float planeHeight, float planeEnd, float end) {
            var parts = new BCFuzzySetPart[3];
            parts[0] = BCFuzzySetPart.create(start, planeStart, new BCLinear2DFunction(new Vector2(start, 0), new Vector2(planeStart, planeHeight)));
            parts[1] = BCFuzzySetPart.create(planeStart, planeEnd, new BCConstant2DFunction(planeHeight));
            parts[2] = BCFuzzySetPart.create(planeEnd, end, new BCLinear2DFunction(new Vector2(planeEnd, planeHeight), new Vector2(end, 0)));
            return new BCFuzzySet(parts);
        }
    }
}
