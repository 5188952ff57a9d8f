/*
 * Drives one ball touch as a chain of per-frame phases. On entry it forecasts where the ball
 * crosses the contact height, runs the player to the matching stand spot, then waits until the
 * ball's remaining flight time falls to the animation's lead time. It then plays the touch clip
 * and checks each frame for a valid swipe (or a non-controlled player) plus the ball reaching
 * contact height. When both hold it launches the ball, waits out the clip and switches state. The
 * active handler lives in statePhase and is called from update, while subclasses override the
 * virtual hooks to choose rotation, target and follow-up states.
 */
using UnityEngine;

public class AbstractClickBall:PlayerState
{
	/// <summary>
	/// When true, isClickShouldHappen needs no swipe and updateCheckClick passes a null userOp to
	/// checkClickEnd.
	/// </summary>
	public static readonly bool AUTOPLAY = false;
	// Below this angle in degrees a player turns at once instead of turning while running.
	public static readonly float IGNORE_ROTATE_THRESHOLD = 10f;

	public AbstractClickBall(PlayerStates m) : base(m)
	{
	}

	public AbstractClickBall(PlayerStates m, float rotateBoost, float moveBoost) : base(m, rotateBoost, moveBoost)
	{
	}
	
	/// <summary>
	/// Handler for the current phase; null means update runs only the base logic.
	/// </summary>
	private delegate void StatePhase();

	protected float animationSpeed;//本动画的速度
	string animationName; //资源中定义的动画名
	float animationDuration; //动作播放动画
	float prepareDuration; //动画中接球动作发生的时刻
	Vector3 clickRel;  //相对于脚底的位置
	int clickType; // 0 发球，1 垫球 2 传球 ,3 扣球

	//-------------状态变量--------------
	StatePhase statePhase;

	//状态 enum 与 上面的 statePhase 没有对应关系,便于对状态的判断
	StatePhaseEnum statePhaseEnum;

	public enum StatePhaseEnum
	{
		Invalid,
		EnterState,
		WaitChance,
		CheckClick,
		CheckTimeOut,
		WaitEnd,
		AllOver
	}

	public StatePhaseEnum getStatePhaseEnum()
	{
		return statePhaseEnum;
	}

	//动画结束时候有没有 沙尘扬起的特效
	bool playSandEffectWhenAniEnd = false;

	protected void init(string aniName,float aniDur,float preDur,Vector3 clickRel,int clickType)
	{
		init(aniName,aniDur,preDur,clickRel,clickType,1f);
	}
	//------------状态变量
	protected void init(string aniName,float aniDur,float preDur,Vector3 clickRel,int clickType,float aniSpeed)
	{
		// Setting the speed on the clip keeps the durations computed below in step with what is
		// actually played; a missing clip is skipped but the times are still scaled.
		AnimationState state = getPlayer().getAnimation()[aniName];
		if(state != null)
		{
			state.speed = aniSpeed;
		}
		this.animationSpeed = aniSpeed;
		this.animationName = aniName;
		// Clip times are divided by speed, so aniDur 1.2 at speed 1.5 becomes 0.8 s of play and
		// preDur 0.6 becomes 0.4 s.
		this.animationDuration = aniDur/aniSpeed;
		this.prepareDuration = preDur / aniSpeed;
		this.clickRel = clickRel;
		this.clickType = clickType;
		// A swipe counts for as long as the drag hint runs, which is twice the lead time.
		setUserOpLimitDelta(2 * prepareDuration);
		setAutoSetDragHint(getPlayer().isControlledRole());
		// Subclasses must call init before enterState, since every later timing reads these
		// fields.
		statePhase = null;
		statePhaseEnum = StatePhaseEnum.Invalid;
	}

	protected void setPlaySandEffectWhenAniEnd(bool value)
	{
		playSandEffectWhenAniEnd = value;
	}

	public Vector3  getClickRelPos()
	{
		return clickRel;
	}

	public float getAniPreTime()
	{
		return prepareDuration;
	}

	protected float getAniSpeed()
	{
		return animationSpeed;
	}
	
	public override void update()
	{
		base.update();
		if(statePhase!= null)
		{
			statePhase();
		}
	}
	
	public override void enterState ()
	{
		base.enterState ();
		statePhase = null;
		statePhaseEnum = StatePhaseEnum.EnterState;
		// The run's callback, runToEnd, starts the rest of the phase chain.
		runTo ();
	}

	protected virtual Quaternion getPersonRotationAtClick(Vector3 clickPos)
	{
		return getPlayer().transform.rotation;
	}

	public Vector3 forcastStandPos(Quaternion rotation)
	{
		//在received 阶段计算用
		Vector3 clickBallPos = forCastBallPos();
		return getStandPosition(clickBallPos,rotation,clickRel);
	}
	
	/// <summary>
	/// Returns whatever the base runTo overload returns; the arrival callback is runToEnd.
	/// </summary>
	protected virtual float runTo()
	{
		float receivedAniNeedTime = -1;
		Player p = getPlayer ();
		Vector3 clickBallPos = forCastBallPos (out receivedAniNeedTime);
		Quaternion backRotation = getPersonRotationAtClick (clickBallPos);
		Vector3 standPos = getStandPosition (clickBallPos, backRotation, clickRel);
		standPos.y = 0;
		float runSpeed = p.getRawRunSpeed();
		float rotateSpeed = p.getRawRotateSpeed();
		float rotMaxNeedtime = maxTimeOfRunRotate(standPos,backRotation);
		float runDelayTime = 0f;
		if(allowRunDelay())
		{
			// Spare time is flight time minus lead time, turn time and five frames. For example,
			// needTime 1.5, lead 0.5, turn 0.1 and deltaTime 0.02 leave 0.8 s.
			float prepareTimeLeft = receivedAniNeedTime - getAniPreTime() - rotMaxNeedtime - Time.deltaTime*5;
			prepareTimeLeft = Mathf.Clamp(prepareTimeLeft,0,float.MaxValue);//上面的计算可能给出的是负数啊, 不然诸如射击瞬间会出错
			float diveThreDura = 0.3f;// 大于此将会出现 跑动起跳效果, 不合理的地方

			// If the turn takes under 0.3 s and enough spare remains, the run is squeezed into 0.3
			// s by raising the speed to distance / 0.3, divided by the move boost. Those 0.3 s are
			// taken from the spare, so in the example 0.8 drops to 0.6.
			if(rotMaxNeedtime  < diveThreDura && prepareTimeLeft > ( diveThreDura - rotMaxNeedtime ))
			{
				//本来  3 = 1+1+1 ,但是 必须要等动作结束到达目的地， equal 1 + 2 = 3,加大速度距离不变，时间不同
                runSpeed = (standPos - p.transform.position).magnitude / diveThreDura / getMoveBoost();
				prepareTimeLeft -= (diveThreDura-rotMaxNeedtime);
				rotMaxNeedtime = diveThreDura; //强行跑动起跳比较合理
			}
			// The delay only applies when a subclass enables allowRunDelay; otherwise the player
			// starts at once.
			runDelayTime = getRunDelayTime(prepareTimeLeft);
		}
		return runTo (p, runSpeed, rotateSpeed, standPos,backRotation,
		               runToEnd,true,null,runDelayTime);
	}

	protected virtual bool allowRunDelay()
	{
		return false;
	}
	
	protected virtual float getRunDelayTime(float maxDelayTime)
	{
		// Scales the spare time by MathU.randF(0.6f, 0.7f) and caps it at 0.8 s. With 0.6 s spare,
		// the delay is 0.6 times that factor.
		float ret = maxDelayTime * MathU.randF(0.6f,0.7f);
		return Mathf.Min(0.8f,ret);
	}
	
	protected virtual Vector3 forCastBallPos()
	{
		float needTime;
		return forCastBallPos(out needTime);
	}
	
	protected Vector3 forCastBallPos(out float needTime)
	{
		Player p = getPlayer ();
		float clickPosY = clickRel.y;
		// Forecasts the ball position at the height of the contact point, not at the ground.
		return p.forCastBallPos (clickPosY, out needTime);
	}
	
	protected virtual void runToEnd()
	{
		// If the ball will reach contact height sooner than the lead time allows, the wait phase
		// is skipped and the clip starts straight away.
		if (checkChancePassed ())
		{
			chanceMissedWhenRunOver();
			//see waitChanceBegin, set speed in animation state 
			AniProxy anim = getPlayer().getAnimation();
			anim.CrossFade(animationName);
		}else
		{
			waitChanceBegin();
		}
	}

	protected bool judgeOutOfBounds()
	{
		Team myTeam = getPlayer().team;
		// Only the team's first touch can be flagged; once the team has touched the ball, this
		// returns false.
		int clickCnt = myTeam.getClickCount();
		if(clickCnt != 0)
			return false;
		//发球
		if((this as ServeBall )!= null)
			return false;
		// Serves are excluded. Otherwise the result is true when the ball will not land on this
		// player's side.
		return !getPlayer().ballWillFallInMyGround();
	}
	
	//发球和模式剩下的
	protected virtual bool needCheckOutOfBounds()	
	{
		return true;
	}

	protected virtual void chanceMissedWhenRunOver() // 原接接球，当跑动结束后机会已经错过了
	{
		Player player = this.getPlayer();
		AniProxy anim = player.getAnimation();
		anim.CrossFade( IdleBreath.ANI_STANDBREATH);
		int curState = player.getPlayerState();
		string stateName = PlayerStates.getStateStr(curState);
		Debug.Log ( getPlayer().name + " missed click change ! in state:" + stateName );
	}
	
	bool isWaitingChance;

	public bool playerIsWaitingChance()
	{
		return isWaitingChance;
	}

	protected virtual void waitChanceBegin()
	{
		statePhase = updateWaitChance;
		statePhaseEnum = StatePhaseEnum.WaitChance;
		isWaitingChance = true;
		this.waitChanceStartTS = Time.time;
		// The risk is judged once, when waiting starts, and not re-evaluated each frame.
		ballOutOfBound = judgeOutOfBounds ();
	}
	float waitChanceStartTS;
	bool ballOutOfBound;//是否有出界风险

	private void updateWaitChance()
	{
		Player p = getPlayer();
		float alreadyWaitTime = Time.time - waitChanceStartTS;
		if(waitChanceShouldEnd(alreadyWaitTime))
		{
			// When the risk applies and the check is required, nothing happens and the phase stays
			// here, so the player keeps waiting instead of touching a ball headed out.
			if(!needCheckOutOfBounds() || !ballOutOfBound)
			{
				AniProxy anim = p.getAnimation();
				anim.CrossFade(animationName);
				waitChanceEnd(true);
				
				PlayerClickBall clickEvent = genClickBallEvent(PlayerClickBall.BEGIN);
				// The hook decides whether the BEGIN event is posted; the base version returns
				// false, so the pooled event goes straight back.
				bool processEvent = checkClickBegin(clickEvent);
				if(processEvent)
				{
					p.getMatch().addMatchEvent(clickEvent);
				}
				else
				{
					Pools.recycle(clickEvent);
				}
			}
		}
	}

	protected virtual void waitChanceEnd(bool normalEnd)
	{
		statePhase = null;
		isWaitingChance = false;
	}
	
	protected virtual bool waitChanceShouldEnd(float alreadyWaitTime)
	{
		Player p = getPlayer();
		float timeLeft = p.estimateTimeLeft(p.getMatch().volleyBall,clickRel.y);
		// Uses <=, while checkChancePassed uses <. An exact tie therefore counts as still in time
		// and ends the wait on the next update.
		return timeLeft <= this.prepareDuration; // 可以点击时候
	}
	
	protected virtual bool checkChancePassed()
	{
		Player p = getPlayer();
		float timeLeft = p.estimateTimeLeft(p.getMatch().volleyBall,clickRel.y);
		// Also logs when time is short, or when fewer than three frames of slack remain.
		bool chancePassed = timeLeft < this.prepareDuration;
		
		if(timeLeft < prepareDuration)
		{
			Debug.Log ("time is not enough,  timeLeft:" + timeLeft + " prepareDuration:" + prepareDuration );
		}else
		{
			float noUseTime = timeLeft - prepareDuration;
			if(noUseTime < Time.deltaTime * 3)
			{
				Debug.Log ( p.name + " in state: " + this.GetType().Name + " no use time:" + noUseTime  );
			}
		}
		return chancePassed;
	}
	
	bool isCheckClick = false;
	
	public bool playerIsCheckClick()
	{
		return isCheckClick;
	}

	public float getCheckClickStartTS()
	{
		return checkClickStartTS;
	}
	
	float checkClickStartTS; //检查用户操作的起始时刻
	int checkTimeOutGoto;

	bool autoSetDragHint = false;

	public void setAutoSetDragHint(bool value)
	{
		autoSetDragHint = value;
	}

	public bool isAutoSetDragHint()
	{
		return autoSetDragHint;
	}

	protected virtual bool checkClickBegin(PlayerClickBall e)
	{
		if(getPlayer().isControlledRole() && isAutoSetDragHint())
		{
			// Only a swipe made during this touch's hint counts.
			getPlayer().getMatch().stage.gameUI.getDragDetector().deleteDrag();
			// Clearing the old drag and showing the hint for the lead time means only a swipe made
			// in this window is read.
			startDragHint(getAniPreTime());
		}
		
		// Reset here so that an override of checkClickTimeOut can choose the state to switch to
		// when the touch times out.
		checkTimeOutGoto = PlayerStates.invalidState;
		isCheckClick = true;
		checkClickStartTS = Time.time;
		statePhase = updateCheckClick;
		statePhaseEnum = StatePhaseEnum.CheckClick;
		return false;
	}

	protected virtual bool isClickShouldHappen(DragDetector.DragLog userOp,float phaseTimePast)
	{
		return (userOpCheckPass(userOp) || AUTOPLAY) && ballArrivedClickPos(phaseTimePast);
	}
	
	float userOpLimitDelta;//用户操作的限制时间差, 如果超长这个时间将会被认为用户操作无效
	
	protected void setUserOpLimitDelta(float userOpLimitDelta)
	{
		this.userOpLimitDelta = userOpLimitDelta;
	}

	/// <summary>
	/// Non-controlled players always pass. A controlled player needs a drag that started or ended
	/// within userOpLimitDelta, which is 2 × lead time, so with a 0.5 s lead a swipe in the last
	/// 1.0 s counts.
	/// </summary>
	protected virtual bool userOpCheckPass(DragDetector.DragLog userOp)
	{
		Player player = getPlayer();
		
		if(!player.isControlledRole())
			return true;
		//检查是否是有效的操作
		if(userOp == null)
			return false;

		//在touch的第一阶段? 应该是没有delay过程的
		if(userOp.dragStartTime > Time.time - userOpLimitDelta )
			return true;

		//在touch的第四个阶段? 也可能会出现一些delay阶段
		if(userOp.dragEndTime > Time.time - userOpLimitDelta )
			return true;
		return false;
	}
	
	protected virtual bool ballArrivedClickPos(float phaseTimePast)
	{
		//获得ball的位置与速度， 推算到下一帧是不是到达了clickRelPos?
		Player p = getPlayer();
		VolleyBall ball = p.getMatch().volleyBall;
		Vector3 curPos = ball.rigidbody.position;
		Vector3 curVec = ball.rigidbody.velocity;
		float deltaY = curVec.y * Time.fixedDeltaTime;
		
		// deltaY is the ball's next physics-step fall and is negative while the ball drops. With
		// vy −5 and fixedDeltaTime 0.02, deltaY is −0.1, and a click height of 1 passes for ball
		// heights in (0.6, 1.1]: reaching it next step, and no more than four steps past it.
		bool testPass =  curVec.y < 0 && curPos.y + deltaY * 1 <= clickRel.y && curPos.y - deltaY*4 > clickRel.y;
		return testPass;
	}

	protected virtual void updateCheckClick()
	{
		Player p = getPlayer ();
		GameUI ui = p.getMatch().stage.gameUI;
		
		DragDetector.DragLog userOp = null;
		if(p.isControlledRole())
		{
			userOp = ui.getDragDetector().getLatestDragLog();
		}
		
		//检测是否应该发生
		//更改为， 判断 ball是否出现了和 当前的球位置有相同的 y 平面
		float deltaTime = Time.time - checkClickStartTS;
		// Time is measured from the start of CheckClick, so the same value is both the timeout
		// clock and the part of the clip already used.
		if(isClickShouldHappen(userOp,deltaTime))
		{
			//用户操作准确,开始执行操作
			PlayerClickBall clickEvent = genClickBallEvent(PlayerClickBall.CONTACT);
			if(AUTOPLAY)
			{
				userOp = null;
			}
			// Returns the launch target for the ball; the base version returns the zero vector, so
			// subclasses supply the real target.
			Vector3 selectPos = checkClickEnd(clickEvent,userOp);

			Match match = p.getMatch();
			match.addMatchEvent(clickEvent);

			VolleyBall ball = match.volleyBall;
			ball.clickOutByHand(selectPos);
			// Waits only for what is left of the clip: with a 0.8 s clip and contact at 0.3 s, the
			// wait lasts 0.5 s.
			waitEndBegin(animationDuration - deltaTime);
		}else
		{
			//操作没有发生， 判断是否超时，如果超时，转换到指定状态
			if( Time.time >= checkClickStartTS + animationDuration )
			{
				// A timeout is reached after a full clip length without contact. The switch
				// happens only if the override named a target state.
				checkClickTimeOut();
				if(checkTimeOutGoto != PlayerStates.invalidState)
				{
					PlayerStates states = getPlayerStates();
					states.switchState(checkTimeOutGoto);
					checkTimeOutGoto = PlayerStates.invalidState;
				}
			}
		}
	}

	protected void setCheckTimeOutGoto(int checkTimeOutGoto)
	{
		this.checkTimeOutGoto = checkTimeOutGoto;
	}
	
	protected virtual void checkClickTimeOut()
	{
		//球已经飞到别处了， 播放懊恼的动作	
		statePhase = null;
		// Setting statePhase to null stops all later phase updates until the state is entered
		// again.
		statePhaseEnum = StatePhaseEnum.CheckTimeOut;
		isCheckClick = false;
		getPlayer().getAnimation().CrossFade(IdleBreath.ANI_STANDBREATH);

		if(playSandEffectWhenAniEnd)
		{
			playSandEffect();
		}
	}

	/// <summary>
	/// The effect is played only when GlobalDefine.PhoneLevel is above zero.
	/// </summary>
	protected virtual void playSandEffect()
	{
		//新增掉到地上的特效
		if(GlobalDefine.PhoneLevel >0)
		{
			SandEffect.playSandEffect( getPlayer().transform.position );
		}
	}
	
	protected virtual Vector3 checkClickEnd(PlayerClickBall e,DragDetector.DragLog userOp)
	{
		statePhase = null;
		isCheckClick = false;
		return new Vector3 (0, 0, 0);
	}
	
	float waitEndStartTS;
	float waitEndDuration;

	protected float getWaitEndStartTS()
	{
		return waitEndStartTS;
	}

	protected float getWaitEndDuration()
	{
		return waitEndDuration;
	}


	bool isWaitEnd = false;
	public bool playerIsWaitEnd()
	{
		return isWaitEnd;
	}
	int waitEndGoto = PlayerStates.invalidState;

	protected int getWaitEndGoto()
	{
		return waitEndGoto;
	}

	protected void setWaitEndGoto(int waitEndGoto)
	{
		this.waitEndGoto = waitEndGoto;
	}

	protected virtual void waitEndBegin(float waitEndDuration)
	{
		this.waitEndStartTS = Time.time;
		this.waitEndDuration = waitEndDuration;
		statePhase = updateWaitEnd;
		statePhaseEnum = StatePhaseEnum.WaitEnd;
		isWaitEnd = true;
		needCheckSwitchToIdle = true;
	}

	protected bool needCheckSwitchToIdle;
	protected virtual void updateWaitEnd()
	{
		if( Time.time >= waitEndStartTS + waitEndDuration)
		{
			// Overrides of waitEndEnd decide whether the END event is posted or recycled.
			PlayerClickBall clickEvent = genClickBallEvent(PlayerClickBall.END);
			bool processed = waitEndEnd(clickEvent);
			if(processed)
			{
				getPlayer().getMatch().addMatchEvent(clickEvent);
			}
			else
			{
				Pools.recycle(clickEvent);
			}

			Match.MatchState matchState = getPlayer().getMatch().getMatchState();
			// Once the match has stopped playing, any follow-up other than idle breath is replaced
			// by idle.
			if(matchState != Match.MatchState.IsPlaying && waitEndGoto != PlayerStates.IdleBreathInt)
			{
				Debug.Log("match is over,  but wait end does not go to idle." + PlayerStates.getStateStr(waitEndGoto) );
				waitEndGoto = PlayerStates.IdleBreathInt;
			}
			waitEndStateSwitch(waitEndGoto);
			waitEndGoto = PlayerStates.invalidState;
		}
		// Runs on every wait-end frame, including the one that ended it, and crossfades to breath
		// only once.
		checkSwitchToIdle();
	}

	protected virtual void waitEndStateSwitch(int toState)
	{
		if(toState!=PlayerStates.invalidState)
		{
			PlayerStates states = getPlayerStates();
			states.switchState(toState);
		}
	}

	private void checkSwitchToIdle()
	{
		if(!needCheckSwitchToIdle)
			return;

		float remainTime = getWaitEndDuration() - (Time.time - getWaitEndStartTS());
		// When under 1/17 s (about 0.059 s) of the clip remains, the player blends into breathing.
		float switchThreshold = 1.0f/17; //瞬时接到球, 动画还是不完美， 动画持续时间3=17帧，可以出现明显变化， 切换
		if(remainTime < switchThreshold)
		{
			needCheckSwitchToIdle = false;
			AniProxy anim = getPlayer().getAnimation();
			anim.CrossFade( IdleBreath.ANI_BREATH);
		}
	}
	protected virtual bool waitEndEnd(PlayerClickBall e)
	{
		statePhase = null;
		statePhaseEnum = StatePhaseEnum.AllOver;
		isWaitEnd = false;
		if(playSandEffectWhenAniEnd)
		{
			playSandEffect();
		}
		return false;
	}
	
	protected override void handleBallFall(BallHitBarrier e)
	{
		if(playerIsWaitEnd())
		{
			// If the ball falls after the touch, only the follow-up state is redirected to idle;
			// the base fall handling is skipped.
			setWaitEndGoto(PlayerStates.IdleBreathInt);
		}else
		{
			base.handleBallFall(e);
			if(playerIsCheckClick())
			{
				Debug.LogError("ball hit barrier in checkClickPhase!");
			}
		}
	}

	PlayerClickBall genClickBallEvent(int phase)
	{
		Player p = getPlayer();
		// The event comes from the pool, and every caller either posts it or returns it with
		// Pools.recycle.
		PlayerClickBall clickEvent = Pools.obtain(typeof(PlayerClickBall)) as PlayerClickBall;
		clickEvent.sender = p;
		clickEvent.clicker = p;
		clickEvent.clickType = clickType;
		clickEvent.phase = phase;
		return clickEvent;
	}
	//以下起极限抛球的作用,在特技状态下使用
	public class ClickData
	{
		public Vector3 clickPos;
		public int frameNum;
		public int clickFid;
		public int sampleRate;
        
		//两帧之间需要的时间
		public float frameTime 
		{ 
			// With sampleRate 30, clickFid 12 and frameNum 36, frameTime is about 0.033 s,
			// clickPreTime 0.4 s and aniDura 1.2 s.
			get { return 1.0f/sampleRate;}
		}
		//动画开始到此刻需要的时间
		public float clickPreTime
		{
			get { return frameTime*clickFid; }
		}
		//动画持续时间
		public float aniDura
		{
			get { return frameTime*frameNum; }
		}
	}
	
	public static ClickData getClickData(ClickData maleData,ClickData femaleData,int gender)
	{
		// Any gender value other than Player.MALE gets the female data.
		if(gender == Player.MALE)
			return maleData;
		else
			return femaleData;
	}
	//清除状态信息, 当用户切换出此状态时候也应该去清除
	public override void exitState()
	{
		base.exitState();
		// If playerIsRunning() is true, the phase and flags are left untouched when leaving the
		// state.
		if(!playerIsRunning())
		{
			statePhase = null ;
			
			isWaitingChance = false;
			isCheckClick = false;
			isWaitEnd = false;
		}
	}
}
