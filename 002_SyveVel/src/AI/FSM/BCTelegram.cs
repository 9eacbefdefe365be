/*
 * Holds one message passed to a state machine: sender and receiver ids, an integer type, an
 * untyped payload and the time it is due.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.AI.FSM
{
	public class BCTelegram
	{
		/// <summary>
		/// Seconds of total game time at which a delayed message becomes due.
		/// </summary>
		public double dispatchTime;
		public int senderId;
		public int receiverId;
		public int messageType;
		public object messageData;

		public BCTelegram(double dispatchTime, int senderId, int receiverId, int messageType, object messageData)
		{
			this.senderId = senderId;
			this.receiverId = receiverId;
			this.messageType = messageType;
			this.dispatchTime = dispatchTime;
			this.messageData = messageData;
		}
	}
}
