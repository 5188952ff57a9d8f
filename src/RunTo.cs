/*
 * Combines a MoveTo and a RotateTo into a run: the player turns to face along the path while
 * moving, then turns to the final rotation near the end of the move. init starts both with the
 * same delay. updateRunTo steps both each frame and starts the second turn once the move's
 * remaining time drops to that turn's duration. The end callback fires once, after the move has
 * ended and the second turn has reported back.
 */
using UnityEngine;

public class RunTo
{
	public delegate void RunEndCallBack();
	
	public bool runToIsExecuting = false;
	public RunEndCallBack runCallBack;
	public Player player;

	public bool moveEnded = false;
	public bool rotateEnded = false;
	
	public bool secondRotateStarted = false;
	public float timeOfSecondRotate = -1;
	public Quaternion secondTargetRotation;
	
	private MoveTo moveToObj;
	private RotateTo rotateToObj;
	private float rSpeed = -1;
	
	public RunTo()
	{
	}
	
	public void reset()
	{
		runToIsExecuting = false;
		runCallBack = null;
		player = null;
		moveEnded = true;
		rotateEnded = true;
		secondRotateStarted = false;
		timeOfSecondRotate = -1;
		
		moveToObj.reset();
		rotateToObj.reset();
	}
	
	
	public float init(Player player, float speed, float rSpeed, Vector3 dest, Quaternion targetRotate, RunEndCallBack callBack, bool playAni, Interpolation.InterFun fun, float delayTime)
	{
		delayTime = Mathf.Clamp(delayTime, 0, float.MaxValue);
		//if rSpeed < 0 means player will turn around immediately and the animation is not smooth...
		if(rSpeed <= 0)
			rSpeed = player.getRawRotateSpeed();
		// Zero is replaced too, not only negative speeds.
		this.rSpeed = rSpeed;
		runToIsExecuting = true;
		runCallBack = callBack;
		this.player = player;
		moveEnded = false;
		rotateEnded = false;
		secondRotateStarted = false;
		float dirDelta = (dest - player.transform.position).sqrMagnitude;
		Quaternion playerRotate;
		// With no distance to cover, the first turn keeps the current facing, since LookRotation
		// needs a non-zero direction.
		if(MathU.fEqual(dirDelta, 0))
		{
			playerRotate = player.transform.rotation;
		}
		else
		{
			playerRotate = Quaternion.LookRotation(dest - player.transform.position);
		}
		
		float angle = Quaternion.Angle(playerRotate , targetRotate);
		// The second turn's length is estimated from the path direction to the final rotation.
		timeOfSecondRotate = MathU.getSlerpTime(angle, this.rSpeed);
		this.secondTargetRotation = targetRotate;
		
		moveToObj = new MoveTo();
		float timeToMove = moveToObj.init(player,
		                 speed,
		                 dest,
		                 runToMoveEnd,
		                 playAni,
		                 fun,
		                 delayTime);
		
		rotateToObj = new RotateTo();
		float firstRotateTime = rotateToObj.init(player,
		                                         playerRotate,
		                                         null,
		                                         rSpeed,
		                                         delayTime);
		                                                  
		// If the first turn outlasts the move, the player may not yet face along the path when the
		// second turn starts, so a half turn is assumed instead.
		if(firstRotateTime > timeToMove)
		{
			timeOfSecondRotate = MathU.getSlerpTime(180, this.rSpeed);
		}
		// The longer of move time and second turn plus delay; e.g. a 1.2 s move, 0.5 s turn and
		// 0.3 s delay give 1.2.
		return Mathf.Max(timeOfSecondRotate + delayTime, timeToMove);
	}
	
	private void checkRunToEnded()
	{
		// Fires only once, because runToIsExecuting is cleared before the callback runs.
		if(runToIsExecuting && moveEnded && rotateEnded)
		{
			runToIsExecuting = false;
			if(runCallBack != null)
				runCallBack();
		}
	}
	
	protected virtual void runToMoveEnd(Vector3 dest, float timeUsed, float delayTime)
	{
		moveEnded = true;
		checkRunToEnded();
	}
	
	protected virtual void runToRotateEnd(Quaternion target, float timeUsed, float delayTime)
	{
		rotateEnded = true;
		checkRunToEnded();		
	}
	
	public bool isRunning()
	{
		return runToIsExecuting;
	}
	
	public void updateRunTo()
	{
		if(moveToObj != null)
		{
			moveToObj.updateMovingTo();
		}
		if(rotateToObj != null)
		{
			rotateToObj.updateRotateTo();
		}
		if(runToIsExecuting)
		{
			// The second turn starts once remaining move time is at most its duration plus one
			// frame. getMoveTimeLeft returns -1 after the move ends, which also triggers the turn.
			float endTime = timeOfSecondRotate + Time.deltaTime;
			float moveLeft = moveToObj.getMoveTimeLeft();
			
			if(!secondRotateStarted && moveLeft <= endTime)
			{
				secondRotateStarted = true;
				// Reusing rotateToObj replaces the first turn even if it is unfinished; only this
				// second turn carries the callback that sets rotateEnded.
				rotateToObj.init(player, 
			                 secondTargetRotation, 
			                 runToRotateEnd,
			                 rSpeed);
			}
		}
	}
}
