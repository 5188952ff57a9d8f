/*
 * Lets other code switch off the pause button's collider for a given time.
 */
using UnityEngine;
using System;

public class PauseButton : MonoBehaviour {
	//引用
	public BoxCollider collider;

	void Start () {
		//它引用的对象之间，有联系
		collider = gameObject.GetComponent<BoxCollider>();
	}
	
	void Update () {
		
	}

	//******************************
	//暂时禁用暂停按钮
	public void disableFor(float duration,bool useRealTime)
	{
		if(collider!=null)
		{
			collider.enabled = false;
			// A Match delay task turns the collider back on after duration, with useRealTime
			// passed along. Without a collider nothing happens.
			Match.addDelayTask(
				(System.Object Object)=>{
					collider.enabled = true;
				},
		       	duration,useRealTime);
		}
	}
}
