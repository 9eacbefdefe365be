/*
 * Hands out turns in request order under a lock on the manager. A caller keeps a node reference:
 * its first isItMyTurn call queues a turn and returns false, and later calls return true once that
 * turn is at the head, removing it. update expires old turns and clear drops all, telling each
 * owner; turn objects are recycled through a pool.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SyveVel.Util
{
public class BCTurnManager
{
	private static BCTurn createTurn()
	{
		return new BCTurn();
	}

	private BCPooledLinkedList<BCTurn> turns = new BCPooledLinkedList<BCTurn>();
	private double maxTurnTime = 1.0d;
	private BCObjectPool<BCTurn> turnsPool = new BCObjectPool<BCTurn>(new BCObjectPool<BCTurn>.Factory(createTurn));

	public void clear()
	{
		lock (this)
		{
			LinkedListNode<BCTurn> current = turns.First();
			while (current != null)
			{
				LinkedListNode<BCTurn> next = current.Next;
				// Each owner is told of its lost turn before the turn object goes back to the
				// pool.
				current.Value.owner.forfeitTurn(current.Value);
				turnsPool.push(current.Value);
				current = next;
			}
			turns.clear();
		}
	}

	public bool isItMyTurn(BCTurnHolder caller, ref LinkedListNode<BCTurn> callersTurn, GameTime gameTime)
	{
		lock (this)
		{
			if (callersTurn == null)
			{
				BCTurn turn = turnsPool.pop();
				turn.owner = caller;
				turn.time = gameTime.TotalGameTime.TotalSeconds;
				callersTurn = turns.AddLast(turn);
				return false;
			}
			// Granting removes the node, so the next queued caller becomes the head and this
			// caller's reference is reset for a fresh request.
			if (turns.First() == callersTurn)
			{
				turnsPool.push(callersTurn.Value);
				turns.Remove(callersTurn);
				callersTurn = null;
				return true;
			}
			return false;
		}
	}

	public void forfeitTurn(ref LinkedListNode<BCTurn> callersTurn)
	{
		lock (this)
		{
			// A null reference or a node no longer in the list, such as one already expired by
			// update, is ignored.
			if (callersTurn != null && turns.contains(callersTurn))
			{
				turnsPool.push(callersTurn.Value);
				turns.Remove(callersTurn);
				callersTurn = null;
			}
		}
	}

	/// <summary>
	/// Drops turns older than maxTurnTime seconds, starting from the head. The scan stops at the
	/// first turn that is still fresh, because turns are appended in time order. This runs under
	/// the lock used by the other methods.
	/// </summary>
	public void update(GameTime gameTime)
	{
		lock (this)
		{
			LinkedListNode<BCTurn> current = turns.First();
			LinkedListNode<BCTurn> next;
			double timeNow = gameTime.TotalGameTime.TotalSeconds;
			while (current != null)
			{
				next = current.Next;
				// With maxTurnTime 1, a turn queued at 10.0 s is dropped at 11.5 s, since 1.5 > 1.
				if (timeNow - current.Value.time > maxTurnTime)
				{
					current.Value.owner.forfeitTurn(current.Value);
					turnsPool.push(current.Value);
					turns.Remove(current);
				}
				else
				{
					break;
				}
				current = next;
			}
		}
	}
}

}
