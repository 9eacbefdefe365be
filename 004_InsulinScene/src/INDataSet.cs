/*
 * Mutable per-frame container of view data shared by scene code: a view matrix, frustum planes, a
 * game time and a pooled list of visible octree nodes.
 */
using System;

using Microsoft.Xna.Framework;

using SyveVel.Util;

using Insulin.Scene.Object;
using SyveVel.Util.Sort.Octree;
using SyveVel.Common;

namespace Insulin.Scene
{
    public class INDataSet<D>
    {
        public Matrix viewMatrix;
        /// <summary>
        /// The array is allocated once, so callers fill the planes in place.
        /// </summary>
        public Plane[] frustum = new Plane[6];

        public GameTime gameTime = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, false);
        public BCPooledLinkedList<BCOctree<INSceneNode<D>>> visibleNodes = new BCPooledLinkedList<BCOctree<INSceneNode<D>>>(64);
    }
}
