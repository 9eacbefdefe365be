/*
 * Shared state for a multithreaded octree cull: per-thread result lists keyed by thread name, the
 * tasks issued this frame, a pool that recycles cull tasks, and the planes to test against.
 */
using System;
using System.Collections.Generic;
using SyveVel.Common.Threading.Pool;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Sort.Octree
{
	public class BCOctreeData<T>
	{
		#region Members
		public List<string> threadNames = new List<string>();
		public Dictionary<string, BCPooledLinkedList<BCOctree<T>>> threadResults = new Dictionary<string,BCPooledLinkedList<BCOctree<T>>>();
		public BCPooledLinkedList<BCOctreeCullTask<T>> currentFrameTasks = new BCPooledLinkedList<BCOctreeCullTask<T>>(32);
		public BCObjectPool<BCOctreeCullTask<T>> tasksPool = new BCObjectPool<BCOctreeCullTask<T>>(new BCObjectPool<BCOctreeCullTask<T>>.Factory(BCOctreeData<T>.taskFactory), 32);
		public Plane[] planes;
		#endregion

		#region Object Factories
		/// <summary>
		/// Creates blank tasks for the pool; each one must be given init before it is performed.
		/// </summary>
		public static BCOctreeCullTask<T> taskFactory()
		{
			return new BCOctreeCullTask<T>();
		}		
		#endregion
	}
}
