/*
 * Turns a player from its rotation at init to a target rotation by spherical interpolation, after
 * an optional start delay. init records both rotations and timestamps and returns the estimated
 * time. updateRotateTo must be called every frame; once the rotation matches the target within
 * tolerance, rotatedToEnd marks the turn done and fires the callback once.
 */
using UnityEngine;

public class RotateTo
{
	public Player rotatePlayer;
	public float rotateSpeed;
	public Quaternion toRotation;
	public Quaternion fromRotation;
	public RotateCallBack rotateCallBack;
	public float startTimeStamp;
	public float rotateTimeStamp;
	public bool arriveDestAngle = true;
	
	public RotateTo()
	{
	}
	
	public void reset()
	{
		rotatePlayer = null;
		rotateSpeed = 1;
		toRotation = Quaternion.identity;
		fromRotation = Quaternion.identity;
		
		rotateCallBack = null;
		arriveDestAngle = true;
		startTimeStamp = -1;
		rotateTimeStamp = -1;
		
	}
	
	public delegate void RotateCallBack(Quaternion target, float timeUsed, float delayTime);
	public float init(Player player, Quaternion target, RotateCallBack callBack, float rSpeed)
	{
		return init(player, target, callBack, rSpeed, -1);
	}
	
	public float init(Player player, Quaternion target, RotateCallBack callBack, float rSpeed, float delayTime)
	{
		
		// Negative delays clamp to 0, and a negative rSpeed falls back to the player's raw rotate
		// speed. Returns getSlerpTime for the angle plus the delay.
		delayTime = Mathf.Clamp(delayTime, 0, float.MaxValue);
		rotatePlayer = player;
		fromRotation = player.transform.rotation;
		toRotation = target;
		rotateSpeed = rSpeed;
		if(rotateSpeed < 0) rotateSpeed = player.getRawRotateSpeed();
		rotateCallBack = callBack;
		arriveDestAngle = false;
		
		startTimeStamp = Time.time;
		rotateTimeStamp = Time.time + delayTime;
		
		float angle = Quaternion.Angle(fromRotation, toRotation);
		return MathU.getSlerpTime(angle, rotateSpeed) + delayTime;
	}
	
	public void updateRotateTo()
	{
		if(arriveDestAngle)
			return;
		
		//runtime don't include delay startTime
		float runtime = Time.time - rotateTimeStamp;
		if(runtime >= 0)
		{
			Transform trans = rotatePlayer.transform;
			// Slerp's t grows by rotateSpeed/180 per second, so the turn always ends after
			// 180/rotateSpeed seconds whatever the angle; at 90 that is 2 s.
			float slerpSpeed = rotateSpeed / 180;
			trans.rotation = Quaternion.Slerp (fromRotation, toRotation, runtime * slerpSpeed);
			
			float dot = Quaternion.Dot (trans.rotation, toRotation);
			// q and -q are the same rotation, so the dot product's sign is dropped before
			// comparing with 1.
			dot = dot < 0 ? -dot: dot;
			if(MathU.fEqual(dot, 1))
			{
				rotatedToEnd();
			}
		}
		else
		{
			//delay
		}
	}
	
	private void rotatedToEnd()
	{
		arriveDestAngle = true;
		if(rotateCallBack != null)
		{
			// The exact target is applied only when a callback is set; otherwise the last slerped
			// rotation stays.
			rotatePlayer.transform.rotation = toRotation;
			RotateCallBack checkObj = rotateCallBack;
			rotateCallBack = null;
			//delay time is the deltatime from setRotateState to rotate action is begin
			float delay = rotateTimeStamp - startTimeStamp;
			checkObj(toRotation, Time.time - rotateTimeStamp, delay);
		}
	}
}
