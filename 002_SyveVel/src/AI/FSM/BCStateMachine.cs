/*
 * Drives an owner through states. Each update runs the global state's execute and then the current
 * state's. A message goes to the current state first and reaches the global state only if the
 * current one does not handle it. changeState exits the current and global states, installs the
 * new state and then enters both again. It records the old current state so revertToPreviousState
 * can switch back to it.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.AI.FSM{
	public class BCStateMachine<T>{
		private T owner;

		private BCState<T> currentState;
		private BCState<T> previousState;
		private BCState<T> globalState;

		public BCStateMachine(T owner){
			this.owner = owner;
		}

		public void setCurrentState(BCState<T> state){
			this.currentState = state;
		}

		public void setGlobalState(BCState<T> state){
			this.globalState = state;
		}

		public void update(GameTime time){
			if(globalState != null){
				globalState.execute(owner, time);
			}

			if(currentState != null){
				currentState.execute(owner, time);
			}
		}

		public bool handleMessage(GameTime time, BCTelegram telegram){
			if(currentState != null && currentState.onMessage(owner, time, telegram)){
				return true;
			}

			if(globalState != null && globalState.onMessage(owner, time, telegram)){
				return true;
			}
			
			return false;
		}

		public void changeState(BCState<T> newState){
			previousState = currentState;

			if(currentState != null){
				currentState.exit(owner);
			}

			if(globalState != null){
				globalState.exit(owner);
			}

			currentState = newState;

			// newState must not be null, because enter is called on it without a check.
			currentState.enter(owner);

			if(globalState != null){
				globalState.enter(owner);
			}
		}

		public void revertToPreviousState(){
			changeState(previousState);
		}

		public bool isInState(BCState<T> state){
			// Throws if no current state has been set yet.
			return currentState.Equals(state);
		}

		public BCState<T> getCurrentState() {
			return currentState;
		}

		public BCState<T> getGlobalState() {
			return globalState;
		}

		public BCState<T> getPreviousState() {
			return previousState;
		}
	}
}
