/*
 * Runs a player's dig. The player is timed to reach a point short of the ball's predicted contact
 * point and covers the rest during the animation's lead-in; on contact, the ball is either passed
 * toward the partner or bounced back. runTo, getStandPosition and getPersonRotationAtClick share
 * state through standPos and angle, which runToEnd reads, so those methods must run before it. As
 * a candidate click state, the class reports weight 0 or 100 from a trajectory simulation. After
 * the wait end, play moves to WaitPassBall unless a ball fall redirects it.
 */
using UnityEngine;

public class DigBall : AbstractClickBall, PlayerStates.CandidateClickState
{
    public static readonly string ANI_DIG = "jiuqiu";
    public static ClickData maleData;
    public static ClickData femaleData;

    private ClickData digBallData;
    private float ballPersonDis = 0;                //ball 与 person的水平距离

    private float minJumpDis = 0; //有可能需要起跳 当然也可能不需要起跳的距离
    /// <summary>
    /// Move speed times 2.2, used only to size minJumpDis.
    /// </summary>
    private float prepareRunSpeed;
    /// <summary>
    /// Static, so each new DigBall overwrites it; minDigDisFromBall reports the value from the most
    /// recently constructed instance, or -1 before any exists.
    /// </summary>
    private static float minDigDisFromBallCache = -1;
    /// <summary>
    /// Written by getStandPosition and read by runToEnd as the final target of the second run.
    /// </summary>
    private Vector3 standPos;
    private Quaternion angle;//球员跑过去的朝向

    static DigBall()
    {
        // The male and female data differ in frame count (26 and 24) and in click point; both make
        // contact at frame 7.
        femaleData = new ClickData();
        femaleData.clickPos = new Vector3(0.011f, 0.3016f, 0.9258f);
        femaleData.frameNum = 24;
        femaleData.clickFid = 7;
        femaleData.sampleRate = 24;

        maleData = new ClickData();
        maleData.clickPos = new Vector3(0f, 0.309f, 0.9502f);
        maleData.frameNum = 26;
        maleData.clickFid = 7;
        maleData.sampleRate = 24;
    }

    public DigBall(PlayerStates m)
        : base(m, 10f, 1f)
    {
        digBallData = getClickData(maleData, femaleData, m.getPlayer().getGender());
        prepareRunSpeed = getMoveSpeed() * 2.2f;
        // The distance covered at that speed during the lead-in; e.g. move speed 2 and
        // clickPreTime 0.25 give 4.4 * 0.25 = 1.1.
        minJumpDis = prepareRunSpeed * (digBallData.clickPreTime / 1);

        // Horizontal reach from body to contact point: 0.9502 for male and about 0.926 for female.
        Vector3 pos = digBallData.clickPos;
        pos.y = 0;
        ballPersonDis = pos.magnitude;

        init(ANI_DIG, digBallData.aniDura, digBallData.clickPreTime, digBallData.clickPos, PlayerClickBall.DIG, 1f);
        minDigDisFromBallCache = getMinDigDisFromBall();
    }

    public static float getClickRelGroundDis(int gender)
    {
        // Any gender other than MALE takes the female data.
        Vector3 pos = gender == Player.MALE ? maleData.clickPos : femaleData.clickPos;
        Vector3 relPos = pos;
        relPos.y = 0;
        return relPos.magnitude;
    }

    public static float getDigHeight(int gender)
    {
        ClickData data = getClickData(maleData, femaleData, gender);
        return data.clickPos.y;
    }

    public float getMinDigDisFromBall()
    {
        return minJumpDis + ballPersonDis;
    }

    public static float minDigDisFromBall
    {
        get
        {
            return minDigDisFromBallCache;
        }
    }

    protected override float runTo()
    {
        Player p = getPlayer();
        VolleyBall v = p.getMatch().volleyBall;
        // Time until the ball comes down to dig height.
        float timeLeft = p.estimateTimeLeft(v, digBallData.clickPos.y);

        Vector3 forCastBallPos = this.forCastBallPos();

        // Called twice, and each call also stores the facing in angle; getStandPosition likewise
        // stores the final target in standPos for runToEnd.
        Quaternion q = getPersonRotationAtClick(forCastBallPos);
        Vector3 pDest = getStandPosition(forCastBallPos, q, digBallData.clickPos);
        Quaternion curAngle = p.transform.rotation;
        Quaternion destAngle = getPersonRotationAtClick(forCastBallPos);
        float cDis = Quaternion.Angle(curAngle, destAngle);
        // Small turns are applied instantly so the run-time estimate does not include them.
        if (Mathf.Abs(cDis) < AbstractClickBall.IGNORE_ROTATE_THRESHOLD)
        {
            p.transform.rotation = destAngle;
            cDis = 0;
        }
        float minRunTimeNeed = maxTimeOfRunRotate(pDest, destAngle);
        float aniPreTime = getAniPreTime();

        // With time to spare, the run is postponed. E.g. timeLeft 2, a minimum run of 0.8 and a
        // lead-in of 0.3 schedule base.runTo in 0.9 s, and only if the player is still in DigBall
        // by then; meanwhile the idle breath plays and -1 is returned.
        if (timeLeft > minRunTimeNeed + aniPreTime)
        {
            Match.addDelayTask((objs) =>
            {
                if (getPlayerStates().getCurrentStateIndex() == PlayerStates.DigBall)
                {
                    base.runTo();
                }
            },
             (timeLeft - minRunTimeNeed - aniPreTime));

            p.getAnimation().CrossFade(IdleBreath.ANI_BREATH);
            return -1;
        }

        return base.runTo();
    }

    protected override Quaternion getPersonRotationAtClick(Vector3 clickPos)
    {
        Vector3 myPosition = getPlayer().transform.position;
        clickPos.y = myPosition.y;
        Vector3 v = clickPos - myPosition;
        angle = Quaternion.LookRotation(v);

        return angle;
    }

    protected override Vector3 getStandPosition(Vector3 clickPos, Quaternion r, Vector3 relPos)
    {
        standPos = base.getStandPosition(clickPos, r, relPos);

        Vector3 pos = getPlayer().transform.position;
        Vector3 stationD2 = standPos - pos;
        Vector3 dir = stationD2.normalized;

        // Stops minJumpDis short along the line to the target; e.g. a player at the origin, a
        // target at (3, 0, 0) and minJumpDis 1 give (2, 0, 0). A target closer than minJumpDis
        // keeps the player where they are.
        if (stationD2.magnitude < minJumpDis)
        {
            return pos;
        }
        else
        {
            return stationD2 - dir * minJumpDis + pos;
        }
    }

    protected override void runToEnd()
    {
        Player p = getPlayer();
        if (!judgeOutOfBounds())
        {
            float aniPreTime = getAniPreTime();
            // The remaining stretch to standPos is run at distance divided by lead-in time, so
            // arrival lines up with the animation's lead-in.
            float speed = (standPos - p.transform.position).magnitude / aniPreTime;
            float rawRotateSpeed = p.getRawRotateSpeed();
            runTo(p, speed, rawRotateSpeed, standPos, angle, null, false);
        }
        else if (p.isControlledRole())
        {
            float x = p.transform.position.x;
            Vector3 camTurnToPos = standPos;
            if (camTurnToPos.x < 0)
            {
                camTurnToPos.x = -5;
            }
            else
            {
                camTurnToPos.x = 5;
            }
            camTurnToPos.z = 8;

            float time = 2.3333333f;
            p.tellCameraPlayerGoto(camTurnToPos, time);
            p.disableCamFollowAtNext();
            Debug.Log("tell camera goto:" + camTurnToPos);
        }


        base.runToEnd();
    }

    protected override bool waitChanceShouldEnd(float alreadyWaitTime)
    {
        base.waitChanceShouldEnd(alreadyWaitTime);
        // Waiting always ends on the first check.
        return true;
    }

    protected override bool checkChancePassed()
    {
        Match.MatchState ms = getPlayer().getMatch().getMatchState();

        // The chance passes once the match leaves the IsPlaying state.
        return ms != Match.MatchState.IsPlaying;
    }

    protected override bool checkClickBegin(PlayerClickBall e)
    {
        base.checkClickBegin(e);
        // The choose tip shows only for the controlled player, with the auto drag hint on, before
        // the choose hint has been taught.
        if (getPlayer().isControlledRole() &&
            isAutoSetDragHint() && PlayingData.getTeachState(PlayingData.CHOOSE_HINT) == PlayingData.TEACH_STATE_NONE)
        {
            getPlayer().team.getMatch().stage.gameUI.tipToChoose.show(1);
        }

        return false;
    }

    protected override Vector3 checkClickEnd(PlayerClickBall e, DragDetector.DragLog userOp)
    {
        base.checkClickEnd(e, userOp);

        Player p = getPlayer();
        Match m = p.getMatch();
        VolleyBall v = m.volleyBall;
        Vector3 result;
        result = new Vector3();

        // The first dig under the choose hint marks that hint done and advances the teaching
        // sequence.
        if (PlayingData.getTeachState(PlayingData.CHOOSE_HINT) == PlayingData.TEACH_STATE_NONE)
        {
            PlayingData.saveTeachState(PlayingData.CHOOSE_HINT);
            //move to next teaching
            PlayingData.saveTeachState(3);
        }

        // The success chance is at least 0.9 through getDigPro.
        float toolpro = getDigPro();
        if (MathU.randProbability(toolpro))
        {
            Player friend = p.getFriendPlayer();
            // vx is 1 to 2 toward the partner's side on x, and vz is 0 to 1 carrying the
            // court-half sign; the lift argument is always 5.5.
            float dx = friend.transform.position.x - p.transform.position.x;
            float vx = MathU.randF(1.0f, 2.0f) * Mathf.Sign(dx);
            float vz = MathU.randF(0, 1.0f) * p.getWhichPartGround();

            result = VolleyBall.getFlyVel(MathU.randF(5.5f, 5.5f), vx, vz);
            e.setForPartner(true);
        }
        else
        {//回弹的话 垂直方向反向 整体速度减小
            //此回弹可能不受控制 因为会打到拦网的球员头上等
            Vector3 ballVelocity = v.rigidbody.velocity;
            // On failure, vertical motion is reversed at 70% and the whole vector is then scaled
            // by 0.6: (2, -10, 3) becomes (1.2, 4.2, 1.8).
            ballVelocity.y = ballVelocity.y * -0.7f;
            ballVelocity *= 0.6f;
            result = ballVelocity;
        }

        if (p.isControlledRole() && userOp != null)
        {
            PlayingData.setAchievementCount(PlayingData.ACHIEVEMENT_TO_WORLD);
        }

        //解决只有在最后一关的教程的时候才需要教导用户去点击球的方法.....
        if (!p.isControlledRole() && PlayingData.getTeachState(2) == PlayingData.TEACH_STATE_WAITING
            && PlayingData.levelNumber == 0 && PlayingData.getFinishLevel() == PlayingData.FINISH_LEVEL_NONE)
        {
            // In this tutorial case the ball keeps its current velocity, no sand effect or sound
            // plays, and the computed result is discarded.
            return p.getMatch().volleyBall.rigidbody.velocity;
        }

        // The sand effect plays midway between ball and player, and only when PhoneLevel is above
        // 0.
        Vector3 sandPosition = v.transform.position;
        sandPosition += getPlayer().transform.position;
        sandPosition /= 2;

        if (GlobalDefine.PhoneLevel > 0)
        {
            SandEffect.playSandEffect(sandPosition);
        }

        if (Audio.instance)
        {
            if (p.isRedTeam())
            {
                Audio.instance.playSound(Audio.STATE_AUDIO_NAME.DIG_BALL_OUR);
            }
            else
            {
                Audio.instance.playSound(Audio.STATE_AUDIO_NAME.DIG_BALL_OTHER);
            }

            // Besides the team's sound, one of two voice clips for the player's gender plays, with
            // even odds.
            float r = MathU.randF(0.0f, 1.0f);
            if (p.getGender() == Player.MALE)
            {
                if (r > 0.5f)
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
                if (r > 0.5f)
                {
                    Audio.instance.playSound(Audio.STATE_AUDIO_NAME.FEMALE_SPIKE);
                }
                else
                {
                    Audio.instance.playSound(Audio.STATE_AUDIO_NAME.FEMALE_DIG);
                }
            }
        }
        return result;
    }

    float getDigPro()
    {
        float toolpro = getDefenseOkPro(0.6f,false);
        // Floors the chance at 0.9, so a low defence value never drops below it.
        toolpro = Mathf.Max(toolpro, 0.9f);
        return toolpro;
    }

    protected override void waitEndBegin(float waitEndDuration)
    {
        base.waitEndBegin(waitEndDuration);
        // Default follow-up; handleBallFall can replace it with IdleBreathInt.
        setWaitEndGoto(PlayerStates.WaitPassBall);
    }

    public override void update()
    {
        base.update();
    }

    protected override void handleBallFall(BallHitBarrier e)
    {
        // A ball fall during contact or wait end sends the player to idle once the current phase
        // finishes; other phases use the base handling.
        StatePhaseEnum phase = getStatePhaseEnum();
        switch (phase)
        {
            case StatePhaseEnum.CheckClick:
                setCheckTimeOutGoto(PlayerStates.IdleBreathInt);
                break;

            case StatePhaseEnum.WaitEnd:
                setWaitEndGoto(PlayerStates.IdleBreathInt);
                break;

            default:
                base.handleBallFall(e);
                break;
        }
    }

    protected override void mainPlayerPreHandleEvent(MatchEvent e)
    {
        base.mainPlayerPreHandleEvent(e);

        Player p = getPlayer();
        PlayerClickBall clickEvent = e as PlayerClickBall;
        if (clickEvent != null)
        {

            bool isPartnerClickEvent = clickEvent.clicker.team == p.team;
            if (isPartnerClickEvent)
            {
                // A teammate's block click switches this player to WaitReturn.
                bool isBlockBall = clickEvent.clickType == PlayerClickBall.BLOCK;
                if (isBlockBall)
                {
                    getPlayerStates().switchState(PlayerStates.WaitReturn);//wait to stop
                }
            }
        }
    }

    public int getRecommendWeight()
    {
        return checkCanDig();
    }

    int checkCanDig()
    {
        Player p = getPlayer();
        VolleyBall v = p.getMatch().volleyBall;
        PosVelSim sim = p.getPosVelSim();
        // Simulates the ball down to dig height to get the arrival time and position.
        sim.reset(v.rigidbody.position, v.rigidbody.velocity);
        sim.setY(digBallData.clickPos.y);
        float time = sim.getTime();
        Vector3 ballPos = sim.getPos();
        Vector3 personPos = p.transform.position;
        float dis = (ballPos - personPos).magnitude;
        // During this tutorial step a player who is not controlled never bids to dig.
        if (!getPlayer().isControlledRole() && PlayingData.getTeachState(2) == PlayingData.TEACH_STATE_WAITING
            && PlayingData.levelNumber == 0)
        {
            return 0;
        }
        // Too close: the distance is 3D, so it includes the height gap between the ball at dig
        // height and the player's position; e.g. 0.8 is rejected against the male reach of 0.9502.
        if (dis < ballPersonDis)
        {
            if (p.isControlledRole())
            {
                Debug.Log("dis < minDigDisFromBall  dis:" + dis + " minDig:" + getMinDigDisFromBall() + " clickPos:" + ballPos + " playerPos:" + personPos);
            }
            return 0;
        }

        // These calls also overwrite angle and standPos.
        Quaternion r = getPersonRotationAtClick(ballPos);
        Vector3 pos = getStandPosition(ballPos, r, digBallData.clickPos);
        Quaternion curRotate = p.transform.rotation;
        float cDis = Quaternion.Angle(r, curRotate);
        if (Mathf.Abs(cDis) < AbstractClickBall.IGNORE_ROTATE_THRESHOLD)
        {
            r = curRotate;
        }
        float runTimeMax = maxTimeOfRunRotate(pos, r);
        // Rejected when the run plus lead-in cannot finish before the ball arrives; otherwise the
        // full weight of 100 is returned.
        if (time < runTimeMax + getAniPreTime())
        {
            return 0;
        }

        return 100;
    }
}
