/*
 * Base for player states. Each state drives one RunTo from update and has helpers that estimate
 * move and turn times using per-state boost multipliers. Pre-match events are routed by the
 * player's role. A pending speed fix set by fixRunSpeedInNextRun is applied to, and consumed by,
 * the next runTo call; it slows short moves so they take a minimum time. The nested PlayAcciIdle
 * alternates idle variation clips with breathing clips on random delays through the match delay
 * queue, and stops once the state is left or re-entered or another clip takes over. Drag-timing
 * hint helpers wrap the game UI.
 */
using System;
using UnityEngine;

public abstract class PlayerState : UpdatableState
{
	/////动画名split/////
	public static readonly string ANI_DAIJIA = "daiji_A";
	public static readonly string ANI_DAIJIB = "daiji_B";
	

	public delegate bool CheckPlay();
	/// <summary>
	/// The enter time captured in playAccAni acts as a token. Every scheduled step compares it with
	/// the state's current enter time, so steps left over from an earlier stay in the state end on
	/// their own.
	/// </summary>
	public class PlayAcciIdle
	{
		private float aniDaijiADur = 0, aniDaijiBDur = 0;
		private PlayerState state;
		public float idleDelayMin = 1f, idleDelayMax = 6f;
		public CheckPlay checkPlayDaiji, checkPlayIdle;
		private bool onlyUseA;
		
		public PlayAcciIdle(PlayerState state, CheckPlay daiji, CheckPlay idle, float delayMin, float delayMax, bool onlyUseA)
		{
			Player player = state.getPlayer();
			// Both clip lengths are read once here so that each variation's follow-up step can be
			// timed.
			aniDaijiADur = (player.getAnimation()[ANI_DAIJIA]).clip.length;
			aniDaijiBDur = (player.getAnimation()[ANI_DAIJIB]).clip.length;
			
			this.state = state;
			this.checkPlayDaiji = daiji;
			this.checkPlayIdle = idle;
			this.idleDelayMin = delayMin;
			this.idleDelayMax = delayMax;
			this.onlyUseA = onlyUseA;
		}
		
		public void playAccAni()
		{
			if(state == null)
				return;
			
			float enterTime = state.getEnterTimeStamp();
			// The first variation follows a random delay in [idleDelayMin, idleDelayMax].
			float randomDelay = MathU.randF(idleDelayMin, idleDelayMax);
			Match.addDelayTask( (Object) => playDaijiAni(enterTime), randomDelay);
		}
		
		private void playDaijiAni(float enterTime)
		{
			AniProxy ani = state.getPlayer().getAnimation();
			//玩家已经进行了动作,无需播放站立动画
			if(!ani.IsPlaying(IdleBreath.ANI_BREATH) 
				&& !ani.IsPlaying(IdleBreath.ANI_STANDBREATH))
				return;
			// The chain also stops when the state has been exited, even if it was not entered
			// again.
			if(!state.isStateEntered())
				return;
			
			//玩家状态发生改变
			if(!MathU.fEqual(enterTime, state.getEnterTimeStamp()))
				return;
			//检测播放动画是否合适
			if(checkPlayDaiji != null 
				&& !checkPlayDaiji())
				return;
			
			string playANI = ANI_DAIJIA;
			float playDur = aniDaijiADur;
			// B is chosen on a coin flip only when onlyUseA is false; otherwise A plays.
			if(MathU.randBoolean() && !onlyUseA)
			{
				playANI = ANI_DAIJIB;
				playDur = aniDaijiBDur;
			}
			else
			{
				playANI = ANI_DAIJIA;
				playDur = aniDaijiADur;
			}
			
			ani.CrossFade(playANI);
			// Breathing is scheduled three frames' worth of time before the clip ends, so the
			// variation is normally still playing when playIdleAni checks for it.
			Match.addDelayTask(
				(Object) => playIdleAni(enterTime),
				playDur - Time.deltaTime * 3);
			
		}
		
		private void playIdleAni(float enterTime)
		{
			AniProxy ani = state.getPlayer().getAnimation();
			//玩家已经进行了动作,无需播放站立动画
			if(!ani.IsPlaying(ANI_DAIJIA) 
				&& !ani.IsPlaying(ANI_DAIJIB))
				return;
			if(!state.isStateEntered())
				return;
			//玩家状态发生改变
			if(!MathU.fEqual(enterTime, state.getEnterTimeStamp()))
				return;
			if(checkPlayIdle != null
			   && !checkPlayIdle())
				return;
			
			// One of the two breathing clips is picked at random, then the next variation is
			// scheduled after another random delay. The cycle repeats until a guard stops it.
			if(MathU.randBoolean())
			{
				ani.CrossFade(IdleBreath.ANI_BREATH);
			}
			else
			{
				ani.CrossFade(IdleBreath.ANI_STANDBREATH);
			}
			
			Match.addDelayTask(
				 (Object) => playDaijiAni(enterTime),
				 MathU.randF(idleDelayMin, idleDelayMax));
		}
	}
	
	public delegate float FixRunSpeed(float rawSpeed, Vector3 fromPos, Vector3 toPos);
	protected readonly PlayerStates playerStateM;
	private RunTo runToObj;
	private FixRunSpeed fixRunSpeed;
	private PlayAcciIdle playAcciIdle;
	protected bool playAcciIdleEnable = false;
	/// <summary>
	/// These multiply the player's raw rotate and run speeds in this state; both are 1 unless the
	/// three-argument constructor sets them.
	/// </summary>
	protected readonly float rotateBoost = 1;
	protected readonly float moveBoost = 1;
	
	public PlayerState(PlayerStates stateM):base(stateM)
	{
		playerStateM = stateM;
		rotateBoost = 1;
		moveBoost = 1;
	}
	
	public PlayerState(PlayerStates stateM, float rotateBoost, float moveBoost):base(stateM)
	{
		playerStateM = stateM;
		this.rotateBoost = rotateBoost;
		this.moveBoost = moveBoost;
	}
	
	public PlayerStates getPlayerStates()
	{
		return playerStateM;
	}
	
	protected float getRotateBoost()
	{
		return rotateBoost;
	}
	
	protected float getMoveBoost()
	{
		return moveBoost;
	}
	
	protected float getMoveSpeed()
	{
		return getPlayer().getRawRunSpeed() * getMoveBoost();
	}

	protected float getRotateSpeed()
	{
		return getPlayer().getRawRotateSpeed() * getRotateBoost();
	}

	
	/// <summary>
	/// Uses the boosted rotate speed; MathU.getSlerpTime turns the angle into seconds.
	/// </summary>
	public float timeOfRotateTo(Quaternion angle)
	{
		Player player = getPlayer();
		Quaternion nowRotate = player.transform.rotation;
		float rotateSpeed = getRotateSpeed();
		float angleBetween = Quaternion.Angle(nowRotate, angle);
		return MathU.getSlerpTime(angleBetween, rotateSpeed);
	}
	
	/// <summary>
	/// Straight-line time at boosted speed: 5 units at raw speed 4 with boost 1.25 takes 1 s.
	/// </summary>
	public float timeOfMoveTo(Vector3 dest)
	{
		Player player = getPlayer();
		Vector3 fromPos = player.transform.position;
		float runDis = (fromPos - dest).magnitude;
		float moveSpeed = getMoveSpeed();
		return runDis / moveSpeed;
	}
	
	/// <summary>
	/// A combined run and turn is estimated as the longer of the two.
	/// </summary>
	protected float maxTimeOfRunRotate(Vector3 dest, Quaternion angle)
	{
		float timeInRotate = timeOfRotateTo(angle);
		float timeInMove = timeOfMoveTo(dest);
		return Mathf.Max(timeInRotate, timeInMove);
	}
	
	//////状态基类跑动处理部分开始//////
	//更新玩家运动状态
	public override void update ()
	{
		// The current run advances only while this state's update is being called.
		base.update ();
		if(runToObj != null)
		{
			runToObj.updateRunTo();
		}
	}
	
	//获取球员防守成功的概率
	protected float getDefenseOkPro(float halfRangeRatio, bool isClear)
	{
		// The complement of the attack probability of the last hitter, on the team that last
		// clicked, against this player; an attack probability of 0.3 gives 0.7.
		Player me = getPlayer();
		Player attacker = me.getMatch().getLastClickTeam().getLastHitPlayer();
		return 1.0f - Player.getAttackPro(attacker, me, halfRangeRatio, isClear);
	}
	
	protected float getDefenseOkPro(float halfRangeRatio)
	{
		return getDefenseOkPro(halfRangeRatio, false);
	}
	
	protected virtual float runTo(
		Player player,
		Vector3 dest,
		Quaternion targetRotate,
		RunTo.RunEndCallBack callBack)
	{
		// Raw, unboosted speeds are passed here; the full overload applies the boosts.
		float moveSpeed = player.getRawRunSpeed();
		float rotSpeed = player.getRawRotateSpeed();
		
		return runTo(player,moveSpeed, rotSpeed, dest, targetRotate, callBack,true,null);
	}
	
	protected float runTo(
		Player player,
		float rawRunSpeed,
		float rawRotateSpeed,
		Vector3 dest,
		Quaternion targetRotate,
		RunTo.RunEndCallBack callBack,
		bool playAni)
	{
		return runTo(player, rawRunSpeed, rawRotateSpeed, dest, targetRotate, callBack, playAni, null);
	}
	
	protected float runTo(
		Player player,
		float rawRunSpeed,
		float rawRotateSpeed,
		Vector3 dest,
		Quaternion targetRotate,
		RunTo.RunEndCallBack callBack,
		bool playAni,
		Interpolation.InterFun fun)
	{
		return runTo(player, rawRunSpeed, rawRotateSpeed, dest, targetRotate, callBack, playAni, fun, -1);
	}
	
	protected float runTo(
		Player player,
		float rawRunSpeed,
		float rawRotateSpeed,
		Vector3 dest,
		Quaternion targetRotate,
		RunTo.RunEndCallBack callBack,
		bool playAni,
		Interpolation.InterFun fun,
		float delayTime)
	{
		// Each call replaces runToObj, so a run still in progress is dropped and its callback
		// never fires. Returns the estimated total time from RunTo.init.
		float runSpeedRaw = rawRunSpeed;
		
		bool fixHappened = false;
		
		// The fix applies once: it is cleared, and minRunTime is reset to 0.3 s, right after use.
		if(fixRunSpeed != null)
		{
			Vector3 startPos = player.transform.position;
			Vector3 endPos = dest;
			rawRunSpeed = fixRunSpeed(rawRunSpeed, startPos, endPos);
			fixHappened = true;
			fixRunSpeed = null;
			minRunTime = defaultMinRunTime;
		}
		
		runToObj = new RunTo();
		
		float actualRunSpeed = rawRunSpeed* getMoveBoost();
		float actualRotSpeed = rawRotateSpeed* getRotateBoost();
		
		float disForRun = (dest - player.transform.position).magnitude;
		float runDurationTime = disForRun / actualRunSpeed;
		
		// Runs shorter than 0.2 s, but not zero, are only logged with their inputs; the run still
		// goes ahead.
		if(runDurationTime < 0.2f && !MathU.fEqual(runDurationTime, 0))
		{
			Debug.Log("run time too short!!!! speedBeforeFixed:" + runSpeedRaw +
			          " rawRunSpeed:" + rawRunSpeed +
			          " fixHappened:" + fixHappened +
			          " dis:" + disForRun +
			          " actualRunSpeed:" + actualRunSpeed +
			          " runDuration: " + runDurationTime +
			          " Time.time:" + Time.time +
			          " frameCount:" + Time.frameCount +
			          " name: " + player.name +
			          " state:" + GetType().Name);
		}
		
		return runToObj.init(player, actualRunSpeed, actualRotSpeed, dest, targetRotate, callBack, playAni, fun, delayTime);
	}
	
	const float defaultMinRunTime = 0.3f;
	float minRunTime = defaultMinRunTime;
	/// <summary>
	/// If the move at getMoveSpeed would take under minRunTime, this returns a raw speed that, once
	/// boosted, covers the distance in exactly minRunTime. E.g. for 1 unit at boosted speed 5 (0.2
	/// s) with minRunTime 0.35, minSpeed is 1/0.35 ≈ 2.86, divided by the boost. The test uses the
	/// player's current speed, not the rawSpeed argument.
	/// </summary>
	protected float defaultFixRunSpeed(float rawSpeed, Vector3 fromPos, Vector3 toPos)
	{
		float disResult = (toPos - fromPos).magnitude;
		float minSpeed = disResult / minRunTime;
		float nowResult = disResult / getMoveSpeed();
		if(nowResult < minRunTime)
		{
			rawSpeed = minSpeed / getMoveBoost();
		}
		return rawSpeed;
	}
	
	/// <summary>
	/// Both the minimum time and the function affect only the next runTo.
	/// </summary>
	protected void fixRunSpeedInNextRun(FixRunSpeed fun, float minTime)
	{

		minRunTime = minTime;
		fixRunSpeed = fun;
	}
	
	protected void fixRunSpeedInNextRun(float minTime)
	{
		fixRunSpeedInNextRun(defaultFixRunSpeed, minTime);
	}
	
	protected bool playerIsRunning()
	{
		return  null != runToObj && runToObj.isRunning();
	}
	
	/// <summary>
	/// Drops the run without calling its callback or resetting its move and turn, and crossfades to
	/// breathing. Nothing happens when no run is executing.
	/// </summary>
	public void stopRunningRaw()
	{
		if(playerIsRunning())
		{
			runToObj = null;
			getPlayer().getAnimation().CrossFade(IdleBreath.ANI_BREATH);
		}
	}
	
	public override void enterState()
	{
		base.enterState();
		if(!getPlayer().isRedTeam())
		{
		}
	}
	
	public override void exitState()
	{
		// Resetting the run marks its move and turn as finished and clears the callbacks, so
		// nothing fires after the state is left.
		base.exitState();
		if(runToObj != null)
		{
			runToObj.reset();
		}
	}
	
	/// <summary>
	/// Rotates relPos by r and subtracts it from clickPos, giving the spot from which the rotated
	/// offset reaches clickPos. With no rotation and relPos (0,0,1), the spot is 1 unit toward -z
	/// from clickPos.
	/// </summary>
	protected virtual Vector3 getStandPosition(Vector3 clickPos, Quaternion r, Vector3 relPos)
	{
		Matrix4x4 mat;
		mat = new Matrix4x4();
		mat.SetTRS(Vector3.zero, r, Vector3.one);
		Vector3 relPosTmp = mat.MultiplyVector (relPos);
		Vector3 dest = clickPos - relPosTmp;
		return dest;
	}
	
	public void preMatchHandleEvent(MatchEvent e)
	{
		// A BallHitBarrier goes to handleBallFall whatever the role. Other events go to the
		// handler for the current role; a null player or another role does nothing.
		if(e is BallHitBarrier)
		{
			handleBallFall(e as BallHitBarrier);
		}
		else
		{
			Player player = getPlayer(); 
			if(player != null)
			{
				
				
				Player.PlayerRole playerRole = player.getPlayerRole();
				if(playerRole == Player.PlayerRole.MainPlayer)
				{
					mainPlayerPreHandleEvent(e);
				}
				else if(playerRole ==  Player.PlayerRole.AssistPlayer)
				{
					assistPlayerPreHandleEvent(e);
				}
				else if(playerRole == Player.PlayerRole.ToBeDecided)
				{
					toBeDecidedPlayerPreHandleEvent(e);
				}
			}
		}
		
		
		
	}
	
	protected virtual void handleBallFall(BallHitBarrier e)
	{
		// By default any ball fall returns the player to idle breathing.
		getPlayerStates().switchState(PlayerStates.IdleBreathInt);
	}
	
	protected virtual void mainPlayerPreHandleEvent(MatchEvent e)
	{
		
	}
	
	protected virtual void assistPlayerPreHandleEvent(MatchEvent e)
	{
		
	}
	
	protected virtual void toBeDecidedPlayerPreHandleEvent(MatchEvent e)
	{
		
	}
	
	public Player getPlayer()
	{
		return playerStateM.getPlayer();
	}
	
	protected void startDragHint(float halfTime)
	{
		// Only the controlled role shows the hint.
		if(!getPlayer().isControlledRole())
			return;
		
		getPlayer().getMatch().stage.gameUI.startDragHint(halfTime);
	}
	
	protected float timeDragHint(float pressTime)
	{
		return getPlayer().getMatch().stage.gameUI.timeDragHint(pressTime);
	}
	
	protected int resultDragHint(float pressTime)
	{
		// Grades the hint value by its distance from 0.5: within 0.22 scores 2, within 0.44 scores
		// 1, otherwise 0. E.g. a value of 0.8 is 0.3 away and scores 1.
		float range = 0.22f;
		float dis = Mathf.Abs(timeDragHint(pressTime) - 0.5f);
		if(dis <= range)
		{
			return 2;
		}
		else if(dis <= 2f * range && dis > range)
		{
			return 1;
		}
		
		return 0;
	}
	
	protected void playAcciAnimation(CheckPlay daiji, CheckPlay idle)
	{
		playAcciAnimation(daiji, idle, 0.5f, 3f, false);
	}
	
	protected void playAcciAnimation(CheckPlay daiji, CheckPlay idle, float minTime, float maxTime, bool onlyUseA)
	{
		// Creates a new helper and starts its chain; the two-argument overload uses delays of
		// 0.5-3 s and allows both clips.
		playAcciIdle = new PlayAcciIdle(this, daiji, idle, minTime, maxTime, onlyUseA);
		playAcciIdle.playAccAni();
	}
}
