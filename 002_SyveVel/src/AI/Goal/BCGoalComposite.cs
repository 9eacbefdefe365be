using System.Collections.Generic;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using SyveVel.AI.FSM;

namespace SyveVel.AI.Goal{
	public abstract class BCGoalComposite : BCGoal{

		private BCPooledLinkedList<BCGoal> subGoalList;

		public BCGoalComposite(object owner) : this(owner, 0){}

		public BCGoalComposite(object owner, int expectedSubgoals) : base(){
			subGoalList = new BCPooledLinkedList<BCGoal>(expectedSubgoals);
		}

		/// <summary>
		/// Only the front subgoal sees messages. An empty list returns false.
		/// </summary>
		public override bool handleMessage(GameTime time, BCTelegram telegram){
			return subGoalList.Count() > 0 && subGoalList.First().Value.handleMessage(time, telegram);
		}

		/// <summary>
		/// Adding any subgoal resets it and puts this composite's status back to ACTIVE.
		/// </summary>
		public override void addSubgoalBottom(BCGoal subgoal, GameTime gameTime){
			subgoal.reset(gameTime);

			subGoalList.AddLast(subgoal);
			status = BCGoalStatus.ACTIVE;
		}

		public override void addSubgoalTop(BCGoal subgoal, GameTime gameTime){
			subgoal.reset(gameTime);

			subGoalList.AddFirst(subgoal);
			status = BCGoalStatus.ACTIVE;
		}

		public void removeAllSubgoals(GameTime time){
			while(subGoalList.Count() > 0){
				LinkedListNode<BCGoal> head = subGoalList.First();

				head.Value.terminate(time);
            
				subGoalList.Remove(head);
			}
		}

		/// <summary>
		/// Pops from the front only while status is COMPLETED or FAILED. The first goal with another
		/// status stops the sweep, even if goals behind it are COMPLETED or FAILED.
		/// </summary>
		protected void removeInvalidGoals(GameTime time){
			while(subGoalList.Count() > 0){
				LinkedListNode<BCGoal> head = subGoalList.First();

				if(head.Value.status == BCGoalStatus.COMPLETED || head.Value.status == BCGoalStatus.FAILED){
					head.Value.terminate(time);
            
					subGoalList.Remove(head);
				}else{
					break;
				}
			}
		}

		protected int processAllSubgoals(GameTime time){
			removeInvalidGoals(time);

			if(subGoalList.Count() > 0){
				LinkedListNode<BCGoal> head = subGoalList.First();
				
				int subgoalStatus = head.Value.process(time);

				// A front goal returning COMPLETED with more goals queued reports ACTIVE, so the
				// composite keeps running. The finished goal is removed on the next call. An empty
				// list returns COMPLETED.
				if(subgoalStatus == BCGoalStatus.COMPLETED && subGoalList.Count() > 1){
					return BCGoalStatus.ACTIVE;
				}else{
					return subgoalStatus;
				}
			}else{
				return BCGoalStatus.COMPLETED;
			}
		}
	}
}
