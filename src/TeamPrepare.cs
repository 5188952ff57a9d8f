/*
 * Sends a player back to a formation spot after a point and assigns the two teammates their roles
 * for the next rally. getBelongWhichPart splits the pair into a left and a right player through a
 * decision object cached on the team, so both teammates read the same split until the rally count
 * changes or the ball falls. The player runs to a quarter-width spot on that side after a short
 * random delay. Roles are then set either on arrival, by taking the role opposite the friend's, or
 * when the opponent's first touch arrives, which moves the player into WaitReturn, BlockBall,
 * ReceiveBall or AssistReceiveBall.
 */
using UnityEngine;

public class TeamPrepare : PlayerState
{
	public TeamPrepare(PlayerStates m) : base(m)
	{
	}

	public static readonly string DECISION_KEY = "DECISION_KEY";

	public class TeamPrepareDecision
	{
		public string leftPlayerName;
		public string rightPlayerName;
		public string putterName;
		public int stateWhenPut;
		public int atWhichRA;
	}

	/// <summary>
	/// Plus 1 for the player named left in the team decision, minus 1 for the other; picks the
	/// destination x and the receive role.
	/// </summary>
	float whichPartOnDuty;

	public override void enterState ()
	{
		base.enterState ();
		whichPartOnDuty=getBelongWhichPart();
		Player p=getPlayer();
		float speed=p.getRawRunSpeed();
		float rotSpeed=p.getRawRotateSpeed();

		// The role is cleared before running so that the teammate's checks see this player as
		// undecided.
		p.clearPlayerRole();

		Vector3 dest = getDest(whichPartOnDuty);
		Quaternion rot = Team.getFaceTo (p.getWhichPartGround ());

		// The delay is 0.1 to 0.4 seconds, doubled half the time, so 0.1 to 0.8.
		float waitTime = MathU.randF (0.1f, 0.4f);
		if (MathU.randBoolean ()) {
			waitTime *= 2;
		}

		fixRunSpeedInNextRun (0.35f);
		runTo (p, speed, rotSpeed,dest,rot ,new RunTo.RunEndCallBack(runToEnd),true,null,waitTime );


	}

	private void runToEnd()
	{
		Player p=getPlayer ();
		Player friend=p.getFriendPlayer();
		Player.PlayerRole friendRole=friend.getPlayerRole();
		// Only after the opponents have touched the ball and the friend has a role does this
		// player take the complementary one: an AssistPlayer friend or any other decided role
		// makes this player MainPlayer.
		if (p.team.getOppositeTeam ().getClickCount () > 0 && friendRole!=Player.PlayerRole.ToBeDecided) {
			Player.PlayerRole role;
			if (friendRole == Player.PlayerRole.MainPlayer) {
				role = Player.PlayerRole.AssistPlayer;
				p.setPlayerRole (role);
				playerStateM.switchState (PlayerStates.BlockBall);
			} else {
				role = Player.PlayerRole.MainPlayer;
				p.setPlayerRole (role);
				playerStateM.switchState (PlayerStates.WaitReturn);
			}
		}

	}

	public override void exitState ()
	{
		base.exitState ();
		Player p=getPlayer();
		Debug.Log(p.name+" leave state teamPrepare.");
	}

	//ex:when player score goted ,then two player run to middle,let next which player to receive?
	//solusion:the closer player's team had been scored,then this player will go to roundabout thought
	/*example :
	 * q1:when player score goted ,then two player run to middle,let next which player to receive
	 *  red team --red 2 have goal
	 *  green team --green 1 is far away from net
	 *  green team --green 2 is far away from net
	 *solus:team prepare state decide the receive ai plan,where green 2 go back is "roundabout thought"
	 * */
	float getBelongWhichPart ()
	{
		Player p = getPlayer ();
		Team t = p.team;
		Player friend=p.getFriendPlayer ();
		Vector3 fromPos=p.transform.position;
		Vector3 toPos=friend.transform.position;

		TeamPrepareDecision tpd=p.team.getCacheValue(DECISION_KEY) as TeamPrepareDecision;
		// One decision is kept per rally count; whichever teammate arrives first with a stale or
		// missing entry writes it, and the other reuses it.
		if(tpd==null ||( tpd!=null && tpd.atWhichRA!=p.team.getRACount()))
		{
			tpd=new TeamPrepareDecision();
			tpd.atWhichRA=t.getRACount();
			tpd.putterName=p.name;
			tpd.stateWhenPut=PlayerStates.TeamPrepare;
			float partSign=1;
			// Teammates on opposite x sides are split by their own x sign; otherwise the name
			// ending decides, so the pair still gets distinct labels.
			if(fromPos.x*toPos.x<0)
			{
				partSign=Mathf.Sign(fromPos.x);
			}
			else
			{
				partSign=p.name.EndsWith("1")?1:-1;
			}
		
			if(partSign>0)
			{
				tpd.leftPlayerName=p.name;
				tpd.rightPlayerName=friend.name;
			}
			else
			{
				tpd.leftPlayerName=friend.name;
				tpd.rightPlayerName=p.name;
			}
		
			p.team.addCacheValue(DECISION_KEY,tpd);
		}

		// Example: player at x = 2 with friend at x = -1 gives sign +1, so the player is left and
		// returns 1.
		if(p.name.Equals(tpd.leftPlayerName))
		{
			return 1;
		}
		else
		{
			return -1;
		}
	}

	protected override void handleBallFall (BallHitBarrier e)
	{
		base.handleBallFall (e);
		// Clearing the cache forces a new split on the next entry into this state.
		getPlayer().team.removeCacheValue(DECISION_KEY);
	}

	private void handleEvent (MatchEvent e)
	{
		PlayerClickBall cb = e as PlayerClickBall;
		if (cb != null) {
			
			Player p = getPlayer ();
			Player friend = p.getFriendPlayer ();
			Player clicker = cb.clicker;
			Team team = clicker.team;
			bool partnerIntent=cb.intentForPartner();
			if (p.team == team) {
				return;}
			
			int oppoClickCount = team.getClickCount ();
			// Only the opponents' first touch of the rally assigns roles here.
			if (oppoClickCount == 1) {
				if (partnerIntent) {

					Player.PlayerRole role;
					Vector3 fromPos=clicker.transform.position;
					Vector3 toPos=p.transform.position;
					// When the partner-intended touch comes from the clicker on the same x side as
					// this player, this player becomes AssistPlayer, otherwise MainPlayer; the
					// friend's existing role below then takes precedence.
					if(fromPos.x*toPos.x>=0)
					{
						role=Player.PlayerRole.AssistPlayer;
					}
					else
					{
						role=Player.PlayerRole.MainPlayer;
					}

					//两个玩家分工逻辑约定：MainPlayer在远离网的一侧等待，AssistPlayer在靠近网的一侧等待
					//如果都在接球，如果Friend是MainPlayer那么我应该做AssistPlayer，反之亦然
					if(friend!=null)
					{
						if(friend.getPlayerRole()==Player.PlayerRole.AssistPlayer)
						{
							role=Player.PlayerRole.MainPlayer;
						}
						else if(friend.getPlayerRole()==Player.PlayerRole.MainPlayer)
						{
							role = Player.PlayerRole.AssistPlayer;
						}
					}

					p.setPlayerRole (role);
					if(role==Player.PlayerRole.MainPlayer)
					{
						playerStateM.switchState (PlayerStates.WaitReturn);
						Debug.Log("team prepare "+p.name+" go to state waitReturn");
					}
					if(role==Player.PlayerRole.AssistPlayer)
					{
						playerStateM.switchState (PlayerStates.BlockBall);
						Debug.Log("team prepare "+p.name+" go to state BlockBall");
					}

					
				} else {	//运动员意向位置接球

					Player.PlayerRole role = judgePlayerRole(whichPartOnDuty);
					p.setPlayerRole (role);

					if (role == Player.PlayerRole.MainPlayer)
					{
						playerStateM.switchState (PlayerStates.ReceiveBall);//状态转向接球
					}

					if (role == Player.PlayerRole.AssistPlayer)
					{
						playerStateM.switchState (PlayerStates.AssistReceiveBall);//状态转向接球
					}

					return;
				}
				
			}

		}

		
	}


	private Player.PlayerRole judgePlayerRole(float whichPartOnDuty)
	{
		Player p=getPlayer();
		Vector3 fastPoint=p.forCastBallPos(1.0f);

		// The ball forecast 1.0 ahead on this player's duty side makes the player AssistPlayer; a
		// forecast x of 0 or on the other side makes it MainPlayer.
		if(whichPartOnDuty*fastPoint.x>0)
		{
			return Player.PlayerRole.AssistPlayer;
		}

		return Player.PlayerRole.MainPlayer;
	}
	
	protected override void toBeDecidedPlayerPreHandleEvent (MatchEvent e)
	{
		base.toBeDecidedPlayerPreHandleEvent (e);
		// The only caller of handleEvent, so roles are assigned from events only while the role is
		// ToBeDecided.
		handleEvent (e);
	}
	
	Vector3 getDest (float whichPartOnDuty)
	{
		Player p = getPlayer ();
		Vector3 dest = new Vector3 ();
		// X is a quarter of the court width toward the duty side; z is 3 to 4 into the player's
		// own half.
		dest.x = Consts.GROUND_WIDTH / 4 * whichPartOnDuty;
		
		dest.y = 0;
		dest.z = MathU.randF (3, 4) * p.getWhichPartGround ();

		return dest;
	}

}
