using SyveVel.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.AI.FuzzyLogic.FuzzySets
{
    /// <summary>
    /// Binary tree of ranges; a leaf holds a value and an inner node splits at partition.
    /// </summary>
    public class BCRange<T>
    {
        public float start;
        public float partition;
        public float end;
        
        public BCRange<T> startRange;
        public BCRange<T> endRange;

        public T defaultValue;
        public T value;

        public BCRange(float start, float end, T value, T defaultValue)
        {
            this.start = start;
            this.end = end;
            this.value = value;
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// Gets the value - from the most detailed retrievable range to the least.
        /// </summary>
        public T getValue(float param)
        {
            // Outside [start, end] the default is returned, not any child value.
            if (param < start || param > end)
            {
                return defaultValue;
            }

            // A NaN partition marks a leaf, so its own value is returned.
            if (float.IsNaN(partition))
            {
                return value;
            }

            // A param equal to the partition goes to the start side first.
            if (startRange!=null && param<=partition)
            {
                return startRange.getValue(param);
            }

            if (endRange != null && param >= partition)
            {
                return endRange.getValue(param);
            }

            return value;
        }
    }

    /// <summary>
    /// The encapsulation of a start and end with a function that 
    /// defines the values within these bounds. 
    /// </summary>
    public struct BCFuzzySetPart
    {
        public float start, end;
        public BC2DFunction function;

        public static BCFuzzySetPart create(float start, float end, BC2DFunction function)
        {
            BCFuzzySetPart result;
            result.start = start;
            result.end = end;
            result.function = function;
            
            return result;
        }
    }
    /// <summary>
    /// Describes a fuzzy set, which is the definition of a certain value within a fuzzy term
    /// The resulting value is a 1-dimensional graph of the value to the DOM(degree of membership)
    /// 
    /// if a value is not within the range, it will return the DEFAULT, or a NaN, which must be taken care of
    /// since it will mean that the value belongs to no fuzzy sets.
    /// </summary>
    public class BCFuzzySet
    {
        public float representativeValue;
        public float maxValue = float.NegativeInfinity;
        public float maxLength= float.NegativeInfinity;

        public static BC2DFunction ZERO = new BCConstant2DFunction(0);

        /// <summary>
        /// the main function to use for all stuff.
        /// </summary>
        public BCRange<BC2DFunction> mainRange;

        /// <summary>
        /// Parts must be ordered and non-empty; an empty array throws on parts[0].
        /// </summary>
        public BCFuzzySet(params BCFuzzySetPart[] parts)
        {
            // The root spans from the first part's start to the last part's end, with ZERO for any
            // param outside.
            mainRange = new BCRange<BC2DFunction>(parts[0].start, parts[parts.Length-1].end, ZERO, ZERO);
            mainRange.partition = float.NaN;
            setFunctionsImpl(mainRange, parts, 0, parts.Length-1);
        }

        /// <summary>
        /// Builds a balanced tree by halving the part index range, so lookup is logarithmic in the
        /// part count.
        /// </summary>
        private void setFunctionsImpl(BCRange<BC2DFunction> range, BCFuzzySetPart[] parts, int start, int end)
        {
            if (start == end)
            {
                range.value = parts[start].function;
                float mid_val = range.value.getRepresentativeValue(range.start, range.end);
                // A later part replaces the representative only if its peak is at least as high
                // and its plateau strictly wider.
                if (SyveVel.Common.BCMathUtil.gte(range.value.fX(mid_val), maxValue) && 
                    range.value.getRepresentativeValueLength(range.start, range.end) > maxLength)
                {
                    maxLength = range.value.getRepresentativeValueLength(range.start, range.end);
                    maxValue = range.value.fX(mid_val);
                    representativeValue = mid_val;
                }
                return;
            }

            int mid = start + (end-start) / 2;
            // Child ranges start as leaves through a default partition of 0, not NaN; leaves are
            // told apart by null children.
            range.startRange = new BCRange<BC2DFunction>(parts[start].start, parts[mid].end, ZERO, ZERO);
            range.endRange = new BCRange<BC2DFunction>(parts[mid+1].start, parts[end].end, ZERO, ZERO);
            // The split lies at the end of the middle part, so a shared boundary goes to the left
            // part.
            range.partition = parts[mid].end;

            setFunctionsImpl(range.startRange, parts, start, mid);
            setFunctionsImpl(range.endRange, parts, mid + 1, end);
        }

        public float getDOM(float val)
        {
            return mainRange.getValue(val).fX(val);
        }

        /// <summary>
        /// gets the center of mass of the entire set, given a clamp.
        /// </summary>
        public void getCenterOfMass(float clamp, out float center, out float mass)
        {
            // A zero clamp leaves no area, so return early instead of dividing 0 by 0.
            if (clamp == 0)
            {
                center = 0;
                mass = 0;
                return;
            }

            center = 0;
            mass = 0;
            getCenterOfMass(mainRange, clamp, ref center, ref mass);
            // If every part has zero mass under the clamp, this divides by zero.
            center /= mass;
        }

        /// <summary>
        /// Sums the area-weighted centers over leaves only; inner nodes just recurse.
        /// </summary>
        private void getCenterOfMass(BCRange<BC2DFunction> range, float clamp, ref float center, ref float mass)
        {
            if (range != null)
            {
                if (range.startRange == null && range.endRange == null)
                {
                    float loc_center, loc_mass;
                    range.value.getCenterOfMass(range.start, range.end, clamp, out loc_center, out loc_mass);
                    center += loc_center * loc_mass;
                    mass += loc_mass;
                }

                getCenterOfMass(range.startRange, clamp, ref center, ref mass);
                getCenterOfMass(range.endRange, clamp, ref center, ref mass);
            }
        }

        public void draw(GraphicsDevice device, Color color, Vector3 origin, float xScale)
        {
            draw(mainRange, device, color, origin, xScale);
        }

        private void draw(BCRange<BC2DFunction> range, GraphicsDevice device, Color color, Vector3 origin, float xScale)
        {
            if (range != null)
            {
                if (range.startRange == null && range.endRange == null)
                {
                    range.value.draw(range.start, range.end, device, color, origin, xScale);
                }

                draw(range.startRange, device, color, origin, xScale);
                draw(range.endRange, device, color, origin, xScale);
            }
        }
    }
}
