/*
 * Runs per-tick actions for one owner. addAction ignores null and already-held actions and gives
 * each added action its holder through actionAdded. Each update asks every action whether it has
 * finished, then removes the finished ones, telling each it completed and handing it to the pool.
 * removeAction by name stops early and reports completed as false.
 */
using UnityEngine;
using System.Collections.Generic;

public class Action :  Pools.Poolable{

	public string name = "defaultName";

	protected ActionHolder holder;

	public virtual void actionAdded(ActionHolder holder){
		this.holder = holder;
	}
	
	//return true completed action
	public virtual bool update() {
		return true;
	}
	
	public virtual void actionRemoved(bool completed) {
		
	}

    public virtual void init (bool isPooled)
    {
        
    }

    public virtual void recycled()
    {
        
    }
}

public class ActionHolder {
	private List<Action> actions = new List<Action>();
	//using temp actions avoid list edit exception
	private List<Action> tempActions = new List<Action>();
	public ActionHolder(){

	}

	public void addAction(Action action) {

		if (action != null && !actions.Contains(action)) {
			actions.Add(action);
			action.actionAdded(this);
		}
	}

	public void removeAction(string name)
	{
		for (int i = 0; i < actions.Count; i++)
		{
			Action action = actions[i];
			// The static string.Equals accepts null names; names need not be unique, so only the
			// first match is removed.
			if (string.Equals(action.name, name)) {
				removeAction(action, false);
				break;
			}
		}
	}

	private void removeAction(Action action, bool completed) {
		// The action leaves the list before its callback and recycling, so it is gone from the
		// holder by the time recycled() runs.
		actions.Remove(action);
		action.actionRemoved(completed);

        //if pooled obj auto recycle
        if (typeof(Pools.Poolable).IsInstanceOfType(action))
        {
            // Pools.recycle only resets and stores the action if a pool already exists for its
            // exact runtime type.
            Pools.recycle(action);
        }
    }

	public void update() {

		tempActions.Clear();
		// Count is re-read on every pass, so an action added during another action's update is
		// also updated in this same tick.
		for (int i = 0; i < actions.Count; i++) {
			Action action = actions[i];
			if (action.update()) {
				tempActions.Add(action);
			}
		}

        for (int i = 0; i < tempActions.Count; i++) {
			Action action = tempActions[i];
			removeAction(action, true);
		}
	}


}
