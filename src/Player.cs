using UnityEngine;

/// <summary>
/// One player of a team: its state machine, role, gender, animation, forecasts of the ball and the
/// properties from the level table. The red team's players are the ones the user controls.
/// </summary>
public class Player : MonoBehaviour {

	public enum PlayerRole {
		MainPlayer,
		AssistPlayer,
		ToBeDecided
	}

	public static readonly int MALE = 0;
	public static readonly int FEMALE = 1;

	public static readonly string ani_run = "paobu";
	// The run speed at which the run clip plays at its own speed.
	public static readonly float ANI_STAND_RUN_SPEED = 4.5f;
	public static readonly float MIN_RAW_RUN_SPEED = 2f;

	private static readonly float RAW_RUN_SPEED = 4.5f;
	private static readonly float RAW_ROTATE_SPEED = 360f;
	private static readonly Vector3 CAMERA_OFFSET = new Vector3(0, 5f, 7f);
	private static readonly float CAMERA_MOVE_TIME = 0.5f;

	// Columns of the level's row in PlayingData.playerPropertyData.
	private static readonly int BLUE_ATTACK = 2;
	private static readonly int BLUE_DEFENSE = 3;
	private static readonly int BLUE_HANGING_BALL = 4;
	private static readonly int BLUE_ACCURATE = 5;
	private static readonly int ACCURATE_RADIUS = 6;
	private static readonly int RED_ATTACK = 7;
	private static readonly int RED_DEFENSE = 8;
	private static readonly int RED_ACCURATE = 9;
	private static readonly int DRAG_SCALE = 12;

	public Team team;
	public int gender = MALE;
	public GameObject model;
	public PositionTracker leftHandTracker;
	public PositionTracker rightHandTracker;
	public bool debugPlayer;

	private PlayerStates playerStates;
	private PlayerRole playerRole = PlayerRole.ToBeDecided;
	private AniProxy aniProxy;
	private PosVelSim posVelSim;
	private int operateLevel;
	private bool camFollowDisabledOnce;
	private Vector3 camFrom;
	private Vector3 camTo;
	private float camStartTime;
	private float camMoveTime = -1;

	private void Start() {
		aniProxy = new AniProxy(model.animation);
		posVelSim = new PosVelSim(this);
		// The states are built once the match, the team and the stage exist.
		playerStates = new PlayerStates(this);
		playerStates.init();
		getMatch().preHandler += playerStates.preMatchHandleEvent;
	}

	private void Update() {
		playerStates.update();
		updateCamera();
	}

	public Match getMatch() {
		return team.getMatch();
	}

	public int getPlayerState() {
		return playerStates.getCurrentStateIndex();
	}

	public PlayerRole getPlayerRole() {
		return playerRole;
	}

	public void setPlayerRole(PlayerRole role) {
		playerRole = role;
	}

	public void clearPlayerRole() {
		playerRole = PlayerRole.ToBeDecided;
	}

	/// <summary>
	/// The server goes to serve; everyone else keeps its state with the role, and the states take
	/// the rally from there.
	/// </summary>
	public void beginRound(bool needServeBall, PlayerRole role) {
		setPlayerRole(role);
		operateLevel = 0;
		if (needServeBall && role == PlayerRole.MainPlayer) {
			playerStates.switchState(PlayerStates.ServeBall);
		}
	}

	/// <summary>Fresh states: the player stands at its prepare spot at once.</summary>
	public void restartBegin() {
		PlayerState current = playerStates.getCurrentState() as PlayerState;
		if (current != null) {
			current.exitState();
		}
		clearPlayerRole();
		playerStates.init();
	}

	public int getGender() {
		return gender;
	}

	public AniProxy getAnimation() {
		return aniProxy;
	}

	public float getRawRunSpeed() {
		return RAW_RUN_SPEED;
	}

	public float getRawRotateSpeed() {
		return RAW_ROTATE_SPEED;
	}

	public void setPlayerPosition(Vector3 pos) {
		transform.position = pos;
	}

	public int getWhichPartGround() {
		return team.getWhichPartGround();
	}

	public Quaternion getTeamFaceTo() {
		return Team.getFaceTo(getWhichPartGround());
	}

	public Player getFriendPlayer() {
		return team.getFriendPlayer(this);
	}

	public bool isRedTeam() {
		return team == getMatch().redTeam;
	}

	public bool isControlledRole() {
		return isRedTeam();
	}

	public bool isDebugPlayer() {
		return debugPlayer;
	}

	public PosVelSim getPosVelSim() {
		return posVelSim;
	}

	/// <summary>
	/// Where the ball will fall through the height clickY, and in how many seconds; the ball's
	/// place now when it will never reach that height.
	/// </summary>
	public Vector3 forCastBallPos(float clickY, out float time) {
		Rigidbody ball = getMatch().volleyBall.rigidbody;
		PosVelSim sim = new PosVelSim(this);
		sim.reset(ball.position, ball.velocity);
		if (!sim.setY(clickY)) {
			time = 0;
			return ball.position;
		}
		time = sim.getTime();
		return sim.getPos();
	}

	public Vector3 forCastBallPos(float clickY) {
		float time;
		return forCastBallPos(clickY, out time);
	}

	/// <summary>Where the ball will land.</summary>
	public Vector3 forCastBallPos() {
		return forCastBallPos(0);
	}

	public float estimateTimeLeft(VolleyBall ball, float y) {
		float time;
		forCastBallPos(y, out time);
		return time;
	}

	public bool ballWillFallInMyGround() {
		Vector3 pos = forCastBallPos();
		return Mathf.Abs(pos.x) <= Consts.GROUND_WIDTH / 2 && pos.z * getWhichPartGround() >= 0
			&& Mathf.Abs(pos.z) <= Consts.GROUND_HEIGHT / 2;
	}

	public float getMinDigDisFromBall() {
		return (playerStates.getPlayerState(PlayerStates.DigBall) as DigBall).getMinDigDisFromBall();
	}

	/// <summary>How well the user timed the last touch: 0 missed, 1 good, 2 perfect.</summary>
	public void setOperateLevel(int level) {
		operateLevel = level;
	}

	public int getOperateLevel() {
		return operateLevel;
	}

	private float getProperty(int column) {
		string[] vars = PlayingData.playerPropertyData[PlayingData.levelNumber].Split(GlobalDefine.Data_Little_Symbol);
		return float.Parse(vars[column]);
	}

	public float getDragScale() {
		return getProperty(DRAG_SCALE);
	}

	public float getHangingBallProperty() {
		return isRedTeam() ? 0 : getProperty(BLUE_HANGING_BALL);
	}

	/// <summary>0 to 100; the user's accuracy grows with the operate level of the touch.</summary>
	public float getAccurateProperty(int level) {
		return isRedTeam() ? getProperty(RED_ACCURATE + Mathf.Clamp(level, 0, 2)) : getProperty(BLUE_ACCURATE);
	}

	public float getAccurateRadius() {
		return getProperty(ACCURATE_RADIUS);
	}

	/// <summary>
	/// The chance that the attacker's touch beats the defender: an even match gives 0.5, and the
	/// attack against the defense moves it by up to halfRangeRatio either way; a clear ball is
	/// half as hard to defend.
	/// </summary>
	public static float getAttackPro(Player attacker, Player defender, float halfRangeRatio, bool isClear) {
		if (attacker == null) {
			return 0;
		}
		float attack = attacker.getProperty(attacker.isRedTeam() ? RED_ATTACK : BLUE_ATTACK);
		float defense = defender.getProperty(defender.isRedTeam() ? RED_DEFENSE : BLUE_DEFENSE);
		float pro = 0.5f + (attack / (attack + defense) - 0.5f) * 2 * halfRangeRatio;
		if (isClear) {
			pro /= 2;
		}
		return Mathf.Clamp01(pro);
	}

	public void tellCameraPlayerGoto(Vector3 dest) {
		tellCameraPlayerGoto(dest, CAMERA_MOVE_TIME);
	}

	/// <summary>Moves the scene's camera behind dest, seen from the player's side, over time.</summary>
	public void tellCameraPlayerGoto(Vector3 dest, float time) {
		Camera cam = Camera.main;
		if (cam == null) {
			return;
		}
		camFrom = cam.transform.position;
		camTo = new Vector3(dest.x / 2, CAMERA_OFFSET.y, dest.z + CAMERA_OFFSET.z * getWhichPartGround());
		camStartTime = Time.time;
		camMoveTime = time;
	}

	public void disableCamFollowAtNext() {
		camFollowDisabledOnce = true;
	}

	/// <summary>The user's players move the camera, but for the one run after disableCamFollowAtNext.</summary>
	public bool allowCameraFollow() {
		bool allow = isControlledRole() && !camFollowDisabledOnce;
		camFollowDisabledOnce = false;
		return allow;
	}

	private void updateCamera() {
		Camera cam = Camera.main;
		if (camMoveTime < 0 || cam == null) {
			return;
		}
		float progress = camMoveTime > 0 ? Mathf.Clamp01((Time.time - camStartTime) / camMoveTime) : 1;
		cam.transform.position = camFrom + (camTo - camFrom) * progress;
		if (progress >= 1) {
			camMoveTime = -1;
		}
	}
}
