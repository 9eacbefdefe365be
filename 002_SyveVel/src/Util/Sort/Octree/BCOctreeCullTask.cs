/*
 * A pooled worker task that culls one subtree of an octree, identified by depth and child number.
 * perform finds or creates the result list for the current thread, keyed by thread name in the
 * shared BCOctreeData. It then has the octree add visible nodes to that list. The parameterless
 * constructor lets the pool make blank tasks, which init fills before each use.
 */
using System.Threading;
using SyveVel.Common.Threading.Pool;
using SyveVel.Common.Bounding;
using SyveVel.Common.Bounding.Cube;
using Microsoft.Xna.Framework;
using SyveVel.Common.Threading;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Sort.Octree
{
	public class BCOctreeCullTask<T> : BCSyncWorkerTask
	{
		#region Members
		private BCOctree<T> octree;
		private BCOctreeData<T> octreeData;
		private BCPooledLinkedList<BCOctree<T>> result;
		private bool ignoreEmpties;
		private int depth;
		private int childNumber;
		#endregion

		#region Constructors
		public BCOctreeCullTask() { }

		public BCOctreeCullTask(BCSyncWorkerTask parentTask, ref BCOctree<T> octree, ref BCOctreeData<T> octreeData, bool ignoreEmpties, int depth, int childNumber)
		{
			init(parentTask, ref octree, ref octreeData, ignoreEmpties, depth, childNumber);
		}
		#endregion

		#region Initialization
		public void init(BCSyncWorkerTask parentTask, ref BCOctree<T> octree, ref BCOctreeData<T> octreeData, bool ignoreEmpties, int depth, int childNumber)
		{
			init(parentTask);
			this.octree = octree;
			this.octreeData = octreeData;
			this.ignoreEmpties = ignoreEmpties;
			this.depth = depth;
			this.childNumber = childNumber;
		}
		#endregion

		#region Overrides
		public override void perform()
		{
			// The lock guards the shared dictionary, since several workers may register at the
			// same time. The traversal itself runs outside the lock and writes into this thread's
			// own list.
			lock (octreeData.threadResults)
			{
				if (!octreeData.threadResults.ContainsKey(Thread.CurrentThread.Name))
				{
					// threadNames records each thread in the order it first appears, alongside the
					// list created for it.
					octreeData.threadNames.Add(Thread.CurrentThread.Name);
					octreeData.threadResults.Add(Thread.CurrentThread.Name, new BCPooledLinkedList<BCOctree<T>>(64));
				}

				octreeData.threadResults.TryGetValue(Thread.CurrentThread.Name, out result);
			}
			octree.getVisibleMultithreaded(this, ref octreeData, ref result, ignoreEmpties, depth, childNumber);
		}
		#endregion
	}
}
