/*
 * Hands out single-bit ulong masks, 1 through 2^63, in ascending order from a queue, and returns 0
 * once all 64 are taken. returnMask queues a mask for reuse.
 */
using System;
using System.Collections.Generic;
using SyveVel.Util;

namespace Game.Game.Encounters
{
	public class BCULongMaskManager
	{
		private ulong[] identifiers = new ulong[64];
		private BCPooledLinkedList<ulong> freeQueue = new BCPooledLinkedList<ulong>();
		
		public BCULongMaskManager ()
		{
			for(int i = 0 ; i < 64 ; i++) {
				// Powers of two are exact in double, so i = 63 casts to 9223372036854775808
				// without rounding.
				identifiers[i] = (ulong)Math.Pow(2.0, i);
				freeQueue.AddLast(identifiers[i]);
			}
		}
		
		public ulong getFreeMask() {
			lock(this) {
				if(freeQueue.Count() == 0) {
					return 0;
				}
				LinkedListNode<ulong> node = freeQueue.First();
				freeQueue.Remove(node);
				return node.Value;
			}
		}
		
		public void returnMask(ulong mask) {
			freeQueue.AddLast(mask);
		}
	}
}
