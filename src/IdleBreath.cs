/*
 * Returns a player to a ready spot between rallies and, while idle, decides from an opposing
 * serve's contact event whether the player takes the main or assist role. On entry with no
 * previous state the player is placed on the spot at once. Otherwise the player runs there after a
 * random start delay, with a minimum run time, and the referee is asked to home the player shortly
 * after. Click events arrive here through PlayerState.preMatchHandleEvent while the role is
 * undecided. They are resolved by distance to the predicted ball position and passed on to the
 * main or assist handler, which switches to a receive, block or assist-receive state.
 */
using System;
using UnityEngine;

public class IdleBreath : PlayerState
{
	public IdleBreath(PlayerStates m) : base(m)
	{
	}

	public static readonly string ANI_BREATH = "huxi";
	public static readonly string ANI_STANDBREATH = "zhanlihuxi";
	
	/// <summary>
	/// Picks the spot from the sign of getWhichPartGround and from whether the object's name ends
	/// in "1", which selects the negative-x spot. In the random case with positive ground, a
	/// negative-x player whose two randF(-1,1) draws both return 0.5 lands at (-2 + 0.5, 0, 4 +
	/// 1.5) = (-1.5, 0, 5.5).
	/// </summary>
	private static Vector3 getPreparePosition(Player player)
	{
		int partGnd = player.getWhichPartGround();
		bool isLeft = player.gameObject.name.EndsWith("1");
		
		// Until lesson 0 is done the spots are fixed, so every rally starts from the same
		// place.
		if (PlayingData.getTeachState(0) == PlayingData.TEACH_STATE_NONE)
		{
			// Fixed spots: positive ground gives z = 6 with x = ±2; zero or negative ground gives
			// z = -6 with x = ±1.5.
			if(partGnd > 0)
			{
				if(isLeft)
					return new Vector3(-2,0, 6);
				else
					return new Vector3( 2,0, 6);
			}
			else
			{
				if(isLeft)
					return new Vector3(-1.5f,0,-6);
				else
					return new Vector3( 1.5f,0,-6);
			}
		}
		if(partGnd > 0)
		{
			if(isLeft)
				return new Vector3(-2 + MathU.randF(-1, 1) * 1,0, 4+ MathU.randF(-1, 1) * 3);
			else
				return new Vector3( 2 + MathU.randF(-1, 1) * 1,0, 4+ MathU.randF(-1, 1) * 3);
		}
		else
		{
			if(isLeft)
				return new Vector3(-2 + MathU.randF(-1, 1) * 1,0, -4+ MathU.randF(-1, 1) * 3);
			else
				return new Vector3( 2 + MathU.randF(-1, 1) * 1,0, -4+ MathU.randF(-1, 1) * 3);
		}
	}
	
	
	/// <summary>
	/// Whether the player snaps or runs depends only on whether the state machine has a previous
	/// state; both paths then schedule the idle variations.
	/// </summary>
	public override void enterState()
	{
		base.enterState();
		
		Player player = getPlayer();
		AniProxy ani = player.getAnimation();
		
		
		AbstractState preS = getPlayerStates().getLastState();
		
		// No previous state: loop the standing breath, teleport to the spot, and move the camera
		// only for the controlled role.
		if(preS == null)
		{
			ani.wrapMode = WrapMode.Loop;
			ani.Play(ANI_STANDBREATH);
			
			Vector3 dest = getPreparePosition(player);
			player.setPlayerPosition(dest);
			
			if(player.isControlledRole())
			{
				player.tellCameraPlayerGoto(dest);
			}
		}
		else
		{
			ani.CrossFade(ANI_BREATH);
			
			int partGnd = player.getWhichPartGround();
			float runSp = player.getRawRunSpeed();
			float rotaSp = player.getRawRotateSpeed();
			Vector3 dest = getPreparePosition(player);
			Quaternion rotate = Team.getFaceTo(partGnd);
			
			// The delay is 0.1-0.6 s, plus another 0.1-0.3 s on a coin flip, so it spans 0.1-0.9
			// s; e.g. 0.4 plus 0.2 waits 0.6 s before running.
			float deltaStartTime = MathU.randF(0.1f, 0.6f);
			if(MathU.randBoolean())
			{
				deltaStartTime += MathU.randF(0.1f, 0.3f);
			}
			
			Team checkTeam = player.getMatch().referee.getNextServeTeam();
			if(checkTeam == player.team)
			{
				
			}
			// This must precede runTo, since the pending fix is consumed by the very next runTo
			// call; it slows a short move so it takes at least 0.35 s.
			fixRunSpeedInNextRun(0.35f);
			Match.addDelayTask((Object) => player.getMatch().referee.playerHoming(player),0.1f);
			// On arrival the player faces Team.getFaceTo for its half; runToEnd only restores the
			// breathing animation.
			runTo(
				player,
				runSp,
				rotaSp,
				dest,
				rotate,
				runToEnd,
				true,
				null,
				deltaStartTime);
			
		}
		
		// Idle variations here wait 0.5-40 s between plays and may use either clip.
		playAcciAnimation(null, null, 0.5f, 40, false);
	}
	
	private void runToEnd()
	{
		Player player = getPlayer();
		player.getAnimation().CrossFade(ANI_BREATH);
	}
	
	/// <summary>
	/// The base switches to IdleBreathInt; homing is then requested 0.1 s later through the match
	/// delay queue.
	/// </summary>
	protected override void handleBallFall(BallHitBarrier e)
	{
		base.handleBallFall(e);
		Player player = getPlayer();
		
		Match.addDelayTask((Object) => player.getMatch().referee.playerHoming(player),0.1f);
	}
	
	/// <summary>
	/// Acts on a PlayerClickBall whose clickType is SERVE, whose phase is CONTACT and whose clicker
	/// is on the other team. The player nearer the predicted ball position becomes MainPlayer and
	/// the partner AssistPlayer, and the matching handler runs at once with the same event. On
	/// equal distances this player becomes the assist.
	/// </summary>
	protected override void toBeDecidedPlayerPreHandleEvent(MatchEvent e)
	{
		base.toBeDecidedPlayerPreHandleEvent(e);
		
		PlayerClickBall ballEvent = e as PlayerClickBall;
		if(ballEvent != null)
		{
			Player player = getPlayer();
			Player partner = player.getFriendPlayer();
			bool isBallHit = ballEvent.clickType == PlayerClickBall.SERVE;
			bool isContactTime = ballEvent.phase == PlayerClickBall.CONTACT;
			bool isFriendHit = ballEvent.clicker.team != player.team;
			
			if( isBallHit && isContactTime && isFriendHit)
			{
				Vector3 ballPos = player.forCastBallPos();
				Vector3 selfPos = player.transform.position;
				Vector3 parPos = partner.transform.position;
				float selfDis = (ballPos - selfPos).magnitude;
				float parDis = (ballPos - parPos).magnitude;
				if(selfDis < parDis)
				{
					//i am main player
					player.setPlayerRole(Player.PlayerRole.MainPlayer);
					partner.setPlayerRole(Player.PlayerRole.AssistPlayer);
					mainPlayerPreHandleEvent(e);
				}
				else
				{
					//i am assist player
					player.setPlayerRole(Player.PlayerRole.AssistPlayer);
					partner.setPlayerRole(Player.PlayerRole.MainPlayer);
					assistPlayerPreHandleEvent(e);
				}
			}
		}
	}
	
	/// <summary>
	/// Expects a PlayerClickBall. It switches to ReceiveBall when the clicker is on the other team,
	/// the phase is CONTACT and intentForPartner is false.
	/// </summary>
	protected override void mainPlayerPreHandleEvent(MatchEvent e)
	{
		PlayerClickBall ballEvent = e as PlayerClickBall;
		Player player = getPlayer();
		bool isBallHit = ballEvent.intentForPartner();
		bool isContactTime = ballEvent.phase == PlayerClickBall.CONTACT;
		bool isFriendHit = ballEvent.clicker.team != player.team;
		
		if( isFriendHit && isContactTime && !isBallHit)
		{
			playerStateM.switchState(PlayerStates.ReceiveBall);
		}
	}
	/// <summary>
	/// On a serve contact, a clicker from this player's team leads to BlockBall and one from the
	/// other team to AssistReceiveBall; other events are ignored.
	/// </summary>
	protected override void assistPlayerPreHandleEvent(MatchEvent e)
	{
		Player player = getPlayer();
		PlayerClickBall ballEvent = e as PlayerClickBall;
		if(ballEvent != null)
		{
			int clickType = ballEvent.clickType;
			int phase = ballEvent.phase;

			if(clickType == PlayerClickBall.SERVE &&
				phase == PlayerClickBall.CONTACT)
			{
				if(ballEvent.clicker.team == player.team)
				{
					playerStateM.switchState(PlayerStates.BlockBall);
				}
				else
				{
					playerStateM.switchState(PlayerStates.AssistReceiveBall);
				}
			}
		}
	}
}
