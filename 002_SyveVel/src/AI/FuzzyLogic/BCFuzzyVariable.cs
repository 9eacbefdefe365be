/*
 * An abstract fuzzy variable that turns a crisp input into a degree of membership for each of its
 * named sets. Subclasses supply the input through getValue, unless setBaseConfidence overrides it.
 * fuzzify stores one membership value per set in forcedValues. getDOM reads a stored value, and
 * orWithValue raises one. defuzzify hands the sets and those stored values to a strategy, which
 * turns them back into a crisp number.
 */
using System;
using System.Collections.Generic;
using SyveVel.AI.FuzzyLogic.FuzzySets;
using SyveVel.AI.FuzzyLogic.Defuzzification;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.AI.FuzzyLogic
{
    public abstract class BCFuzzyVariable
    {
        /// <summary>
        /// Sets are looked up by name. setKeys keeps the order in which sets were added, so
        /// fuzzify, reset, draw and defuzzify always visit the sets in that order.
        /// </summary>
        private Dictionary<string, BCFuzzySet> sets=new Dictionary<string,BCFuzzySet>();
        private List<string> setKeys = new List<string>();
        /// <summary>
        /// The current membership of each set, written by fuzzify, reset, getDOM and orWithValue.
        /// </summary>
        private Dictionary<string, float> forcedValues=new Dictionary<string,float>();
        /// <summary>
        /// NaN means there is no override. It is tested with float.IsNaN, because NaN never
        /// compares equal to itself.
        /// </summary>
        private float baseConfidence = float.NaN;

        /// <summary>
        /// The range starts inverted so that the first added set fixes both bounds. For example,
        /// sets spanning 0..10 and 5..20 widen it to 0..20.
        /// </summary>
        protected float minRange = float.PositiveInfinity;
        protected float maxRange = float.NegativeInfinity;

        public string name;

        public BCFuzzyVariable(string name)
        {
            this.name = name;
        }

        public void addSet(string name, BCFuzzySet set)
        {
            if (set.mainRange.start < minRange)
            {
                minRange = set.mainRange.start;
            }
            if (set.mainRange.end > maxRange)
            {
                maxRange = set.mainRange.end;
            }
            // A duplicate name makes Dictionary.Add throw here, after the range has already been
            // widened but before setKeys changes.
            sets.Add(name, set);
            setKeys.Add(name);
        }

        private void checkSet(string name)
        {
            if (!sets.ContainsKey(name))
            {
                throw new Exception("Fuzzy variable " + this.name + " doesn't contain a fuzzy set " + name);
            }
        }

        public void setBaseConfidence(float baseConfidence)
        {
            this.baseConfidence = baseConfidence;
        }

        public void unsetBaseConfidence()
        {
            this.baseConfidence = float.NaN;
        }

        public abstract float getValue();

        public void fuzzify()
        {
            // The override, when one is set, replaces getValue for every set in this pass.
            float baseValue = baseConfidence;
            if (float.IsNaN(baseConfidence))
            {
                baseValue = getValue();
            }
            for( int i=0; i < setKeys.Count; i++ )
            {
                string setName=setKeys[i];
                BCFuzzySet set = BCGeneralUtil.getValues<BCFuzzySet>(sets, setName);
                setValue(setName, set.getDOM(baseValue));
            }
        }

        public void reset()
        {
            for( int i=0; i < setKeys.Count; i++ )
            {
                string  key = setKeys[i];
                BCGeneralUtil.getValues<BCFuzzySet>(sets, key);

                setValue( key, 0f);
            }
        }

        /// <summary>
        /// With no stored value, the membership is computed from getValue and kept. This path does
        /// not use baseConfidence.
        /// </summary>
        public float getDOM(string name)
        {
            checkSet(name);
            if (!forcedValues.ContainsKey(name))
            {
                BCFuzzySet set = BCGeneralUtil.getValues<BCFuzzySet>(sets, name);
                setValue(name, set.getDOM(getValue()));
            }
            return BCGeneralUtil.getValues<float>(forcedValues, name);
        }

        private void setValue(string name, float value)
        {
            checkSet(name);
            // The old entry is removed first, because Dictionary.Add throws when the key already
            // exists.
            if (forcedValues.ContainsKey(name))
            {
                forcedValues.Remove(name);
            }
            forcedValues.Add(name, value);
        }

        /// <summary>
        /// A fuzzy OR taken as the maximum. If the stored value is 0.3 and value is 0.6, the result
        /// is 0.6. If the stored value is 0.8, it stays 0.8. If nothing is stored yet, nothing
        /// changes.
        /// </summary>
        public void orWithValue(string name, float value)
        {
            checkSet(name);
            if (forcedValues.ContainsKey(name) && BCGeneralUtil.getValues<float>(forcedValues, name) < value)
            {
                forcedValues.Remove(name);
                forcedValues.Add(name, value);
            }
        }

        public float defuzzify(BCDefuzzificationStrategy strategy)
        {
            // Passing this lets the strategy read each set's stored membership through getDOM.
            return strategy.defuzzify(this, setKeys, sets);
        }

        public void draw(GraphicsDevice device, GameTime gameTime, Color color, Vector3 origin, float xScale)
        {
            for( int i=0; i < setKeys.Count; i++ )
            {
                string key = setKeys[i];
                drawSet(BCGeneralUtil.getValues<BCFuzzySet>(sets, key), BCGeneralUtil.getValues<float>(forcedValues, key), device, gameTime, color, origin, xScale);
            }
        }

        private void drawSet(BCFuzzySet set, float clamp, GraphicsDevice device, GameTime gameTime, Color color, Vector3 origin, float xScale)
        {
            set.draw(device, color, origin, xScale);
        }
    }
}
