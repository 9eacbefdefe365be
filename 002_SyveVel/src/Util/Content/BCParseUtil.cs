/*
 * Parses comma-separated text into numbers, colors, vectors and booleans. The numeric, color and
 * vector helpers accept one trailing comma. Floats are parsed with the en-US culture, so a period
 * is the decimal separator whatever the machine's locale is. A few special spellings such as
 * "1.#INF00" are mapped to infinities.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;

namespace SyveVel.Util.Content
{
	public class BCParseUtil
	{
	    public static CultureInfo enUs = new CultureInfo("en-US");

        /// <summary>
        /// The string is trimmed only to find and strip a trailing comma. After trimming, "1, 2,
        /// 3," splits into "1", " 2" and " 3", so the pieces keep their leading spaces.
        /// </summary>
        public static String[] unparseComma(String unparsed)
        {
            if (unparsed.Trim().EndsWith(","))
            {
                unparsed = unparsed.Trim().Substring(0, unparsed.Trim().Length - 1);
            }
            return unparsed.Split(',');
        }

        public static Color getColor(String unparsed) 
        {
            String[] unparsedParams = unparseComma(unparsed);
            // Expects four components in red, green, blue, alpha order, each from 0 to 255;
            // "255,0,0,255," gives opaque red.
            return new Color(byte.Parse(unparsedParams[0]),
                byte.Parse(unparsedParams[1]),
                byte.Parse(unparsedParams[2]),
                byte.Parse(unparsedParams[3]));
        }

        public static short getShort(String unparsed) 
        {
            // Unlike unparseComma, this does not trim, so a comma followed by a space stays in the
            // string passed to short.Parse.
            if (unparsed.EndsWith(","))
            {
                unparsed = unparsed.Substring(0, unparsed.Length - 1);
            }
            return short.Parse(unparsed);
        }

        public static int getInt(String unparsed) 
        {
            if (unparsed.EndsWith(","))
            {
                unparsed = unparsed.Substring(0, unparsed.Length - 1);
            }
            return int.Parse(unparsed);
        }

        public static float getFloat(String unparsed) 
        {
            if (unparsed.EndsWith(","))
            {
                unparsed = unparsed.Substring(0, unparsed.Length - 1);
            }
            return atof(unparsed);
        }

        /// <summary>
        /// Checks the exact special spellings before falling back to float.Parse with en-US. The
        /// IND and INF forms both map to an infinity with the matching sign.
        /// </summary>
        private static float atof(String unparsed) 
        {
            if (unparsed.Equals("-1.#IND00")) {
                return float.NegativeInfinity;
            } else if (unparsed.Equals("1.#IND00")) {
                return float.PositiveInfinity;
            } else if (unparsed.Equals("-1.#INF00")) {
                return float.NegativeInfinity;
            } else if (unparsed.Equals("1.#INF00")) {
                return float.PositiveInfinity;
            } else {
                return float.Parse(unparsed, enUs);
            }
        }

        public static Vector2 getVector2(String unparsed) 
        {
            String[] unparsedParams = unparseComma(unparsed);
            return new Vector2(getFloat(unparsedParams[0]),
                getFloat(unparsedParams[1]));
        }

        public static Vector3 getVector3(String unparsed) 
        {
            String[] unparsedParams = unparseComma(unparsed);
            return new Vector3(getFloat(unparsedParams[0]),
                getFloat(unparsedParams[1]), 
                getFloat(unparsedParams[2]));
        }

        public static Vector4 getVector4(String unparsed) 
        {
            String[] unparsedParams = unparseComma(unparsed);
            return new Vector4(getFloat(unparsedParams[0]),
                getFloat(unparsedParams[1]),
                getFloat(unparsedParams[2]),
                getFloat(unparsedParams[3]));
        }

        /// <summary>
        /// Any string containing the lowercase substring "true" is true, so "istrue" is true and
        /// "True" is false.
        /// </summary>
        public static bool getBoolean(String unparsed) 
        {
            if (unparsed.Contains("true"))
                return true;
            else
                return false;
        }

        public static float[] getFloatArray(string unparsed)
        {
            // A trailing comma is dropped as in the other helpers; "1,2," gives two values.
            string[] unparsedParams = unparseComma(unparsed);
            float[] returnParams = new float[unparsedParams.Length];
            for (int i = 0; i < returnParams.Length; i++)
            {
                returnParams[i] = getFloat(unparsedParams[i]);
            }
            return returnParams;
        }
	}
}
