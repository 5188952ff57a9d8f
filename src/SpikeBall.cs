/*
 * Runs one spike by a player, from choosing the ball's exit velocity to handing off to the next
 * state. The constructor picks gender click data and builds a standing spike velocity that points
 * downward toward the far side. When the body rotation at the click point is requested,
 * genSpikePlan stores the click point and a planned velocity, which checkClickBegin then copies
 * into the click event. checkClickEnd gives the velocity the ball leaves with: a controlled
 * player's drag bends a standard or lob velocity and adds accuracy spread, while other players get
 * the stored plan. getRecommendWeight reports 0 or 100 for whether a spike is reachable in time.
 */
using UnityEngine;

public class SpikeBall : AbstractClickBall,PlayerStates.CandidateClickState
{
	public static readonly string ANI_SPIKE="kouqiu";

	/// <summary>
	/// Click data shared by all instances and filled by the static constructor; spikeData is
	/// whichever of the two matches this player's gender.
	/// </summary>
	static ClickData maleData;
	static ClickData femaleData;
	ClickData spikeData;
	float spikeTowardsZ;



	Vector3 standSpikeVel;
	Vector3 spikeBallPos=new Vector3();
	/// <summary>
	/// Last planned click point and velocity, written by genSpikePlan and read by checkClickBegin
	/// and, for non-controlled players, by checkClickEnd.
	/// </summary>
	Vector3 spikeBallVel=new Vector3();

	/// <summary>
	/// Z distance of the spike aim point, negated by the player's side so the spike always heads
	/// over to the opposite half.
	/// </summary>
	public static readonly float shMax_bz=10.588f;
	
	//constructor
	public SpikeBall (PlayerStates m):base(m)
	{
		spikeData=getClickData(maleData,femaleData,m.getPlayer().getGender());
		float initSpeed=18;
		// The side value from getWhichPartGround decides the speed: players on the positive side
		// spike at 20, others at 18.
		if(getPlayer().getWhichPartGround()>0)
		{
			initSpeed=20;
		}
		init(initSpeed);

		setPlaySandEffectWhenAniEnd(true);
	}

	static SpikeBall()
	{
		maleData = new ClickData ();
		maleData.clickPos = new Vector3 (0.14f, 3.4513f, 0.25910f);
		maleData.clickFid = 18;
		maleData.frameNum = 29;
		maleData.sampleRate = 24;
		femaleData = new ClickData ();
		femaleData.clickPos = new Vector3 (0.0999f, 3.05f, 0.34621f);
		femaleData.clickFid = 18;
		femaleData.frameNum = 27;
		femaleData.sampleRate = 24;

	}
	
	public static float getSpikeHeight(int gender)
	{
		// Any gender value other than FEMALE gets the male height.
		if(gender==Player.FEMALE)
		{
			return femaleData.clickPos.y;
		}
		return maleData.clickPos.y;
	}

	private void init (float spikeSpeed)
	{
		standSpikeVel = new Vector3 ();
		spikeTowardsZ=shMax_bz*-getPlayer().getWhichPartGround();

		standSpikeVel.Set (0,-spikeData.clickPos.y,spikeTowardsZ);
		// The vector runs from hand height down to ground level 10.588 away in z, scaled to the
		// speed; for a male player with speed 20 and side +1, (0, -3.4513, -10.588) has length
		// about 11.14 and becomes about (0, -6.20, -19.02).
		standSpikeVel=standSpikeVel.normalized*spikeSpeed;

		float aniDura = spikeData.aniDura;
		float preTime = spikeData.clickPreTime;
		int clickType=PlayerClickBall.SPIKE;
		init (ANI_SPIKE, aniDura, preTime, spikeData.clickPos,clickType, 0.85f);
	}

	protected override bool allowRunDelay ()
	{
		// Only AI players and autoplay get a delayed run start.
		if (!getPlayer ().isControlledRole () || AUTOPLAY) {

			return true;
		}
			return false;
	}

	protected override float getRunDelayTime (float maxDelayTime)
	{
		float time = base.getRunDelayTime (maxDelayTime);
		// The spike waits only half of the delay that the base class computes.
		return time/2;
	}


	//------------------
	private void  genSpikePlan (Vector3 clickPos)
	{


		Vector3 bv = standSpikeVel;

		// A repeated call for the same click point keeps the first plan, so the random choices
		// below are made once per point.
		if (MathU.fEqual ((clickPos - spikeBallPos).sqrMagnitude, 0)) 
		{

			return;
		}

		Player p = getPlayer ();

		// Only AI or autoplay players may swap the hard spike for a soft placed ball.
		if (!p.isControlledRole () || AUTOPLAY) {

			Vector3 flyBall=new Vector3();

			float absz = Mathf.Abs (p.transform.position.z);
			// Near the net (|z| up to 3) the soft ball crosses the net to a z three times the
			// ball's z mirrored, pushed a further 0.4 to 1 away; ball z 0.5 gives a target of -1.9
			// to -2.5.
			if (absz <= 3)
			{
				float ballz=p.getMatch().volleyBall.transform.position.z;
				float z=-ballz*3;
				z+=Mathf.Sign(z)*MathU.randF(0.4f,1f);
				flyBall = VolleyBall.getFlyVelOverNet (ballz, 1.0f, 0, z);
			}
			else
			{
				// Farther back the soft ball gets an x across to the side opposite the player, and
				// its z is flipped toward the other half.
				float x = MathU.randF (-0.5f, 2.0f) * -Mathf.Sign (p.transform.position.x);
				flyBall = VolleyBall.getFlyVel (3f, x, 10f + MathU.randF (-1f, 1f));
				flyBall.z *= -p.getWhichPartGround ();
			}




			float ballOrCatch=UnityEngine.Random.Range(0,1f);
			// The hanging-ball property is the chance, from 0 to 1, of using the soft ball at a
			// speed of 5 instead of the standing spike.
			if (ballOrCatch <= p.getHangingBallProperty()) {
				bv=flyBall.normalized*5;
			}
		}


		spikeBallPos = clickPos;
		spikeBallVel = bv;





		//compute ball position & time
		PosVelSim pvs =getPlayer().getPosVelSim();
		pvs.reset (clickPos,spikeBallVel, 0);
		pvs.setY (0);
		// Flight time from the click point down to y = 0, used to turn the x aim into an x
		// velocity.
		float time = pvs.getTime ();



		float x1 = 0f;

		float X=MathU.randF(0,1);
		float lineLeft=-Consts.GROUND_WIDTH/2;
		float lineRight=Consts.GROUND_WIDTH/2;
		// X blends the two sidelines, so the aim lands anywhere across the court width before the
		// spread is added.
		x1=lineLeft*X+lineRight*(1-X);

		// Spread shrinks as the accuracy property nears 100; accuracy 80 with radius 1 gives ±0.2.
		float accurateIncome = (1 - p.getAccurateProperty (0) / 100f) * p.getAccurateRadius ();
		x1+=MathU.randF(-accurateIncome,accurateIncome);



			// The x aim is applied only once lesson 2 is done; before that the spike goes
			// straight down the court.
			if (PlayingData.getTeachState (2) == PlayingData.TEACH_STATE_WAITING) {
				spikeBallVel.x = (x1 - clickPos.x) / time;
			}

	}


	protected override float runTo ()
	{

		// Must be set before base.runTo so that the next run uses it.
		fixRunSpeedInNextRun (0.25f);
		float runTime=base.runTo ();

		Player p=getPlayer ();
		VolleyBall vb = p.getMatch ().volleyBall;
		float HAND_HEIGHT = spikeData.clickPos.y;;
		float forcastTime = p.estimateTimeLeft (vb, HAND_HEIGHT);
		float preAniTime=getAniPreTime();
		// Only logs when the ball would reach hand height before the run and the animation lead-in
		// finish; the run time is returned unchanged.
		if (forcastTime <= runTime + preAniTime)
		{
			Debug.Log ("forcastTime:" + forcastTime + " planTime:" + runTime + " preAniTime:" + preAniTime);
		}



		return runTime;
	}

	protected override void runToEnd ()
	{
		base.runToEnd ();
	}


	protected override Quaternion getPersonRotationAtClick (Vector3 clickPos)
	{

		// Called first so that spikeBallPos and spikeBallVel are fresh before checkClickBegin
		// reads them.
		genSpikePlan (clickPos);
			
		Vector3 bv;
		if (getPlayer ().isControlledRole ())
		{
			bv = standSpikeVel;
		} else 
		{
			bv=spikeBallVel;
		}
		// Y is zeroed so the player turns only about the vertical axis.
		bv.y=0;
		return Quaternion.LookRotation (bv);
	}

	protected override bool checkClickBegin (PlayerClickBall e)
	{
		// The base result is ignored; this method always accepts the click.
		base.checkClickBegin (e);

		if (getPlayer ().isControlledRole ()) {
			if (isAutoSetDragHint ())
			{

			 if (PlayingData.getTeachState (2) == PlayingData.TEACH_STATE_NONE) {
				getPlayer ().team.getMatch ().stage.gameUI.tipToChoose.show (2);
			}

			}
		}


		// The event carries the plan stored by genSpikePlan, which other players' states read when
		// the click begins.
		e.clickPos = spikeBallPos;
		e.clickVel = spikeBallVel;
		return true;
	}
	
	Vector3 accurateChange(Vector3 finalVel,int floatLevel)
	{
		Player p = getPlayer ();

		float a=Consts.ACCEL;


		float vx=finalVel.x;
		float vy=finalVel.y;
		float netHeight=p.getMatch().volleyBall.transform.position.y;
		// T is the positive root of h + vy·t - |a|·t²/2 = 0, the time to fall from the ball's
		// current height; with |a| 10, h 3 and vy -5 it is about 0.42.
		float vhight=Mathf.Sqrt(2*Mathf.Abs(a)*netHeight+Mathf.Pow(vy,2));
		float t=(vhight+vy)/Mathf.Abs(a);

		float accurateIncome = (1 - p.getAccurateProperty (floatLevel) / 100f) * p.getAccurateRadius ();
		// Dividing the landing spread by that time shifts the landing x by at most the spread.
		vx+=MathU.randF(-accurateIncome,accurateIncome)/t;

		Vector3 v_accurate= new Vector3(vx,finalVel.y,finalVel.z);

		return v_accurate;
	}

	protected override Vector3 checkClickEnd (PlayerClickBall e, DragDetector.DragLog userOp)
	{
		base.checkClickEnd (e , userOp);

		Player p = getPlayer ();
		// Only a human-controlled player outside autoplay steers the ball by dragging.
		if (p.isControlledRole () && ! AUTOPLAY) {


			// First time with the tutorial state unset: the state is saved and a fixed upward drag
			// of (0,1) is used in place of the player's own drag.
			if (PlayingData.getTeachState (2) == PlayingData.TEACH_STATE_NONE) {
				PlayingData.saveTeachState (2);

				// An upward drag turns the spike into the soft placed ball, built the same way as
				// in genSpikePlan but with 0.1 passed in place of 1.0.
				if(userOp.getDragDir().y>0)
				{
					Vector3 flyBall=new Vector3();
					
					float absz = Mathf.Abs (p.transform.position.z);
					if (absz <= 3)
					{
						float ballz=p.getMatch().volleyBall.transform.position.z;
						float z=-ballz*3;
						z+=Mathf.Sign(z)*MathU.randF(0.4f,1f);
						flyBall = VolleyBall.getFlyVelOverNet (ballz, 0.1f, 0, z);
					}
					else
					{
						float x = MathU.randF (-0.5f, 2.0f) * -Mathf.Sign (p.transform.position.x);
						flyBall = VolleyBall.getFlyVel (3f, x, 10f + MathU.randF (-1f, 1f));
						flyBall.z *= -p.getWhichPartGround ();
					}
					
					int fid = 2;
					flyBall=flyBall.normalized*5f;
					Vector3 v_new=MathU.fixVelAlongDrag(flyBall, new Vector2(0,1), 40f, p.getDragScale());
					if(Audio.instance)
					{
						Audio.instance.playSound (Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
					}
					return accurateChange(v_new,fid);
				}




				int fid0=2;
				Vector3 v_new0=MathU.fixVelAlongDrag(standSpikeVel, new Vector2(0,1), 40f, p.getDragScale());
				if(Audio.instance)
				{
					// Red team plays SPIKE_OUR at operate level 2 and SPIKE_OTHER otherwise; other
					// teams make this sound only at level 2. A random male or female voice follows
					// either way.
					if(p.isRedTeam())
					{
						if(p.getOperateLevel()==2)
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OUR);
						}
						else
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
						}
					}
					else
					{
						if(p.getOperateLevel()==2)
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
						}
					}
					float random=MathU.randF(0,1);
					if(p.getGender()==Player.MALE)
					{
						if(random>0.5f)
						{
						Audio.instance.playSound(Audio.STATE_AUDIO_NAME.MALE_SPIKE);
						}
						else
						{
						Audio.instance.playSound(Audio.STATE_AUDIO_NAME.MALE_DIG);
						}
					}
					else
					{
						if(random>0.5f)
						{
						Audio.instance.playSound(Audio.STATE_AUDIO_NAME.FEMALE_SPIKE);
						}
						else
						{
						Audio.instance.playSound(Audio.STATE_AUDIO_NAME.FEMALE_DIG);
						}
					}
				}
				return accurateChange(v_new0,fid0);
			}


			//swipe product
			if (userOp != null && userOp.hasDragDir ()) {

				// Hint result 0 returns the ball's current velocity, so the ball is not struck.
				if (resultDragHint (userOp.dragStartTime) == 0) {
					return p.getMatch().volleyBall.rigidbody.velocity;
				}



				if(userOp.getDragDir().y>0)
				{
					Vector3 flyBall=new Vector3();

					float absz = Mathf.Abs (p.transform.position.z);
					if (absz <= 3)
					{
						float ballz=p.getMatch().volleyBall.transform.position.z;
						float z=-ballz*3;
						z+=Mathf.Sign(z)*MathU.randF(0.4f,1f);
						flyBall = VolleyBall.getFlyVelOverNet (ballz, 0.1f, 0, z);
					}
					else
					{
						float x = MathU.randF (-0.5f, 2.0f) * -Mathf.Sign (p.transform.position.x);
						flyBall = VolleyBall.getFlyVel (3f, x, 10f + MathU.randF (-1f, 1f));
						flyBall.z *= -p.getWhichPartGround ();
					}
					
					int fid = 0;

					// Hint results 1 and 2 set both the operate level and the accuracy level
					// passed to accurateChange; any other result keeps level 0.
					if(resultDragHint (userOp.dragStartTime) == 1)
					{
						p.setOperateLevel(1);
						fid=1;
					}
					else if(resultDragHint (userOp.dragStartTime) == 2)
					{
						p.setOperateLevel(2);
						fid=2;
					}

					flyBall=flyBall.normalized*5f;
					Vector3 v_new=MathU.fixVelAlongDrag(flyBall, userOp.getDragDir(), 40f, p.getDragScale());

					if(Audio.instance)
					{
						Audio.instance.playSound (Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
					}
					PlayingData.setAchievementCount(3);
					return accurateChange(v_new,fid);
				}


				
				int fid0=0;
				if(resultDragHint (userOp.dragStartTime) == 1)
				{
					p.setOperateLevel(1);
					fid0=1;
				}
				else if(resultDragHint (userOp.dragStartTime) == 2)
				{
					p.setOperateLevel(2);
					fid0=2;
					Vector3 ballPos=p.getMatch().volleyBall.transform.position;



					// At hint result 2 the hit effect also plays when PhoneLevel is zero or more.
					if(GlobalDefine.PhoneLevel>=0)
					{
						SandEffect.playHitEffect(ballPos);
					}
					
				}
				Vector3 v_new0=MathU.fixVelAlongDrag(standSpikeVel, userOp.getDragDir(), 40f, p.getDragScale());
				if(Audio.instance)
				{
					if(p.isRedTeam())
					{
						if(p.getOperateLevel()==2)
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OUR);
						}
						else
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
						}
					}
					else
					{
						if(p.getOperateLevel()==2)
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
						}
					}
					float random=MathU.randF(0,1);
					if(p.getGender()==Player.MALE)
					{
						if(random>0.5f)
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.MALE_SPIKE);
						}
						else
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.MALE_DIG);
						}
					}
					else
					{
						if(random>0.5f)
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.FEMALE_SPIKE);
						}
						else
						{
							Audio.instance.playSound(Audio.STATE_AUDIO_NAME.FEMALE_DIG);
						}
					}
				}
				PlayingData.setAchievementCount(2);
				return accurateChange(v_new0,fid0);
			}

			// With no drag direction the ball keeps its current velocity.
			return p.getMatch().volleyBall.rigidbody.velocity;



		} else {


			if (Audio.instance) {

				Audio.instance.playSound (Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
				float random = MathU.randF (0, 1);
				if (p.getGender () == Player.MALE) {
					if (random > 0.5f) {
						Audio.instance.playSound (Audio.STATE_AUDIO_NAME.MALE_SPIKE);
					} else {
						Audio.instance.playSound (Audio.STATE_AUDIO_NAME.MALE_DIG);
					}
				} else {
					if (random > 0.5f) {
						Audio.instance.playSound (Audio.STATE_AUDIO_NAME.FEMALE_SPIKE);
					} else {
						Audio.instance.playSound (Audio.STATE_AUDIO_NAME.FEMALE_DIG);
					}
				}
			}


			// AI and autoplay players send the ball with the velocity planned in genSpikePlan.
			return spikeBallVel;



		}
	}


	protected override void waitEndBegin (float waitEndDuration)
	{
		base.waitEndBegin (waitEndDuration);
		// After the end wait the player returns to TeamPrepare.
		setWaitEndGoto (PlayerStates.TeamPrepare);
	}

	private int checkCanSpike ()
	{
		Player p = getPlayer ();
		PosVelSim pvs = p.getPosVelSim ();
		VolleyBall vb = p.getMatch ().volleyBall;
		
		pvs.reset ( vb.rigidbody.position , vb.rigidbody.velocity, 0);
		// Predicts where and when the ball reaches hand height from its current rigidbody state.
		pvs.setY (spikeData.clickPos.y );
		
		
		
		Vector3 predictPos = pvs.getPos ();
		float VOLLEY_TIME = pvs.getTime ();
		
		
		
		pvs.reset (predictPos,standSpikeVel , 0);
		pvs.pushZ (0);
		Vector3 reachPeak = pvs.getPos ();
		
		// This also runs genSpikePlan for the predicted point, storing the plan ahead of the
		// click.
		Quaternion q1 = getPersonRotationAtClick (predictPos);
		Vector3 pos1 = getStandPosition (predictPos, q1, spikeData.clickPos);
		float maxRotTime = maxTimeOfRunRotate (pos1, getPersonRotationAtClick (predictPos));
		// Returns 0 when the time to reach hand height is shorter than the worst turn-and-run time
		// plus the animation lead-in.
		if (VOLLEY_TIME < maxRotTime + getAniPreTime ()) {
			return 0;
		}
		
		
		
		return 100;
	}

	public int getRecommendWeight ()
	{
		// Candidate weight read through PlayerStates.CandidateClickState; only 0 or 100.
		return checkCanSpike ();
	}
	
}
