/*
 * Holds a skeleton as bone count, root bone and a map from integer key to bone; the constructor
 * replaces the initializer's empty map with the given one.
 */
using System;
using System.Collections.Generic;

namespace SyveVel.Environment.Animation
{
    public class BCSkeletonBase
    {
        public int boneCount;

        public BCBoneBase root;

        public Dictionary<int, BCBoneBase> boneDictionary = new Dictionary<int, BCBoneBase>();

        public BCSkeletonBase(int boneCount, BCBoneBase root, Dictionary<int, BCBoneBase> boneDictionary)
        {
            this.boneCount = boneCount;
            this.root = root;
            this.boneDictionary = boneDictionary;
        }
    }
}
