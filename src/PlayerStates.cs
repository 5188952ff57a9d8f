/*
 * Holds one player's state machine. Integer constants index the states. init builds one instance
 * of each state and hands them to the base manager in that same index order, and the other members
 * look states up by index. Match events reach the current state only while the ball is in play.
 * getNextClickState picks a touch state by asking candidate states, in a fixed order, for a
 * recommendation weight.
 */
using UnityEngine;
public class PlayerStates : StateManager
{
	/// <summary>
	/// Each index constant must equal the position of its state in the array built by init.
	/// WaitReturn, at 3, selects the WaitBallReturn instance.
	/// </summary>
	public static readonly int IdleBreathInt = 0;

	private readonly Player player;

	public static readonly int invalidState = -1;

	public static readonly int TeamPrepare = 1;

	public static readonly int ServeBall = 2;

	public static readonly int WaitReturn = 3;

	public static readonly int ReceiveBall = 4;

	public static readonly int SpikeBall = 5;

	public static readonly int DigBall = 6;

	public static readonly int WaitPassBall = 7;

	public static readonly int AssistReceiveBall = 8;

	public static readonly int SetUpBall = 9;

	public static readonly int BlockBall = 10;

	public static readonly int WaitOperation = 11;

	public interface CandidateClickState
	{
		int getRecommendWeight();
	}

	public PlayerStates(Player player)
	{
		this.player = player;
	}

	public static string getStateStr(int stateIndex)
	{
		// Indexes 0 to 10 map to these names in constant order. Any other index, such as
		// invalidState, yields a string like InvalidState:-1.
		string[] names = new string[]
		{
			"IdleBreath",
			"TeamPrepare",
			"ServeBall",
			"WaitReturn",
			"ReceiveBall",
			"SpikeBall",
			"DigBall",
			"WaitPassBall",
			"AssistReceiveBall",
			"SetUpBall",
			"BlockBall"
		};
		if (stateIndex < 0 || stateIndex >= names.Length)
		{
			return "InvalidState:" + stateIndex;
		}
		return names[stateIndex];
	}

	public override void switchState(int stateIndex)
	{
		base.switchState(stateIndex);
	}

	public override void init()
	{
		IdleBreath idleBreath = new IdleBreath(this);
		TeamPrepare teamPrepare = new TeamPrepare(this);
		ServeBall serveBall = new ServeBall(this);
		ReceiveBall receiveBall = new ReceiveBall(this);
		SpikeBall spikeBall = new SpikeBall(this);
		DigBall digBall = new DigBall(this);
		WaitPassBall waitPassBall = new WaitPassBall(this);
		WaitBallReturn waitBallReturn = new WaitBallReturn(this);
		AssistReceiveBall assistReceiveBall = new AssistReceiveBall(this);
		SetUpBall setUpBall = new SetUpBall(this);
		BlockBall blockBall = new BlockBall(this);
		// WaitOperation takes the receive and spike instances created above, so those must be
		// built before it.
		WaitOperation waitOperation = new WaitOperation(this, receiveBall, spikeBall);
		// The array order is the index contract: moving an entry changes which state each constant
		// selects.
		PlayerState[] states = new PlayerState[]
		{
			idleBreath,
			teamPrepare,
			serveBall,
			waitBallReturn,
			receiveBall,
			spikeBall,
			digBall,
			waitPassBall,
			assistReceiveBall,
			setUpBall,
			blockBall,
			waitOperation
		};
		base.init(states, PlayerStates.IdleBreathInt);
	}

	public override void clearAllState()
	{
		base.clearAllState();
	}

	/// <summary>
	/// Forwards the event to the current state only while the ball is in play; at any other time it
	/// is dropped.
	/// </summary>
	public void preMatchHandleEvent(MatchEvent e)
	{
		Match.MatchState matchState = this.getPlayer().getMatch().getMatchState();
		if (matchState != Match.MatchState.IsPlaying)
		{
			return;
		}
		// The cast yields null when the current state is not a PlayerState, and the event is then
		// dropped.
		PlayerState playerState = base.getCurrentState() as PlayerState;
		if (playerState != null)
		{
			playerState.preMatchHandleEvent(e);
		}
	}

	public PlayerState getPlayerState(int stateIndex)
	{
		return base.getState(stateIndex) as PlayerState;
	}

	public Player getPlayer()
	{
		return this.player;
	}

	public int getNextClickState()
	{
		int[] candidateStateIndexes = new int[]
		{
			PlayerStates.SpikeBall,
			PlayerStates.ReceiveBall,
			PlayerStates.DigBall
		};
		return this.getNextClickState(candidateStateIndexes, PlayerStates.ReceiveBall);
	}

	public int getNextClickState(int[] candidateStateIndexes, int defaultIndex)
	{
		// Candidates are tried in array order. States that do not implement CandidateClickState
		// are skipped, and the first with a positive weight wins. With the default list, if
		// SpikeBall gives no positive weight and ReceiveBall answers 100, ReceiveBall is returned.
		// An empty list, or no positive weight, gives defaultIndex.
		for (int i = 0; i < candidateStateIndexes.Length; i++)
		{
			int stateIndex = candidateStateIndexes[i];
			AbstractState state = this.getState(stateIndex);
			if (state is PlayerStates.CandidateClickState)
			{
				if ((state as PlayerStates.CandidateClickState).getRecommendWeight() > 0)
				{
					return stateIndex;
				}
			}
		}
		return defaultIndex;
	}
}
