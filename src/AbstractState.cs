/*
 * Base for states held by a StateManager: entering records the time and sets an entered flag,
 * exiting clears the flag, and the two together give how long the current visit has lasted.
 */
using UnityEngine;


public class AbstractState {

	protected readonly StateManager stateM;
	private float enterTimeStamp;
	private bool stateEntered;

	public AbstractState(StateManager stateM){
		this.stateM = stateM;
	}


	public float getEnterTimeStamp(){
		return enterTimeStamp;
	}

	public virtual void enterState(){
		enterTimeStamp = Time.time;
		stateEntered = true;
	}

	public float getStatusDuration(){
		// Returns -1 while not entered, so callers can tell an inactive state from one entered
		// this very frame, which gives 0.
		if(isStateEntered()){
			return Time.time - getEnterTimeStamp();
		}
		return -1;
	}

	public bool isStateEntered(){
		return stateEntered;
	}

	public virtual void exitState(){
		stateEntered = false;
	}
	
	public StateManager getStateManager(){
		return stateM;
	}
	protected virtual bool enableLog(){
		return false;
	}
}
