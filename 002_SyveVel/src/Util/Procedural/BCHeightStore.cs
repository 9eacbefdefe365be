/*
 * Plain data holder: a width, a height and a growable list of byte heights.
 */
using System;
using System.Collections.Generic;

namespace SyveVel.Util.Procedural
{
    public class BCHeightStore
    {
        public int width;
        public int height;
        public List<Byte> heights = new List<Byte>();

        public BCHeightStore()
        { }
    }
}
