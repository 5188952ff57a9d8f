/*
 * Positions the player near its teammate while waiting for the teammate's touch, timing the run
 * from when the ball reaches the teammate's set height. Once the teammate touches the ball, the
 * state moves to SpikeBall or ReceiveBall.
 */
using UnityEngine;

public class WaitPassBall : PlayerState {

    public WaitPassBall(PlayerStates m) : base(m)
    {
    }

    public override void enterState()
    {
        base.enterState();
		Player self = getPlayer();
		Player target = self.getFriendPlayer();
		int gender = target.getGender();
		float ballClickPosPercent = 0;

        if (gender == Player.MALE)
        {
            ballClickPosPercent = SetUpBall.maleData.clickPos.y;
        }
        else
        {
            ballClickPosPercent = SetUpBall.femaleData.clickPos.y;
        }

        Vector3 position = target.transform.position;
		Vector3 runTarPos = new Vector3();
		// z is absolute, 1 to 2 units into the player's own half. x sits 0.5 to 1.2 units from the
		// teammate on the player's side, kept 0.5 inside the player limits.
		float realDisZRatio = self.getWhichPartGround()* MathU.randF(1 , 2);
		float realDisX = self.transform.position.x - position.x;

		float runTarPosX = position.x + MathU.randF(0.5f , 1.2f) * Mathf.Sign(realDisX);
		runTarPosX = Mathf.Clamp(runTarPosX , Consts.PLAYER_MIN_X + 0.5f , Consts.PLAYER_MAX_X - 0.5f);
		runTarPos.Set(runTarPosX , 0 , realDisZRatio);
		Quaternion faceTo = Quaternion.LookRotation(position - runTarPos);

		// calculate time needed.
		float RunSpeed = self.getRawRunSpeed();
		float RotateSpeed = self.getRawRotateSpeed();
		float ballTime;
		self.forCastBallPos(ballClickPosPercent , out ballTime);
		float runRotateTime = maxTimeOfRunRotate(runTarPos , faceTo);

		// Run time is the slack before the ball arrives, limited to [0, 0.4] and scaled by 0.7 to
		// 1. For example, a 0.9 s ball time with 0.6 s of run and rotation leaves 0.3, giving a
		// run of 0.21 to 0.3 s.
		ballTime -= runRotateTime;
		ballTime = Mathf.Clamp(ballTime , 0 , 0.4f);

		float runTime = ballTime * MathU.randF(0.7f , 1);


		fixRunSpeedInNextRun(0.3f);
		runTo(self , RunSpeed, RotateSpeed,runTarPos , faceTo , runEnd , true , null , runTime);
    }

	protected override void mainPlayerPreHandleEvent (MatchEvent e)
	{
		PlayerClickBall playerClickBall = e as PlayerClickBall;
		if(playerClickBall != null){
			Player clicker = playerClickBall.clicker;
			Player self = getPlayer();
			if(clicker.team == self.team && clicker != self){
				int nextState = getPlayerStates().getNextClickState(new int[]{PlayerStates.SpikeBall , PlayerStates.ReceiveBall} , PlayerStates.ReceiveBall);
				getPlayerStates().switchState(nextState);
			}
		}
	}

    private void runEnd(){
		playAcciAnimation(null , null);
	}

}
