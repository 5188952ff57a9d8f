/*
 * Moves a player in a straight line from its position at init to a destination over a time derived
 * from speed, after an optional start delay, shaping progress with an easing curve. init records
 * the path and timestamps and returns the total time. updateMovingTo must be called every frame:
 * once the delay passes it starts the run animation and places the player on the eased path. When
 * progress completes it calls moveToEnd, which snaps to the destination and fires the callback
 * once. stopMoving cancels a move and getMoveTimeLeft reports the time remaining.
 */
using UnityEngine;
using System;

public class MoveTo
{
	public Vector3 fromPos;
	public Vector3 dest;
	public float planRunTime;
	public float startTimeStamp;
	public float runTimeStamp;
	public MoveCallBack moveCallBack;
	public float aniPlaySpeed = 1;
	public Player movePlayer;
	/// <summary>
	/// True means idle: updateMovingTo does nothing and getMoveTimeLeft returns -1.
	/// </summary>
	public bool arriveDest = true;
	private Interpolation.InterFun fun;
	private bool playAni = true;
	private bool runStarted = false;
	/// <summary>
	/// Default curve, built on first use and shared by all instances, used when no curve is passed.
	/// </summary>
	private static Interpolation.InterFun defaultFun;
	
	public MoveTo()
	{
	}
	
	public void reset()
	{
		fromPos = Vector3.zero;
		dest = Vector3.zero;
		planRunTime = 0;
		arriveDest = true;
		startTimeStamp = -1;
		runTimeStamp = -1;
		moveCallBack = null;
		movePlayer = null;
		fun = null;
		playAni = true;
		runStarted = false;
	}
	
	public delegate void MoveCallBack(Vector3 dest, float timeUsed, float delayTime);
	public float init(Player player, float speed, Vector3 dest, MoveCallBack callBack, bool playRunAni, Interpolation.InterFun fun)
	{
		return init(player, speed, dest, callBack, playRunAni, fun, -1);
	}
	
	private static float x0 = -0.3f;
	/// <summary>
	/// Returns delay plus distance/speed; e.g. 6 units at speed 4 with a 0.5 s delay returns 2.0. A
	/// zero distance gives zero run time, so the move ends on the first update after the delay.
	/// Negative delays, including the -1 default, clamp to 0.
	/// </summary>
	public float init(Player player, float speed, Vector3 dest, MoveCallBack callBack, bool playRunAni, Interpolation.InterFun fun, float delayTime)
	{
		float gnd = player.getWhichPartGround();
		if(dest.z * gnd < 0)
		{
			int state = player.getPlayerState();
			String stateName = PlayerStates.getStateStr(state);
		}
		
		fromPos = player.transform.position;
		this.dest = dest;
		float dis = (dest - fromPos).magnitude;
		if(MathU.fEqual(dis, 0))
			planRunTime = 0;
		else
			planRunTime = (dest - fromPos).magnitude / speed;
		
		// The run clip speed is the move speed, floored at MIN_RAW_RUN_SPEED, divided by
		// ANI_STAND_RUN_SPEED, so moving at that speed plays the clip at 1x.
		aniPlaySpeed = Mathf.Max(speed,Player.MIN_RAW_RUN_SPEED) / Player.ANI_STAND_RUN_SPEED;
		movePlayer = player;
		moveCallBack = callBack;
		arriveDest = false;
		
		delayTime = Mathf.Clamp(delayTime, 0, float.MaxValue);
		startTimeStamp = Time.time;
		runTimeStamp = startTimeStamp + delayTime;
		this.fun = fun;
		playAni = playRunAni;
		runStarted = false;
		
		// During the delay the player breathes, and the crossfade happens only when neither
		// breathing clip is already playing.
		if(playRunAni)
		{
			AniProxy ani = player.getAnimation();
			if(!ani.IsPlaying(IdleBreath.ANI_BREATH)
				&& !ani.IsPlaying(IdleBreath.ANI_STANDBREATH))
			{
				ani.CrossFade(IdleBreath.ANI_BREATH);
			}
		}
		
		if(player.allowCameraFollow())
		{
			Vector3 cameraDest = dest;
			// Only the camera target's z is held at 3.5 or more; the player's own dest is
			// unchanged.
			cameraDest.z = Mathf.Clamp(cameraDest.z, 3.5f, float.MaxValue);
			player.tellCameraPlayerGoto(cameraDest);
		}
		
		return planRunTime + delayTime;
	}
	
	/// <summary>
	/// Cancels without firing the callback or moving the player to dest. An error is logged if the
	/// run clip is not playing, which includes a cancel during the delay.
	/// </summary>
	public void stopMoving()
	{
		if(!arriveDest)
		{
			AniProxy ani = movePlayer.getAnimation();
			if(ani.IsPlaying(Player.ani_run))
			{
				ani.CrossFade(IdleBreath.ANI_BREATH);
			}
			else
			{
				Debug.LogError("player is not playing running animation when run end:");
			}
			arriveDest = true;
			moveCallBack = null;
		}
		
	}
	
	public void updateMovingTo()
	{
		if(arriveDest)
			return;
		
		//runtime don't include delay startTime
		bool runEnded = false;
		// Progress is measured from runTimeStamp, so it starts at 0 when the delay ends; e.g. with
		// planRunTime 2, 1 s after the delay progress is 0.5 before the curve maps it.
		if(Time.time >= runTimeStamp)
		{
			if(!runStarted)
			{
				runStarted = true;
				beginRun();
			}
			
			if(!MathU.fEqual(planRunTime, 0))
			{
				float progress = (Time.time - runTimeStamp) / planRunTime;
				progress = Mathf.Clamp01(progress);
				Interpolation.InterFun checkFun = this.fun;
				if(checkFun == null)
				{
					checkFun = runInter;
				}
				
				float resultSpeed = checkFun(progress);
				
				// The curve's output is the fraction of the distance covered.
				Vector3 nowDest = (dest - fromPos) * resultSpeed + fromPos;
				movePlayer.setPlayerPosition(nowDest);
				
				if(progress >= 1)
				{
					runEnded = true;
				}
			}
			else
			{
				//plan run time, but already reach dest position directly.....
				runEnded = true;
			}
		}
		else
		{
			//still delaying.....runtiming = delayTimer - now.
		}
		
		if(runEnded)
		{
			moveToEnd();
		}
	}
	
	private void beginRun()
	{
		if(playAni)
		{
			AniProxy ani = movePlayer.getAnimation();
			ani[Player.ani_run].speed = aniPlaySpeed;
			ani.CrossFade(Player.ani_run);
		}
	}
	
	public void moveToEnd()
	{
		AniProxy ani = movePlayer.getAnimation();
		if(playAni)
		{
			ani.CrossFade(IdleBreath.ANI_BREATH);
		}
		
		//ensure player pos to dest
		Transform playerTrans = movePlayer.transform;
		playerTrans.position = dest;
		arriveDest = true;
		if(moveCallBack != null)
		{
			// The callback is cleared before it is called, so a callback that starts a new move
			// here keeps its own callback. It receives the run time after the delay and the delay
			// itself.
			float timeUsed = Time.time - runTimeStamp;
			MoveCallBack checkObj = moveCallBack;
			moveCallBack = null;
			checkObj(dest, timeUsed, runTimeStamp - startTimeStamp);
		}
	}
	
	//-1 means finished
	public float getMoveTimeLeft()
	{
		if(arriveDest) return -1;
		// Counts from init, including the delay: with a 0.5 s delay and planRunTime 2, 1 s after
		// init it returns 1.5.
		float elapsedTime = Time.time - startTimeStamp;
		
		float allTime =  runTimeStamp - startTimeStamp;
		float runtimePlan = planRunTime + allTime;
		float ret = runtimePlan - elapsedTime;
		return ret;
	}
	
	private static float funLeft(float value)
	{
		float a = (2*x0) / (2*x0 -1);
		float b = 2 - 2 * a;
		return b * value*value + a * value;
	}
	
	private static float funRight(float value)
	{
		return 1-funLeft (1-value);
	}
	
	/// <summary>
	/// The default curve is Interpolation.getPhasePower2(4/7, 2).
	/// </summary>
	private static float runInter(float progress)
	{
		if(defaultFun == null)
		{
			defaultFun = Interpolation.getPhasePower2(4f / 7f, 2);
		}
		return defaultFun(progress);
	}
}
