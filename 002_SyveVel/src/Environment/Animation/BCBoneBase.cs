/*
 * Node of a bone tree holding its child bones, an integer index and an offset matrix.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SyveVel.Environment.Animation
{
    public class BCBoneBase
    {
        public List<BCBoneBase> children = new List<BCBoneBase>();
        public int index;
        public Matrix offset;
    }
}
