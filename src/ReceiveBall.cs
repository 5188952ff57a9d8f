/*
 * Implements one player's receive touch. getRecommendWeight predicts whether the player can reach
 * the ball in time and answers 0 or 100 to PlayerStates.getNextClickState. When the touch
 * resolves, checkClickEnd asks shouldSendToPartner whether to pass to the partner. It then builds
 * a launch velocity toward the partner or back across the net, bends it along any user drag and
 * plays sounds. It also sets WaitPassBall or WaitReturn as the state to enter when the touch ends.
 */
using UnityEngine;
public class ReceiveBall : AbstractClickBall, PlayerStates.CandidateClickState
{
	public static readonly string ANI_RECEIVEBALL = "jieqiu";

	/// <summary>
	/// Holds per-gender contact data. The static constructor fills both fields before any instance
	/// constructor reads them.
	/// </summary>
	private static AbstractClickBall.ClickData maleData;

	private static AbstractClickBall.ClickData femaleData;

	private AbstractClickBall.ClickData receiveData;

	private bool propertyVSFailed;

	/// <summary>
	/// The largest partner distance from the net, as absolute z, at which a grade-2 drag turns the
	/// pass into a bonus pass.
	/// </summary>
	private float beforeNet = 1.2f;

	public ReceiveBall(PlayerStates m) : base(m)
	{
		int gender = m.getPlayer().getGender();
		this.receiveData = AbstractClickBall.getClickData(ReceiveBall.maleData, ReceiveBall.femaleData, gender);
		// The animation speed is per gender: females play it at 1.3 instead of 1.2.
		float aniSpeed = 1.2f;
		if (gender == Player.FEMALE)
		{
			aniSpeed = 1.3f;
		}
		base.init(ReceiveBall.ANI_RECEIVEBALL, this.receiveData.aniDura, this.receiveData.clickPreTime, this.receiveData.clickPos, PlayerClickBall.RECEIVE, aniSpeed);
	}

	static ReceiveBall()
	{
		ReceiveBall.femaleData = new AbstractClickBall.ClickData();
		ReceiveBall.femaleData.clickPos = new Vector3(-0.005489f, 0.835015f, 0.4389f);
		ReceiveBall.femaleData.frameNum = 21;
		ReceiveBall.femaleData.clickFid = 12;
		ReceiveBall.femaleData.sampleRate = 24;
		ReceiveBall.maleData = new AbstractClickBall.ClickData();
		ReceiveBall.maleData.clickPos = new Vector3(0f, 0.9599638f, 0.4546f);
		ReceiveBall.maleData.frameNum = 22;
		ReceiveBall.maleData.clickFid = 8;
		ReceiveBall.maleData.sampleRate = 24;
	}

	public override void enterState()
	{
		base.enterState();
	}

	protected override float runTo()
	{
		base.fixRunSpeedInNextRun(0.3f);
		return base.runTo();
	}

	protected override bool allowRunDelay()
	{
		return true;
	}

	protected override Quaternion getPersonRotationAtClick(Vector3 clickPos)
	{
		// The click position is ignored: the player faces the direction Team.getFaceTo gives for
		// its half.
		int whichPartCourt = base.getPlayer().getWhichPartGround();
		return Team.getFaceTo(whichPartCourt);
	}

	protected override bool checkClickBegin(PlayerClickBall e)
	{
		this.propertyVSFailed = false;
		// Tip 3 shows only for the user-controlled player with the auto drag hint on, and only
		// until teach state 3 is saved; checkClickEnd saves it on the first drag.
		if (base.getPlayer().isControlledRole() && base.isAutoSetDragHint() && PlayingData.getTeachState(3) == PlayingData.TEACH_STATE_NONE)
		{
			base.getPlayer().team.getMatch().stage.gameUI.tipToChoose.show(3);
		}
		return base.checkClickBegin(e);
	}

	protected override Vector3 checkClickEnd(PlayerClickBall e, DragDetector.DragLog userOp)
	{
		base.checkClickEnd(e, userOp);
		Player player = base.getPlayer();
		// Decided before any branch, so the random roll inside shouldSendToPartner happens once
		// per touch.
		bool sendToPartner = this.shouldSendToPartner();
		if (userOp != null)
		{
			this.propertyVSFailed = false;
			if (PlayingData.getTeachState(3) == PlayingData.TEACH_STATE_NONE)
			{
				PlayingData.saveTeachState(3);
				PlayingData.saveTeachState(PlayingData.CHOOSE_HINT);
			}
		}
		else
		{
			// Without a user drag, propertyVSFailed is rolled from getDefenseOkPro with base 0.7.
			this.propertyVSFailed = !MathU.randProbability(base.getDefenseOkPro(0.7f, true));
		}
		if (sendToPartner)
		{
			Player partner = player.getFriendPlayer();
			// The aim point is 75% of the way to the partner. Its x is jittered by up to 0.5. Its
			// z is pulled back toward this player by a random 0..1, capped at the partner's
			// distance from the net minus 0.1. Example: player z 6 and partner z 2 give an offset
			// of -3, and a roll of 0.5 makes it -2.5.
			Vector3 toPartner = partner.transform.position - player.transform.position;
			toPartner *= 0.75f;
			toPartner.x += MathU.randF(-0.5f, 0.5f);
			toPartner.z += Mathf.Min(Mathf.Abs(partner.transform.position.z) - 0.1f, MathU.randF(0f, 1f)) * -Mathf.Sign(toPartner.z);
			Vector3 flyVel = VolleyBall.getFlyVel(3.7f, toPartner.x, toPartner.z);
			if (userOp != null && userOp.hasDragDir())
			{
				flyVel = MathU.fixVelAlongDrag(flyVel, userOp.getDragDir(), 60f, player.getDragScale());
			}
			e.setForPartner(true);
			if (player.isControlledRole() && !AbstractClickBall.AUTOPLAY)
			{
				if (userOp != null)
				{
					// A grade-2 drag with the partner within beforeNet of the net raises the
					// flight argument from 3.7 to 5.2. It also marks the click as bonus and sends
					// this player to WaitReturn instead of WaitPassBall.
					if (base.resultDragHint(userOp.dragStartTime) == 2 && Mathf.Abs(partner.transform.position.z) <= this.beforeNet)
					{
						flyVel = VolleyBall.getFlyVel(5.2f, toPartner.x, toPartner.z);
						e.setIsBonus(true);
						base.setWaitEndGoto(PlayerStates.WaitReturn);
					}
					else
					{
						base.setWaitEndGoto(PlayerStates.WaitPassBall);
					}
					PlayingData.setAchievementCount(6);
				}
				else
				{
					base.setWaitEndGoto(PlayerStates.WaitPassBall);
					// The controlled player with no drag leaves the ball on its current velocity
					// and returns before any sound plays.
					return player.getMatch().volleyBall.GetComponent<Rigidbody>().velocity;
				}
			}
			else
			{
				base.setWaitEndGoto(PlayerStates.WaitPassBall);
			}
			if (Audio.instance)
			{
				if (player.isRedTeam())
				{
					Audio.instance.playSound(Audio.STATE_AUDIO_NAME.DIG_BALL_OUR);
				}
				else
				{
					Audio.instance.playSound(Audio.STATE_AUDIO_NAME.DIG_BALL_OTHER);
				}
			}
			return flyVel;
		}
		Vector3 result;
		float netDis = Mathf.Abs(player.transform.position.z);
		// Within 3 of the net the ball goes back over. deltaZ mirrors ballZ across the net and
		// adds 0.7..1 more in the same direction: ballZ 1.5 gives -3, then about -3.85. In the
		// tutorial case (teach state 2 unset, level 0) the third argument is 2 instead of 0.
		if (netDis <= 3f)
		{
			float ballZ = player.getMatch().volleyBall.transform.position.z;
			float deltaZ = -ballZ * 2f;
			deltaZ += Mathf.Sign(deltaZ) * MathU.randF(0.7f, 1f);
			if (PlayingData.getTeachState(2) == PlayingData.TEACH_STATE_NONE && PlayingData.levelNumber == 0)
			{
				result = VolleyBall.getFlyVelOverNet(ballZ, 3f, 2f, deltaZ);
			}
			else
			{
				result = VolleyBall.getFlyVelOverNet(ballZ, 3f, 0f, deltaZ);
			}
		}
		else
		{
			// Farther back, x moves -0.5..2 away from the side of the player's own x, and z
			// travels 8±1 toward the other half.
			float deltaX = MathU.randF(-0.5f, 2f) * -Mathf.Sign(player.transform.position.x);
			result = VolleyBall.getFlyVel(3f, deltaX, 8f + MathU.randF(-1f, 1f));
			result.z *= -player.getWhichPartGround();
		}
		// A drag bends this velocity with 35 as the argument, where the partner pass uses 60.
		if (userOp != null && userOp.hasDragDir())
		{
			result = MathU.fixVelAlongDrag(result, userOp.getDragDir(), 35f, player.getDragScale());
		}
		e.setForPartner(false);
		base.setWaitEndGoto(PlayerStates.WaitReturn);
		if (Audio.instance)
		{
			if (player.isRedTeam())
			{
				Audio.instance.playSound(Audio.STATE_AUDIO_NAME.DIG_BALL_OUR);
			}
			else
			{
				Audio.instance.playSound(Audio.STATE_AUDIO_NAME.DIG_BALL_OTHER);
			}
			float roll = MathU.randF(0f, 1f);
			if (player.getGender() == Player.MALE)
			{
				if (roll > 0.5f)
				{
					Audio.instance.playSound(Audio.STATE_AUDIO_NAME.MALE_SPIKE);
				}
				else
				{
					Audio.instance.playSound(Audio.STATE_AUDIO_NAME.MALE_DIG);
				}
			}
			else if (roll > 0.5f)
			{
				Audio.instance.playSound(Audio.STATE_AUDIO_NAME.FEMALE_SPIKE);
			}
			else
			{
				Audio.instance.playSound(Audio.STATE_AUDIO_NAME.FEMALE_DIG);
			}
		}
		return result;
	}

	private bool shouldSendToPartner()
	{
		// For the red team the result is true only on the team's first touch. For the other team
		// it is false in the tutorial case and false on half of the rolls; otherwise the same
		// first-touch rule applies.
		Player player = base.getPlayer();
		Team team = player.team;
		int clickCount = team.getClickCount();
		if (!player.isRedTeam())
		{
			if (PlayingData.getTeachState(2) == PlayingData.TEACH_STATE_NONE && PlayingData.levelNumber == 0)
			{
				return false;
			}
			if (MathU.randF(0f, 1f) <= 0.5f)
			{
				return false;
			}
		}
		return clickCount == 0;
	}

	private int checkCanReceive()
	{
		Player player = base.getPlayer();
		PosVelSim posVelSim = player.getPosVelSim();
		VolleyBall volleyBall = player.getMatch().volleyBall;
		// Simulates the ball from its current rigidbody position and velocity to the receive
		// contact height. It then compares the arrival time with the time needed to run, rotate
		// and play the animation up to contact.
		posVelSim.reset(volleyBall.GetComponent<Rigidbody>().position, volleyBall.GetComponent<Rigidbody>().velocity, 0f);
		posVelSim.setY(this.receiveData.clickPos.y);
		Vector3 pos = posVelSim.getPos();
		float time = posVelSim.getTime();
		Quaternion personRotationAtClick = this.getPersonRotationAtClick(pos);
		Vector3 standPosition = base.getStandPosition(pos, personRotationAtClick, this.receiveData.clickPos);
		float runRotateTime = this.maxTimeOfRunRotate(standPosition, personRotationAtClick);
		// For AI players in level 0 the tutorial overrides the prediction: 100 while teach state 2
		// is unset, and 0 while it is waiting.
		if (!base.getPlayer().isControlledRole())
		{
			if (PlayingData.getTeachState(2) == PlayingData.TEACH_STATE_NONE && PlayingData.levelNumber == 0)
			{
				Debug.LogError("wocao");
				return 100;
			}
			if (PlayingData.getTeachState(2) == PlayingData.TEACH_STATE_WAITING && PlayingData.levelNumber == 0)
			{
				Debug.LogError("jiebudao");
				return 0;
			}
		}
		// Example: arrival at 0.9 s, run and rotate 0.6 s, animation pre-time 0.35 s; since 0.9 <=
		// 0.95, the result is 0.
		if (time <= runRotateTime + this.getAniPreTime())
		{
			return 0;
		}
		return 100;
	}

	protected override bool enableLog()
	{
		return true;
	}

	public int getRecommendWeight()
	{
		return this.checkCanReceive();
	}
}
