/*
 * Holds the main player deep on its side until the opponents' return, then moves toward where a
 * spike will come down. On entry the player runs to depth 5 opposite the friend's x and plays idle
 * animations when it stops. When an opponent's non-partner spike begins, a controlled player runs
 * toward the point predicted from the real spike velocity. Other players use a spike velocity
 * recorded from an earlier controlled player's spike, or a fixed depth if none is recorded, then
 * move x halfway toward the far sideline. On contact the state moves to the next click state, with
 * ReceiveBall as the default.
 */
using UnityEngine;

public class WaitBallReturn : PlayerState
{
	/// <summary>
	/// Position and velocity recorded from the last controlled player's spike at contact; zero
	/// position means nothing recorded yet.
	/// </summary>
	Vector3 learnSpikePos=new Vector3();
	Vector3 learnSpikeVel=new Vector3();

	public WaitBallReturn (PlayerStates m):base(m,1.0f,0.85f)
	{
	}


	void runTo ()
	{
		Player p = playerStateM.getPlayer ();
		Vector3 dest = new Vector3 (0, 0, 5f);
		dest.z *= p.getWhichPartGround ();

		Player friendPlayer = p.getFriendPlayer ();
		Vector3 friendPos=friendPlayer.transform.position;
		// X lies 0.2 to 1.5 on the side away from the friend; a friend at x = 0 sends the player
		// to negative x, since Mathf.Sign(0) is 1.
		dest.x = MathU.randF (0.2f, 1.5f) * -Mathf.Sign (friendPos.x);
		Quaternion rot = p.transform.rotation;

		float speed = p.getRawRunSpeed ();
		float rotSpeed = p.getRawRotateSpeed ();

		fixRunSpeedInNextRun (0.3f);
		runTo (p, speed, rotSpeed,dest,rot , new RunTo.RunEndCallBack (runToCallBack), true, null, -1);
	}

	public override void enterState ()
	{
		base.enterState ();
		runTo ();
	}



	private void runToCallBack ()
	{
		getPlayer ().getAnimation ().CrossFade (IdleBreath.ANI_BREATH);


		PlayerState.CheckPlay cp = new PlayerState.CheckPlay (delegate()
		{

			// Both checks passed to playAcciAnimation allow play only while the player is standing
			// still.
			if (playerIsRunning ()) {
				return false;
			}
			return true;
		
		});

		playAcciAnimation (cp, cp);


	}



	public override void update ()
	{
		base.update ();

	}
		
	protected override void mainPlayerPreHandleEvent (MatchEvent e)
	{
		base.mainPlayerPreHandleEvent (e);

		Player p = getPlayer ();

		PlayerClickBall pcb = e as PlayerClickBall;
		if (pcb != null) {
			bool isSelfTeam = (pcb.clicker.team == p.team);
			bool intentForPartner = pcb.intentForPartner ();
			
			if (!isSelfTeam && !intentForPartner) {
				if (pcb.phase == PlayerClickBall.BEGIN && pcb.clickType == PlayerClickBall.SPIKE) {
					Vector3 dest=new Vector3();
					Vector3 ballClickPos=pcb.clickPos;
					Quaternion rot=p.getTeamFaceTo();
					if (p.isControlledRole()) 
					{
						Vector3 ballClickVel = pcb.clickVel;
						dest = getRunToWhere (ballClickPos, ballClickVel);
					} 
					else {
						// With no recorded spike the depth is a quarter of GROUND_HEIGHT into the
						// own half, and x is set below.
						if (MathU.fEqual (learnSpikePos.sqrMagnitude, 0)) {
							dest.z = Consts.GROUND_HEIGHT / 4f * p.getWhichPartGround ();
						} else {

							Vector3 learnBallClickVel=learnSpikeVel;
							// The recorded velocity is mirrored in x when it points the same way
							// as the click's x, so the assumed spike goes across the court.
							if(ballClickPos.x*learnBallClickVel.x>0){
								learnBallClickVel.x *= -1;}
							dest = getRunToWhere (ballClickPos,learnBallClickVel );
						}
					
					
						// X goes halfway between the ball and the opposite sideline; with a
						// half-width of 4 and ball x = 2 that is -1.
						if (ballClickPos.x > 0) {
							dest.x = (ballClickPos.x + -Consts.GROUND_WIDTH / 2) / 2;
						} else {
							dest.x = (ballClickPos.x + Consts.GROUND_WIDTH / 2) / 2;
						}
					
					
						float minDigDis=DigBall.minDigDisFromBall;
						if(minDigDis>0)
						{
							float minX=-Consts.GROUND_WIDTH/2+minDigDis;
							float maxX=Consts.GROUND_WIDTH/2-minDigDis;
							float destX=dest.x;
							// Keeps the destination at least the minimum dig distance inside each
							// sideline.
							dest.x=Mathf.Clamp(destX,minX,maxX);
						}

					}


					fixRunSpeedInNextRun (0.2f);
					runTo(p,dest,rot,new RunTo.RunEndCallBack(spikeRunEnd));
				}
				
				if (pcb.phase == PlayerClickBall.CONTACT) {


						if(pcb.clicker.isControlledRole() && pcb.clickType==PlayerClickBall.SPIKE){
							// Recorded only for a controlled clicker's spike, so AI players
							// anticipate the human player's last spike.
							learnSpikePos= p.getMatch().volleyBall.rigidbody.position;
							learnSpikeVel = p.getMatch().volleyBall.rigidbody.velocity;
					}


						int transState=getPlayerStates().getNextClickState(new int[]{PlayerStates.SpikeBall,PlayerStates.ReceiveBall,PlayerStates.DigBall},PlayerStates.ReceiveBall);
						playerStateM.switchState(transState);
				}
			}
		}
		
	}
	
	
	private Vector3 getRunToWhere (Vector3 clickPos, Vector3 clickVel)
	{
		Player p = getPlayer ();
		Vector3 ppos = p.transform.position;
		
		Vector3 dest = new Vector3 ();
		
		PosVelSim pvs = p.getPosVelSim ();
		pvs.reset (clickPos, clickVel, 0);
		// The spike is projected to dig height, then dropped to the ground to give the ball point.
		pvs.setY (DigBall.getDigHeight (p.getGender ()) );
		
		Vector3 pos = pvs.getPos ();
		pos.y = 0;
		dest = pos;
		
		float minDis2Ball = p.getMinDigDisFromBall () - 0.1f;
		float minDis2Ground = DigBall.getClickRelGroundDis (p.getGender ());
		Vector3 ball2pos = pos - ppos;
		float magn = ball2pos.magnitude;
		
		// Far from the ball point the player stops minDis2Ball short of it along the line from its
		// position; player at z 5 and ball point at z 2 with minDis2Ball 1.1 give a destination of
		// z 3.1.
		if (magn > minDis2Ball) {
			ball2pos -= ball2pos.normalized * minDis2Ball;
			dest = ppos + ball2pos;
		} else if (magn > minDis2Ground) {
			// Closer than that but beyond the ground click distance, the player stays put.
			dest = ppos;
		} else {
			// Too close: the player moves to the ball point offset in z, toward its own back line,
			// by the average of the two distances.
			dest = pos;
			float delt = (minDis2Ground + minDis2Ball) / 2;
			delt *= p.getWhichPartGround ();
			dest.z += delt;
		}
		
		return dest;
	}
	
	private void spikeRunEnd ()
	{
	}

	protected override void assistPlayerPreHandleEvent (MatchEvent e)
	{
		base.assistPlayerPreHandleEvent (e);

		// AssistPlayer events are not expected in this state; debug players log the role if one
		// arrives.
		if (getPlayer ().isDebugPlayer ()) {
			Debug.Log("program can not execut to here:"+getPlayer().getPlayerRole());

		}
	}

	protected override bool enableLog()
	{
		return true;
	}
}
