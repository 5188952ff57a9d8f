/// <summary>
/// Holds an array of AbstractState objects and tracks a current and previous index, switching by
/// exiting the old state and entering the new one. A switch happens at once, or, when requested
/// with byManager, it is queued and applied at the end of the next update call, after the current
/// state's per-frame work. Subclasses supply the array through the protected init, and an optional
/// callback hears every switch.
/// </summary>
public abstract class StateManager {

	// the two params represent the old cur state index and new cur state index.
	public delegate void StateSwitchCallBack(int oldIndex , int newIndex);
    private StateSwitchCallBack stateSwitchCallBack;

	public void setStateSwitchCallBack(StateSwitchCallBack callBack){
		stateSwitchCallBack = callBack;
	}

	public abstract void init();
	private AbstractState[] states;
	protected int currentIndex = -1;
	protected int lastIndex = -1;
	/// <summary>
	/// Index queued by switchState(..., true), or -1 for none; a later request overwrites an
	/// earlier one before it is applied.
	/// </summary>
	private int stateSwitchTask = -1;

	protected void init(AbstractState[] states , int initState){
		clearAllState();
		this.states = states;
		if(initState >= 0){
			// Because clearAllState set currentIndex to -1, the first state is entered without any
			// state being exited.
			switchState(initState);
		}
	}

	public virtual void clearAllState(){
		states = null;
		currentIndex = -1;
		lastIndex = -1;
	}

	public virtual void switchState(int stateIndex){
		switchState(stateIndex , false);
	}

	public void switchState(int stateIndex , bool byManager){
		if(byManager){
			stateSwitchTask = stateIndex;
		}else{
			// Switching to the current index does nothing, so the state is not re-entered.
			if(stateIndex == currentIndex){
				return;
			}
			if(stateIndex >= 0 && stateIndex < states.Length){
				// The callback runs before the indices change, and the old state's exit then
				// precedes the new state's entry.
				if(stateSwitchCallBack != null){
					stateSwitchCallBack(currentIndex , stateIndex);
				}
				lastIndex = currentIndex;
				currentIndex = stateIndex;
                AbstractState lastState = getLastState();
                AbstractState currentState = getCurrentState();
                if (lastState != null) {
                    lastState.exitState();
                }
                currentState.enterState();
            }else{
				UnityEngine.Debug.LogError("attemp to enter invalid state, stateIndex:"+stateIndex);
			}
		}
    }

    private void updateState(){
		UpdatableState uSta = getCurrentState() as UpdatableState;
		if(uSta != null){
			uSta.update();
		}
	}

	private void checkAndDoStateSwitch(){
		if(stateSwitchTask >= 0){
			int requestSwitch = stateSwitchTask;
			stateSwitchTask = -1;
			switchState(requestSwitch);
		}
	}


	public void update(){
		updateState();
		// must be last call of this method.
		checkAndDoStateSwitch();
	}

	protected AbstractState getState(int stateIndex){
		if(stateIndex >= 0 && stateIndex < states.Length){
			return states[stateIndex];
		}
		return null;
	}

	public int indexOf(AbstractState state){
		for(int i = 0;i<states.Length;i++){
			if(state == states[i]){
				return i;
			}
		}
		return -1;
	}

	public int getStateNum(){
		if(states == null){
			return 0;
		}
		return states.Length;
	}
	
	public int getCurrentStateIndex(){
		return currentIndex;
	}

	public AbstractState getCurrentState(){
		return getState(currentIndex);
	}

	public int getLastStateIndex(){
		return lastIndex;
	}

	public AbstractState getLastState(){
		return getState(lastIndex);
	}

}
