/*
 * Keeps a short log of touch drags on this UI object that other game code can read. onPressed
 * opens a DragLog on each press and closes that touch's open log on release. onDrag records the
 * latest point and time, and getLatestDragLog returns the newest entry. Times come from
 * Time.realtimeSinceStartup, so logs keep working while Time.timeScale is 0. registe and unRegiste
 * let other components add their own press and drag handlers to the same listener.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragDetector : MonoBehaviour {
	//引用
	public Stage stage; 
	UIEventListener listener;
	BoxCollider boxCollider;

	//方法初始化
	void Start () {
		//它引用的对象之间，有联系
		listener = UIEventListener.Get(gameObject);
		listener.onPress += onPressed;
		listener.onDrag += onDrag;
		//游戏本身引用
		dragLogs = new List<DragLog>();
	}
	
	//方法更新
	void Update () {
		
	}

	//*******************************
	//注册拖动输入事件
	public void registe( UIEventListener.BoolDelegate pressDel,UIEventListener.VectorDelegate dragDel )
	{
		if(listener == null)
		{
			listener = UIEventListener.Get(gameObject);
		}
		if(pressDel != null)
		{
			listener.onPress += pressDel;
		}
		if(dragDel != null)
		{
			listener.onDrag += dragDel;
		}
	}
	
	//*******************************
	//反注册拖动输入事件
	public void unRegiste( UIEventListener.BoolDelegate pressDel,UIEventListener.VectorDelegate dragDel  )
	{
		// This uses the listener without a null check, so it must only be called after Start or registe.
		if(pressDel != null)
		{
			listener.onPress -= pressDel;
		}
		if(dragDel != null)
		{
			listener.onDrag -= dragDel;
		}
	}
	//*********************************************************
	//*********************************************************
	//一个拖动过程，就对应一个log
	public class DragLog
	{
		public int   touchId;
		public Vector2 dragStartPoint;
		public Vector2 draggingPoint;
		public Vector2 dragEndPoint;
		public float   dragStartTime = -1;
		public float   draggingTime = -1;
		public float   dragEndTime = -1;

		//*******************************
		//是否知道了拖动方向
		public bool hasDragDir()
		{
			// A log has a direction only once it has a start and at least one drag sample; -1
			// marks a time that has not been set.
			if(dragStartTime < 0f)
			{
				return false;
			}
			
			if(draggingTime < 0f)
			{
				return false;
			}
			
			Vector3 dir = draggingPoint - dragStartPoint;
			// Movement under 0.00001 squared units counts as no movement.
			return dir.sqrMagnitude>0.00001f;
		}
		
		//*******************************
		//得到拖动方向
		public Vector2 getDragDir()
		{
			Vector2 endPoint = draggingPoint;
			// An ended log uses the release point and an open log uses the last drag point. No
			// movement gives a zero vector.
			if(dragEndTime > 0f)
			{
				endPoint = dragEndPoint;
			}

			return (endPoint - dragStartPoint).normalized;
		}
	}
	
	//*******************************
	//*******************************
	public void onPressed(GameObject go,bool isPressed)
	{
		// pressed and careTouchId follow the first touch that went down, and only the release of
		// that same touch clears pressed.
		if (!pressed && isPressed)
		{
			pressed = true;
			careTouchId = UICamera.currentTouchID;
		}
		
		if (pressed && !isPressed && (UICamera.currentTouchID == careTouchId) )
		{
			pressed = false;
		}
		
		if (isPressed)
		{
			DragLog log = new DragLog();
			log.touchId = UICamera.currentTouchID;
			log.dragStartPoint = UICamera.currentTouch.pos;
			log.dragStartTime = Time.realtimeSinceStartup;
			dragLogs.Add(log);
			stage.gameUI.dragHint.stopSlider();

			// Dropping the oldest entry at two leaves one log after each press, so only the newest
			// drag is kept. Example: with one log, a new press makes two, and index 0 is removed.
			if(dragLogs.Count >= 2)
			{
				dragLogs.RemoveAt(0);
			}
		}
		else
		{
			// Only an open log for this touch is closed; a release with no open log is ignored.
			DragLog log = getDragLog(UICamera.currentTouchID);
			if(log != null)
			{
				log.dragEndTime = Time.realtimeSinceStartup;
				log.dragEndPoint = UICamera.currentTouch.pos;
			}
		}
	}
	
	//*******************************
	//*******************************
	public void onDrag(GameObject go, Vector2 delta)
	{
		if (pressed && careTouchId == UICamera.currentTouchID)
		{
			Vector3 delta3;
			delta3 = new Vector3();
			delta3.x = -delta.x;
			delta3.y = delta.y;
			delta3.z = 0;
		}
		// Drag samples go into this touch's open log, if there is one.
		DragLog log = getDragLog(UICamera.currentTouchID);
		if(log != null)
		{
			log.draggingPoint = UICamera.currentTouch.pos;
			log.draggingTime = Time.realtimeSinceStartup;
		}
	}

	public void deleteDrag()
	{
		while(dragLogs.Count>0)
		{
			dragLogs.RemoveAt(0);
		}
	}
	
	//*******************************
	//根据touchId找到对应的log
	private DragLog getDragLog(int touchId)
	{
		// Returns the first log for the touch whose end time is still -1.
		for(int i=0;i<dragLogs.Count;i++)
		{
			DragLog log = dragLogs[i];
			if(log.touchId == touchId)
			{
				if(log.dragEndTime<0f)//还没有结束
				{
					return log;
				}
			}
		}
		
		return null;
	}
	
	//*******************************
	//调试拖动日志
	private void debugDragLogs()
	{
		for(int i=0;i<dragLogs.Count;i++)
		{
			DragLog log = dragLogs[i];
			Debug.Log("dragLogs["+i+"]-----------");
			Debug.Log("startPoint:"+log.dragStartPoint+" startTime:"+log.dragStartTime);
			
			Debug.Log("ingPoint:"+log.draggingPoint+" ingTime:"+log.draggingTime);
			Debug.Log("endPoint:"+log.dragEndPoint+" endTime:"+log.dragEndTime);
		}
	}
	
	//*******************************
	//得到最后的拖动日志
	public DragLog getLatestDragLog()
	{
		// Null when no press has been logged, or after deleteDrag.
		if(dragLogs.Count>0)
		{
			return dragLogs[dragLogs.Count-1];
		}
		else
		{
			return null;
		}
	}
	
	private List<DragLog> dragLogs;
	
	private int   careTouchId;
	private bool  pressed = false;
}
