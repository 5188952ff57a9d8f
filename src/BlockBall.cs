/*
 * Drives a player's block attempt as a click-ball state. The player runs to a fixed spot on their
 * own half and waits, then is judged once, inside a frame window of the block animation, on
 * whether the ball crosses their click plane within a box around the contact point.
 * Gender-specific BlockData, chosen in the constructor, supplies the frame window and the box
 * sizes. Match events steer the flow: an opponent's set starts a move along x at the current z,
 * and an opponent's spike start arms jumpTimeStamp, which waitChanceShouldEnd polls to end the
 * wait. Other contacts redirect to AssistReceiveBall or SetUpBall, and a failed or skipped block
 * leaves through AssistReceiveBall as the check-timeout target.
 */
using UnityEngine;

public class BlockBall : AbstractClickBall
{
    /// <summary>
    /// Extends the click timing data with the frame window in which a block is judged and the x/y
    /// bounds around the world click point that the ball must fall inside; the two time properties
    /// turn frame ids into time through frameTime.
    /// </summary>
    public class BlockData : ClickData
    {
        public int minBlockFid;
        public int maxBlockFid;
        public float blockAreaMinX;
        public float blockAreaMaxX;
        public float blockAreaMinY;
        public float blockAreaMaxY;
        public float minBlockTime
        {
            get { return frameTime * minBlockFid; }
        }
        public float maxBlockTime
        {
            get { return frameTime * maxBlockFid; }
        }
    }

    /// <summary>
    /// Scaled by the court-half sign in getStandPosition, so one half stands at (2, 0, 0.4) and the
    /// other at (-2, 0, -0.4) before any x mirroring.
    /// </summary>
    public static readonly Vector3 FIXED_BLOCK_POS = new Vector3(2.0f, 0, 0.4f);
    public static readonly string ANI_BLOCK = "lanqiu";
    /// <summary>
    /// Shared by all instances and built once in the static constructor; each instance only reads
    /// the entry matching its player's gender.
    /// </summary>
    private static BlockData maleData;
    private static BlockData femaleData;
    protected BlockData blockData;
    bool blockBallChecked; //一次Block尝试只能对比判断一次
    /// <summary>
    /// Used in degrees for two tests in ballArrivedClickPos: the body's angle to the team facing,
    /// and the ball velocity's angle.
    /// </summary>
    protected readonly float frontThreshold = 10.0f;
    /// <summary>
    /// float.MaxValue means no jump is pending, because Time.time never exceeds it; a finite value
    /// is set when an opponent spike begins, and it is cleared when consumed or when the run ends.
    /// </summary>
    private float jumpTimeStamp = float.MaxValue;

    public BlockBall(PlayerStates m)
        : base(m)
    {
        int gender = m.getPlayer().getGender();
        // The cast succeeds because both static entries are created as BlockData.
        blockData = AbstractClickBall.getClickData(maleData, femaleData, gender) as BlockData;
        init(ANI_BLOCK, blockData.aniDura, blockData.clickPreTime, blockData.clickPos, PlayerClickBall.BLOCK);
        setPlaySandEffectWhenAniEnd(true);
    }

    static BlockBall()
    {
        // Frame ids index the block animation: the male window runs from frame 14 to 18 and the
        // female one from 9 to 18, both around click frame 16; the female box is shorter in y
        // (±0.33 against ±0.381).
        maleData = new BlockData();
        maleData.clickPos = new Vector3(0, 2.596179f, 0.31889f);
        maleData.frameNum = 23;
        maleData.clickFid = 16;
        maleData.sampleRate = 24;
        maleData.minBlockFid = 14;
        maleData.maxBlockFid = 18;
        maleData.blockAreaMinX = -0.300f;
        maleData.blockAreaMaxX = 0.300f;
        maleData.blockAreaMinY = -0.381f;
        maleData.blockAreaMaxY = 0.381f;

        femaleData = new BlockData();
        femaleData.clickPos = new Vector3(0, 2.616822f, 0.41299f);
        femaleData.frameNum = 23;
        femaleData.clickFid = 16;
        femaleData.sampleRate = 24;
        femaleData.minBlockFid = 9;
        femaleData.maxBlockFid = 18;
        femaleData.blockAreaMinX = -0.30f;
        femaleData.blockAreaMaxX = 0.30f;
        femaleData.blockAreaMinY = -0.330f;
        femaleData.blockAreaMaxY = 0.330f;
    }

    protected override float runTo()
    {
        // Set before the base call so it applies to the run that base.runTo starts.
        fixRunSpeedInNextRun(0.3f);
        return base.runTo();
    }

    protected override Quaternion getPersonRotationAtClick(Vector3 clickPos)
    {
        Player m = getPlayer();

        // clickPos is ignored; the facing depends only on the court half, and any part value that
        // is not positive gets negativeFaceTo.
        int part = m.getWhichPartGround();
        if (part > 0)
        {
            return Team.positiveFaceTo;
        }
        else
        {
            return Team.negativeFaceTo;
        }
    }

    protected override Vector3 getStandPosition(Vector3 clickPos, Quaternion r, Vector3 relPos)
    {
        int part = getPlayer().getWhichPartGround();

        // The requested click position, rotation and relative position are ignored; for part 1
        // this gives (2, 0, 0.4).
        Vector3 fixedBlockPos = FIXED_BLOCK_POS * part;

        //解决former和自己站位太近的问题
        Player p = getPlayer().getFriendPlayer();
        // Mirrors x when the partner already stands on that x side, shown by a positive product;
        // e.g. a partner at x = 1.5 with part 1 moves this player to (-2, 0, 0.4). A partner
        // exactly at x = 0 gives a product of 0, so nothing is mirrored.
        if (p.transform.position.x * fixedBlockPos.x > 0)
        {
            fixedBlockPos.x *= -1;
        }

        if (getPlayerStates().getLastStateIndex() == PlayerStates.TeamPrepare)
        {
            Debug.Log("from team prepare, player will go to " + fixedBlockPos + " playerName:" + getPlayer().name);
        }

        return fixedBlockPos;
    }

    protected override bool waitChanceShouldEnd(float alreadyWaitTime)
    {
        // Waiting ends only after the delay armed by an opponent spike start. The stamp is reset
        // first so the next wait is not ended at once, and any run still going is stopped before
        // the jump.
        if (Time.time > jumpTimeStamp)
        {
            jumpTimeStamp = float.MaxValue;

            if (playerIsRunning())
            {
                stopRunningRaw();
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void runToEnd()
    {
        // Clears any pending jump so a stamp from an earlier rally cannot end the next wait early;
        // a later failed check then falls back to AssistReceiveBall.
        jumpTimeStamp = float.MaxValue;

        setCheckTimeOutGoto(PlayerStates.AssistReceiveBall);
        getPlayer().getAnimation().CrossFade(IdleBreath.ANI_BREATH);

        base.runToEnd();
    }

    protected override void waitChanceBegin()
    {
        base.waitChanceBegin();
        // Both checks passed to playAcciAnimation reduce to whether the player is still in the
        // waiting-chance phase.
        PlayerState.CheckPlay checkExpression = () =>
        {
            if (!playerIsWaitingChance())
            {
                return false;
            }
            return true;
        };
        playAcciAnimation(checkExpression, checkExpression, 0.2f, 4, true);
    }

    protected override bool checkChancePassed()
    {
        // Always false, so the wait ends only through waitChanceShouldEnd and the event handlers,
        // never through a chance-passed test.
        return false;
    }

    //块球的时候球员不能离开自己的场地
    protected override bool needCheckOutOfBounds()
    {
        return false;
    }

    protected override void chanceMissedWhenRunOver()
    {
        base.chanceMissedWhenRunOver();
    }

    protected override bool checkClickBegin(PlayerClickBall e)
    {
        // Reopens the single comparison allowed per attempt; returning false leaves the arrival
        // test to ballArrivedClickPos.
        base.checkClickBegin(e);
        blockBallChecked = false;
        return false;
    }

    protected override bool ballArrivedClickPos(float phaseTimePast)
    {
        // Outside the frame window nothing is judged: male phase time must lie within 14..18
        // frames, female within 9..18.
        if (phaseTimePast < blockData.minBlockTime || phaseTimePast > blockData.maxBlockTime)
        {
            return false;
        }

        // Once the crossing has been judged, later frames in the window return false without
        // rolling again.
        if (blockBallChecked)
        {
            return false;
        }

        Player p = getPlayer();
        VolleyBall v = p.getMatch().volleyBall;
        Transform t = p.transform;
        Vector3 personPos = t.position;
        Vector3 ballPos = v.transform.position;
        int part = p.getWhichPartGround();


        // z of the click plane in front of the player; e.g. part 1, male click z 0.31889 and the
        // player at z 0.4 give 0.08111.
        float clickPosZHere = personPos.z - part * blockData.clickPos.z;
        // Half of this frame's z travel is added to the ball's z, so a crossing is caught up to
        // half a frame early rather than a frame late.
        float deltaZ = Time.deltaTime / 2 * v.rigidbody.velocity.z;

        // On the positive half the ball crosses when its z rises past the plane; on the other
        // half, when it drops below it.
        if (part > 0)
        {
            if (ballPos.z + deltaZ > clickPosZHere)
            {
                blockBallChecked = true;
            }

            // A rising ball is not blocked. The attempt ends toward AssistReceiveBall, and if the
            // crossing flag was just set, no later frame of this attempt is checked.
            if (v.rigidbody.velocity.y > 0)
            {
                setCheckTimeOutGoto(PlayerStates.AssistReceiveBall);
                return false;
            }
        }
        else
        {
            if (ballPos.z + deltaZ < clickPosZHere)
            {
                blockBallChecked = true;
            }

            if (v.rigidbody.velocity.y > 0)
            {
                setCheckTimeOutGoto(PlayerStates.AssistReceiveBall);
                return false;
            }
        }

        if (blockBallChecked)
        {
            bool randomBlockBall = false;
            // World click point. The offsets below are compared on world x and y, not on the
            // player's local axes; e.g. a male offset of (0.2, 0.5) fails because 0.5 exceeds
            // 0.381.
            Vector3 clickPos = t.TransformPoint(blockData.clickPos);
            Vector3 ball2Dest = ballPos - clickPos;
            bool inOrder = ball2Dest.x > blockData.blockAreaMinX &&
                ball2Dest.x < blockData.blockAreaMaxX &&
                ball2Dest.y > blockData.blockAreaMinY &&
                ball2Dest.y < blockData.blockAreaMaxY;

            if (!inOrder)
            {
                Debug.Log("block failed.......not in block area!!!!");
            }

            Quaternion r = t.rotation;
            Quaternion f = p.getTeamFaceTo();
            float delta = Quaternion.Angle(r, f);
            // Blocking is only rolled for when the body faces the team direction to within
            // frontThreshold degrees and the ball is inside the block area; otherwise
            // randomBlockBall stays false.
            if (delta < frontThreshold && inOrder)
            {
                Player m = p.getFriendPlayer();
                float toolPro = getBlockPro();
                float frontPro = toolPro;
                float latePro = toolPro;
                // When the partner is not player-controlled, the ball's direction chooses between
                // frontPro and latePro, but both equal toolPro, so the chance is the same either
                // way. The angle is 0 for a ball moving straight along -z and -180 for one moving
                // along +z.
                if (!m.isControlledRole())
                {
                    Vector3 recordVelocity = v.rigidbody.velocity;
                    float angleOfVelocity = Mathf.Atan2(-recordVelocity.z, -recordVelocity.x) * Mathf.Rad2Deg - 90;

                    if (Mathf.Abs(angleOfVelocity) < frontThreshold)
                    {
                        randomBlockBall = MathU.randProbability(frontPro);
                    }
                    else
                    {
                        randomBlockBall = MathU.randProbability(latePro);
                    }
                }
                else
                {
                    randomBlockBall = MathU.randProbability(toolPro);
                }
            }

            // While the block hint's teach state is still TEACH_STATE_NONE, no block succeeds
            // whatever the roll gave.
            if (PlayingData.getTeachState(PlayingData.BLOCK_HINT) == PlayingData.TEACH_STATE_NONE)
            {
                randomBlockBall = false;
            }
            // Every failed or skipped roll points the check timeout at AssistReceiveBall, so the
            // player moves on to receiving.
            if (randomBlockBall == false)
            {
                setCheckTimeOutGoto(PlayerStates.AssistReceiveBall);
            }
            return randomBlockBall;
        }
        return false;
    }

    float getBlockPro()
    {
        // The chance comes from getDefenseOkPro with 0.20 as its argument.
        float toolpro = getDefenseOkPro(0.20f);
        return toolpro;
    }

    protected override Vector3 checkClickEnd(PlayerClickBall e, DragDetector.DragLog userOp)
    {
        base.checkClickEnd(e, userOp);

        Player p = getPlayer();
        VolleyBall v = p.getMatch().volleyBall;

        Vector3 velocity = v.rigidbody.velocity;
        // Only z is scaled: a factor between -0.6 and -0.45 reverses and slows it, so vz 10
        // becomes -6 to -4.5, while x and y keep their values.
        velocity.z *= MathU.randF(-0.6f, -0.45f);
        return velocity;
    }

    protected override void waitEndBegin(float waitEndDuration)
    {
        base.waitEndBegin(waitEndDuration);
    }

    protected override bool waitEndEnd(PlayerClickBall e)
    {
        base.waitEndEnd(e);

        // With no follow-up state set, the player runs back to the block position for another
        // attempt; the method returns false in both cases.
        if (getWaitEndGoto() == PlayerStates.invalidState)
        {
            runTo();
        }
        return false;
    }

    protected override void handleBallFall(BallHitBarrier e)
    {
        //首先判断一下该球员是否是处于等待机会或者正在跑动到指定位置附近的阶段
        bool running = playerIsRunning();
        bool waitingChance = playerIsWaitingChance();
        AbstractClickBall.StatePhaseEnum statePhase = getStatePhaseEnum();

        // While running or waiting, the base handling applies. In later phases the ball fall is
        // redirected here instead, and more than one redirect can apply in the same call.
        if (running || waitingChance)
        {
            base.handleBallFall(e);
        }
        else
        {
            bool handled = false;

            if (playerIsCheckClick())
            {
                Debug.Log("!!!!!!!!!!!!playerIsCheckClick when ball hit wall or net.........");
                setCheckTimeOutGoto(PlayerStates.IdleBreathInt);
                handled = true;
            }

            if (playerIsWaitEnd())
            {
                Debug.Log("###########playerIsWaitEnd when ball hit wall or net.........");
                setWaitEndGoto(PlayerStates.IdleBreathInt);
                handled = true;
            }

            // In the timeout or finished phase there is no pending step left to redirect, so the
            // state is switched at once.
            if (statePhase == AbstractClickBall.StatePhaseEnum.CheckTimeOut ||
                statePhase == AbstractClickBall.StatePhaseEnum.AllOver)
            {
                getPlayerStates().switchState(PlayerStates.IdleBreathInt);
                handled = true;
            }

            if (handled == false)
            {
                Debug.Log("$$$$$$$$$$$$$$$$$$$$$$->" + getStatePhaseEnum());
            }
        }
    }

    protected override void assistPlayerPreHandleEvent(MatchEvent e)
    {
        PlayerClickBall clickEvent = e as PlayerClickBall;
        if (clickEvent != null)
        {
            bool isPartnerClickEvent = clickEvent.clicker.team == getPlayer().team;
            bool running = playerIsRunning();
            bool waitingChance = playerIsWaitingChance();
            bool clickIntentForPartner = clickEvent.intentForPartner();

            //对方二传之后应该马上预判到球的落点并移动过去,否则很可能来不及拦网
            if (waitingChance && !running && !isPartnerClickEvent &&
                clickEvent.clickType == PlayerClickBall.SETUP &&
                clickEvent.phase == PlayerClickBall.CONTACT)
            {
                Player m = getPlayer();
                VolleyBall v = m.getMatch().volleyBall;
                Vector3 pos = v.rigidbody.position;
                Vector3 speed = v.rigidbody.velocity;
                PosVelSim posVelSim = m.getPosVelSim();
                // Predicts where the set ball reaches spiking height, using the setter's gender
                // for that height; the player keeps their current z, so the move is along x only.
                posVelSim.reset(pos, speed);
                posVelSim.setY(SpikeBall.getSpikeHeight(clickEvent.clicker.getGender()));
                Vector3 p = posVelSim.getPos();
                float t = posVelSim.getTime();

                Vector3 dest;
                dest = new Vector3();
                dest.x = p.x;
                dest.y = 0;
                dest.z = m.transform.position.z;


                float runSpeedOfMine = m.getRawRunSpeed();
                float rotateSpeedOfMine = m.getRawRotateSpeed();
                float dis = (dest - m.transform.position).magnitude;
                float runTime = dis / getMoveSpeed();

                float acceptAniTime = 0.9f; //起跳过身球 完成这个动作的平均时间

                // Short moves are stretched to 0.4 s by lowering the run speed; e.g. dis 0.2 gives
                // speed 0.5 / getMoveBoost().
                if (runTime < 0.4f)
                {
                    runSpeedOfMine = dis / 0.4f / getMoveBoost();
                    runTime = 0.4f;
                }

                // The time left after the run and the 0.9 s jump is scaled by a random 0.2..0.8
                // and floored at 0.1. For example, t 2 and runTime 0.5 leave 0.6, giving
                // 0.12..0.48, which is passed as runTo's final argument.
                float maxTime = Mathf.Max(0.1f, (t - runTime - acceptAniTime ) * MathU.randF(0.2f, 0.8f));
                runTo(m, runSpeedOfMine, rotateSpeedOfMine, dest, m.getTeamFaceTo(), null, true, null, maxTime);
                return;
            }

            // Neither running nor waiting means a later phase. A partner's pass then only changes
            // where the check timeout leads, and this player's own click is ignored.
            bool waitOtherParts = !running && !waitingChance;

            if (waitOtherParts)
            {
                if (isPartnerClickEvent)
                {
                    if (clickEvent.clicker == getPlayer())
                    {
                        return;     //和自身的点击起来冲突了.....
                    }
                    if (clickEvent.intentForPartner())
                    {
                        setCheckTimeOutGoto(PlayerStates.SetUpBall);
                    }
                }
            }
            else if (isPartnerClickEvent)
            {
                // While running or waiting, a partner's pass meant for this player switches
                // straight to setting.
                if (clickIntentForPartner == true)
                {
                    getPlayerStates().switchState(PlayerStates.SetUpBall);
                }
            }
            else
            {
                bool detectIsSpikeBall = clickEvent.clickType == PlayerClickBall.SPIKE;
                if (detectIsSpikeBall)
                {
                    if (clickEvent.phase == PlayerClickBall.BEGIN)
                    {
                        // The jump is delayed by 0.25 s through jumpTimeStamp, which
                        // waitChanceShouldEnd polls.
                        if (waitingChance)
                        {
                            float gap = 0.25f;
                            jumpTimeStamp = Time.time + gap;
                            setCheckTimeOutGoto(PlayerStates.AssistReceiveBall);

                            return;
                        }
                        else if (running)
                        {
                            // A player who is still running when the spike starts switches to
                            // receiving at once.
                            getPlayerStates().switchState(PlayerStates.AssistReceiveBall);

                            return;
                        }
                    }
                }
                else
                {
                    bool isJumpTime = clickEvent.phase == PlayerClickBall.CONTACT;
                    if (isJumpTime)
                    {
                        // An opponent contact that is neither a spike nor a pass to their partner
                        // sends this player to receiving; this includes a set's contact that the
                        // branch above did not handle.
                        if (!clickIntentForPartner)
                        {
                            getPlayerStates().switchState(PlayerStates.AssistReceiveBall);

                            return;
                        }
                    }
                }
            }
        }
    }
}
