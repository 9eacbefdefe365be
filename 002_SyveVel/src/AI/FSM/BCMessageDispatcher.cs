/*
 * Delivers telegrams to state machines that a supplied getter finds by receiver id, and skips
 * receivers it returns null for. A message with zero or negative delay is handed over at once.
 * Otherwise it is stamped with a due time in seconds of total game time and queued.
 * dispatchDelayedMessages has to be called on each update to release due telegrams, earliest
 * first.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SyveVel.AI.FSM
{
	public class BCMessageDispatcher<T>
	{
		#region Members
		/// <summary>
		/// SortedList keeps its keys ascending, so index 0 always holds the earliest due time.
		/// </summary>
		private SortedList<double, List<BCTelegram>> telegramQueue = new SortedList<double,List<BCTelegram>>();
		private StateMachineGetter stateMachineGetter;

		#endregion

		#region Constructor
		public BCMessageDispatcher(StateMachineGetter stateMachineGetter)
		{
			this.stateMachineGetter = stateMachineGetter;
		}

		#endregion

		#region Helper Methods
		private void discharge(GameTime time, BCTelegram telegram)
		{
			BCStateMachine<T> machine = stateMachineGetter(telegram.receiverId);
			if (machine != null)
			{
				machine.handleMessage(time, telegram);
			}
		}
		#endregion

		#region Public Methods
		public void dispatchMessage(double delay, int sender, int receiver, int messageType, object messageData, GameTime time)
		{
			// The dispatch time of 0 stays only for immediate messages; delayed ones overwrite it
			// below.
			BCTelegram telegram = new BCTelegram(0, sender, receiver, messageType, messageData);
			if (delay <= 0)
			{
				discharge(time, telegram);
			}
			else
			{
				telegram.dispatchTime = time.TotalGameTime.TotalSeconds + delay;
				// The queue is keyed by dispatch time; messages due at the same time wait in the
				// order they were sent.
				List<BCTelegram> due;
				if (!telegramQueue.TryGetValue(telegram.dispatchTime, out due))
				{
					due = new List<BCTelegram>();
					telegramQueue.Add(telegram.dispatchTime, due);
				}
				due.Add(telegram);
			}
		}

		public void dispatchDelayedMessages(GameTime time)
		{
			double currentTime = time.TotalGameTime.TotalSeconds;
			// The test is strictly less-than, so a telegram due exactly now waits for a later
			// call. For example, a message sent at 10.0 s with delay 0.5 is due at 10.5 and goes
			// out on the first call whose total time is above 10.5.
			while (telegramQueue.Count > 0 && telegramQueue.Keys[0] < currentTime)
			{
				foreach (BCTelegram telegram in telegramQueue.Values[0])
				{
					discharge(time, telegram);
				}
				// The whole bucket is removed only after all of its telegrams have been
				// discharged.
				telegramQueue.RemoveAt(0);
			}
		}
		#endregion

		#region Delegates
		public delegate BCStateMachine<T> StateMachineGetter(int id);
		#endregion
	}
}
