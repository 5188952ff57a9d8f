/*
 * Runs a serve. The player is placed at z 9 on its own half and waits for a drag, with the touch
 * prompt shown until one arrives. The ball stays in hand until the release frame, is tossed with a
 * velocity that reaches the contact point at the contact frame, and is then hit toward the far
 * side. All timing comes from ServeData frame counts at the sample rate. After the touch, the
 * state switches to WaitReturn after a 0.1 s delay.
 */
using UnityEngine;
public class ServeBall : AbstractClickBall
{
	/// <summary>
	/// Frame-based serve timing: each time is a frame index times 1/sampleRate. For the male data
	/// that is 1/24 s per frame, release at 12/24 = 0.5 s, contact at 37/24 ≈ 1.54 s, and a whole
	/// animation of 52/24 ≈ 2.17 s.
	/// </summary>
	public class ServeData
	{
		public Vector3 freePos;

		public int freeFid;

		public Vector3 clickPos;

		public int clickFid;

		public int frameNum;

		public int sampleRate = 24;

		public float frameTime
		{
			get
			{
				return 1f / this.sampleRate;
			}
		}

		public float aniDuration
		{
			get
			{
				return this.frameTime * this.frameNum;
			}
		}

		public float timeToClick
		{
			get
			{
				return this.frameTime * this.clickFid;
			}
		}

		public float timeToFree
		{
			get
			{
				return this.frameTime * this.freeFid;
			}
		}
	}

	public static readonly Vector3 SERVE_POS = new Vector3(0f, 0f, 9f);

	public static readonly string ANI_SERVEBALL = "faqiu";

	private static ServeBall.ServeData maleData;

	private static ServeBall.ServeData femaleData;

	private ServeBall.ServeData serveData;

	private bool shouldAttach;

	public ServeBall(PlayerStates m) : base(m)
	{
		this.serveData = ServeBall.getServeData(m.getPlayer().getGender());
		base.init(ServeBall.ANI_SERVEBALL, this.serveData.aniDuration, this.serveData.timeToClick, this.serveData.clickPos, PlayerClickBall.SERVE);
	}

	static ServeBall()
	{
		ServeBall.maleData = new ServeBall.ServeData();
		ServeBall.maleData.freePos = new Vector3(-0.29f, 1.403f, 8.26f);
		ServeBall.maleData.freeFid = 12;
		ServeBall.maleData.clickPos = new Vector3(-0.17f, 2.943f, 8.625f);
		ServeBall.maleData.clickFid = 37;
		ServeBall.maleData.frameNum = 52;
		ServeBall.maleData.sampleRate = 24;
		ServeBall.femaleData = new ServeBall.ServeData();
		// Female positions are given in units 80 times smaller, so dividing by 80 scales them; for
		// example, y 137.5 / 80 ≈ 1.72.
		ServeBall.femaleData.freePos = new Vector3(4.199997f, 137.5f, -28.5f) / 80f;
		ServeBall.femaleData.freeFid = 13;
		ServeBall.femaleData.clickPos = new Vector3(-9.5f, 181.2f, 4.200012f) / 80f;
		ServeBall.femaleData.clickFid = 30;
		ServeBall.femaleData.frameNum = 44;
		ServeBall.femaleData.sampleRate = 24;
	}

	/// <summary>
	/// Any gender other than Player.MALE gets the female data.
	/// </summary>
	public static ServeBall.ServeData getServeData(int gender)
	{
		if (gender == Player.MALE)
		{
			return ServeBall.maleData;
		}
		return ServeBall.femaleData;
	}

	protected override Vector3 forCastBallPos()
	{
		// The serve contact point is not taken from a ball forecast; zero is returned instead.
		return Vector3.zero;
	}

	protected override Quaternion getPersonRotationAtClick(Vector3 clickPos)
	{
		int whichPartClickGround = base.getPlayer().getWhichPartGround();
		return Team.getFaceTo(whichPartClickGround);
	}

	protected override Vector3 getStandPosition(Vector3 clickPos, Quaternion r, Vector3 relPos)
	{
		int whichPartClickGround = base.getPlayer().getWhichPartGround();
		// All arguments are ignored. SERVE_POS is mirrored to z -9 for a negative half, and x is a
		// random 1..3 on the side of the player's current x. Example: x -2 in half -1 gives
		// (-1..-3, 0, -9).
		Vector3 a = ServeBall.SERVE_POS;
		if (whichPartClickGround < 0)
		{
			a *= -1f;
		}
		a.x = MathU.randF(1f, 3f) * Mathf.Sign(base.getPlayer().transform.position.x);
		return a;
	}

	protected override void waitChanceBegin()
	{
		base.waitChanceBegin();
		Player player = base.getPlayer();
		if (player.isRedTeam())
		{
			GameUI gameUI = player.getMatch().stage.gameUI;
			// Clears any earlier drag, so a stale swipe cannot start the serve at once.
			gameUI.getDragDetector().deleteDrag();
		}
	}

	protected override bool waitChanceShouldEnd(float alreadyWaitTime)
	{
		Player player = base.getPlayer();
		GameUI gameUI = player.getMatch().stage.gameUI;
		DragDetector.DragLog dragLog = gameUI.getDragDetector().getLatestDragLog();
		// Any drag ends the wait and is consumed. Until then, the touch prompt is shown on every
		// poll.
		if (dragLog != null)
		{
			base.getPlayer().getMatch().touchToStart.hide();
			gameUI.getDragDetector().deleteDrag();
			return true;
		}
		base.getPlayer().getMatch().touchToStart.show();
		return false;
	}

	protected override bool checkChancePassed()
	{
		// The serve chance never lapses; waiting ends only through waitChanceShouldEnd.
		return false;
	}

	protected override bool checkClickBegin(PlayerClickBall clickE)
	{
		// Each click phase starts with the ball held; shouldAttachHand releases it later.
		this.shouldAttach = true;
		return base.checkClickBegin(clickE);
	}

	private bool shouldAttachHand()
	{
		if (this.shouldAttach)
		{
			// Once timeToFree has passed since the click phase began, the flag drops and the ball
			// is freed exactly once, whichever caller polls first.
			float heldTime = Time.time - base.getCheckClickStartTS();
			if (heldTime >= this.serveData.timeToFree)
			{
				this.shouldAttach = false;
				this.ballFreedByHand();
			}
		}
		return this.shouldAttach;
	}

	private void ballFreedByHand()
	{
		Vector3 freeBallVel = this.getFreeBallVel();
		Match match = base.getPlayer().getMatch();
		match.volleyBall.freeByHand(freeBallVel);
		if (PlayingData.getTeachState(0) == PlayingData.TEACH_STATE_NONE)
		{
			match.stage.gameUI.tipToServe.showIfNeed();
		}
	}

	private Vector3 getFreeBallVel()
	{
		Vector3 freePos = this.serveData.freePos;
		Vector3 clickPos = this.serveData.clickPos;
		// Computes the launch velocity from the release point to the contact point over the frames
		// between them. Horizontal parts are displacement over time. The vertical part uses dy/t -
		// ACCEL*t/2, treating Consts.ACCEL as the constant vertical acceleration. Male data: t =
		// 25/24 ≈ 1.04 s, dy = 1.54, average about 1.48. x and z are mirrored by the half; y is
		// not.
		float flyTime = this.serveData.timeToClick - this.serveData.timeToFree;
		Vector3 result = (clickPos - freePos) / flyTime;
		float averageVelY = (clickPos.y - freePos.y) / flyTime;
		float velYChange = Consts.ACCEL * flyTime;
		int whichPartClickGround = base.getPlayer().getWhichPartGround();
		result.y = averageVelY - 0.5f * velYChange;
		result.x *= whichPartClickGround;
		result.z *= whichPartClickGround;
		return result;
	}

	protected override void updateCheckClick()
	{
		// While the ball is held, riseByHand is applied on each update before the base click check
		// runs.
		if (this.shouldAttachHand())
		{
			Player player = base.getPlayer();
			VolleyBall volleyBall = player.getMatch().volleyBall;
			volleyBall.riseByHand(player);
		}
		base.updateCheckClick();
	}

	protected override bool isClickShouldHappen(DragDetector.DragLog userOp, float phaseTimePast)
	{
		// No hit can happen while the ball is still in hand.
		return !this.shouldAttachHand() && base.isClickShouldHappen(userOp, phaseTimePast);
	}

	protected override Vector3 checkClickEnd(PlayerClickBall e, DragDetector.DragLog userOp)
	{
		base.checkClickEnd(e, userOp);
		Player player = base.getPlayer();
		float height;
		float disX = 0f;
		float disZ;
		if (player.getGender() == Player.MALE)
		{
			height = 1.2f + MathU.randF(-0.1f, 0.1f);
			// z target is the far side: 11 for males, 13 for females, against the server's half;
			// the flight's height is varied by ±0.1.
			disZ = 11f * -player.getWhichPartGround();
		}
		else
		{
			height = 2.6f + MathU.randF(-0.1f, 0.1f);
			disZ = 13f * -player.getWhichPartGround();
		}
		if (userOp != null && userOp.hasDragDir())
		{
			// Computed before the tutorial check; the tutorial path below builds its own velocity
			// instead.
			Vector3 flyVel = VolleyBall.getFlyVel(height, disX, disZ);
			// On the first serve with a drag (teach state 0 unset), the step is saved and x is
			// aimed straight at the blue team's player1. The velocity is returned without bending.
			if (PlayingData.getTeachState(0) == PlayingData.TEACH_STATE_NONE)
			{
				PlayingData.saveTeachState(0);
				disX = base.getPlayer().getMatch().blueTeam.player1.transform.position.x - player.transform.position.x;
				if (Audio.instance)
				{
					Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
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
				return VolleyBall.getFlyVel(height, disX, disZ);
			}
			Vector2 dragDir = userOp.getDragDir();
			// A zero-length drag is replaced by a mostly forward direction, with x random in ±0.2.
			if (MathU.fEqual(dragDir.sqrMagnitude, 0f))
			{
				dragDir.Set(MathU.randF(-0.2f, 0.2f), 1f);
			}
			// Drag grades 1 and 2 set the operate level; any other grade leaves it unchanged.
			if (base.resultDragHint(userOp.dragStartTime) == 1)
			{
				player.setOperateLevel(1);
			}
			else if (base.resultDragHint(userOp.dragStartTime) == 2)
			{
				player.setOperateLevel(2);
			}
			if (Audio.instance)
			{
				if (player.isRedTeam())
				{
					Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OUR);
				}
				else
				{
					Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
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
			// Bends the default flight along the drag, with 22 as the fixVelAlongDrag argument.
			return MathU.fixVelAlongDrag(flyVel, dragDir, 22f, player.getDragScale());
		}
		float x = player.transform.position.x;
		// Without a drag, disX is chosen so the landing x (the player's x plus disX) stays at
		// least 1 inside PLAYER_MIN_X..PLAYER_MAX_X.
		disX += MathU.randF(Consts.PLAYER_MIN_X - x + 1f, Consts.PLAYER_MAX_X - x - 1f);
		if (Audio.instance)
		{
			Audio.instance.playSound(Audio.STATE_AUDIO_NAME.SPIKE_OTHER);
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
		return VolleyBall.getFlyVel(height, disX, disZ);
	}

	protected override void waitEndStateSwitch(int toState)
	{
		// The requested state is discarded: base gets invalidState, and a delayed task enters
		// WaitReturn 0.1 s later.
		base.waitEndStateSwitch(PlayerStates.invalidState);
		Match.addDelayTask(this.switchToWaitReturn, 0.1f);
	}

	private void switchToWaitReturn(object param)
	{
		base.getPlayerStates().switchState(PlayerStates.WaitReturn);
	}
}
