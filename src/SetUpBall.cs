/*
 * Implements the set. When the team has one touch so far, it offers weight 100 if the player can
 * get under the ball in time. It lifts the ball toward a point near the net in line with the
 * partner, raising the flight when the partner must run far. As the wait after the touch begins,
 * it caches a TeamPrepare decision naming the left and right players, then goes to TeamPrepare.
 */
using UnityEngine;
public class SetUpBall : AbstractClickBall, PlayerStates.CandidateClickState
{
	public static readonly string ANI_SETUPBALL = "tuoqiu";

	public static AbstractClickBall.ClickData maleData;

	public static AbstractClickBall.ClickData femaleData;

	private AbstractClickBall.ClickData setUpData;

	/// <summary>
	/// The rotate boost 1 and the move boost 1.5: a setter turns as usual and runs half again as
	/// fast.
	/// </summary>
	public SetUpBall(PlayerStates m) : base(m, 1f, 1.5f)
	{
		this.setUpData = AbstractClickBall.getClickData(SetUpBall.maleData, SetUpBall.femaleData, m.getPlayer().getGender());
		base.init(SetUpBall.ANI_SETUPBALL, this.setUpData.aniDura, this.setUpData.clickPreTime, this.setUpData.clickPos, PlayerClickBall.SETUP);
	}

	static SetUpBall()
	{
		SetUpBall.femaleData = new AbstractClickBall.ClickData();
		SetUpBall.femaleData.clickPos = new Vector3(0f, 2.160555f, 0.117486f);
		SetUpBall.femaleData.frameNum = 21;
		SetUpBall.femaleData.clickFid = 12;
		SetUpBall.femaleData.sampleRate = 24;
		SetUpBall.maleData = new AbstractClickBall.ClickData();
		SetUpBall.maleData.clickPos = new Vector3(0f, 2.08312f, 0.1801f);
		SetUpBall.maleData.frameNum = 23;
		SetUpBall.maleData.clickFid = 14;
		SetUpBall.maleData.sampleRate = 24;
	}

	protected override bool allowRunDelay()
	{
		return true;
	}

	protected override float getRunDelayTime(float maxDelayTime)
	{
		float delayTime = base.getRunDelayTime(maxDelayTime);
		// The base delay is divided by 3 and capped at 0.15: 0.6 gives 0.15, and 0.3 gives 0.1.
		delayTime /= 3f;
		return Mathf.Min(0.15f, delayTime);
	}

	protected override float runTo()
	{
		base.fixRunSpeedInNextRun(0.3f);
		return base.runTo();
	}

	protected override Quaternion getPersonRotationAtClick(Vector3 clickPos)
	{
		Vector3 position = base.getPlayer().transform.position;
		// Flattens the target to the player's height, so the turn is only around the vertical
		// axis.
		clickPos.y = position.y;
		return Quaternion.LookRotation(clickPos - position);
	}

	protected override Vector3 checkClickEnd(PlayerClickBall e, DragDetector.DragLog userOp)
	{
		base.checkClickEnd(e, userOp);
		Player player = base.getPlayer();
		Player friendPlayer = player.getFriendPlayer();
		Vector3 friendPos = friendPlayer.transform.position;
		Vector3 selfPos = player.transform.position;
		// The height starts at 2.6..3.1, adds 1.9 unless the first touch was a dig, adds 2 if the
		// partner must run over 3, and drops 1.4 if the partner is within 1.5 and it is over 4.
		float height = 2.6f + MathU.randF(0f, 0.5f);
		if (player.team.getClickType(1) != PlayerClickBall.DIG)
		{
			height += 1.9f;
		}
		float targetX = friendPos.x;
		// Target z is 0.3..0.7 from the net in this player's half; a run over 5 moves it a further
		// 1 from the net, toward the partner.
		float targetZ = MathU.randF(0.3f, 0.7f) * player.getWhichPartGround();
		// Measured before the 5-unit shift of targetZ, so that shift does not affect the height
		// checks. Example: partner at (2, 0, 4), half +1, targetZ 0.5 gives a distance of 3.5.
		// That adds 2 to the height but does not shift z.
		float partnerRunDis = (friendPos - new Vector3(targetX, 0f, targetZ)).magnitude;
		if (partnerRunDis > 5f)
		{
			targetZ += player.getWhichPartGround();
			Debug.Log("after setup, partner need run : " + partnerRunDis + "  self:" + player.name);
		}
		if (partnerRunDis > 3f)
		{
			height += 2f;
		}
		float partnerDis = (friendPos - selfPos).magnitude;
		if (partnerDis < 1.5f && height > 4f)
		{
			height -= 1.4f;
		}
		e.setForPartner(true);
		// Both offsets are relative to this player's position.
		return VolleyBall.getFlyVel(height, targetX - selfPos.x, targetZ - selfPos.z);
	}

	protected override void waitEndBegin(float waitEndDuration)
	{
		base.waitEndBegin(waitEndDuration);
		// The decision is cached as the wait begins, before TeamPrepare is set as the state to
		// enter after the wait.
		this.putTeamPrepareDecision();
		base.setWaitEndGoto(PlayerStates.TeamPrepare);
	}

	private void putTeamPrepareDecision()
	{
		TeamPrepare.TeamPrepareDecision teamPrepareDecision = new TeamPrepare.TeamPrepareDecision();
		Player player = base.getPlayer();
		Player friendPlayer = player.getFriendPlayer();
		teamPrepareDecision.atWhichRA = player.team.getRACount();
		teamPrepareDecision.putterName = player.name;
		teamPrepareDecision.stateWhenPut = PlayerStates.SetUpBall;
		Vector3 ballPos = player.forCastBallPos(1.5f);
		// If the forecast ball position (argument 1.5) has positive x, the partner takes the left
		// and this player the right; otherwise the reverse.
		if (ballPos.x > 0f)
		{
			teamPrepareDecision.leftPlayerName = friendPlayer.name;
			teamPrepareDecision.rightPlayerName = player.name;
		}
		else
		{
			teamPrepareDecision.leftPlayerName = player.name;
			teamPrepareDecision.rightPlayerName = friendPlayer.name;
		}
		player.team.addCacheValue(TeamPrepare.DECISION_KEY, teamPrepareDecision);
	}

	public int getRecommendWeight()
	{
		Player player = base.getPlayer();
		// Answers only when the team has exactly one touch so far; otherwise the weight is 0.
		if (player.team.getClickCount() == 1)
		{
			float ballTime;
			Vector3 clickPos = this.forCastBallPos(out ballTime);
			Quaternion personRotationAtClick = this.getPersonRotationAtClick(clickPos);
			Vector3 standPosition = base.getStandPosition(clickPos, personRotationAtClick, this.setUpData.clickPos);
			float runRotateTime = this.maxTimeOfRunRotate(standPosition, personRotationAtClick);
			// The weight is 100 when the forecast ball time exceeds the run, rotate and animation
			// pre-time combined.
			if (ballTime > runRotateTime + this.getAniPreTime())
			{
				return 100;
			}
			Debug.LogError("bunengtuoqiu");
		}
		return 0;
	}
}
