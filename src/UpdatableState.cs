/// <summary>
/// Adds a per-frame hook that StateManager.update calls for the current state.
/// </summary>
public class UpdatableState : AbstractState {

	public UpdatableState(StateManager m):base(m){

	}

	public virtual void update(){
	}

}
