/*
 * Carries a callback, its argument and when to run it, with a cancel flag. recycled clears all
 * four so a pooled instance starts empty.
 */
using UnityEngine;
using System;

public class DelayTask : Pools.Poolable {
	public readonly int id;
    public bool cancelled = false;
    public float executeTimeStamp = 0;
    public object para;
    public Action<object> action;

	public static int seqId = 0;

	public DelayTask()
	{
		// Assigned only at construction, so a reused pooled instance keeps its first id.
		id = seqId++;
	}

    public virtual void init(bool isPooled)
    {

    }

    public virtual void recycled()
    {
        this.cancelled = false;
        this.executeTimeStamp = 0;
        this.para = null;
        this.action = null;
    }


}
