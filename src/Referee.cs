/*
 * Judges each floor or net hit during play, awards the point, and ends rounds and the match
 * against score and round targets taken from the level data. preMatchHandleEvent is hooked on the
 * match's preHandler; it scores the rally and records the next server. playerHoming counts players
 * returning, and on the fourth call it ends the round or match or starts the next rally for that
 * server. Update turns the referee model's head toward the ball's half by scrubbing two look
 * clips, which are prepared a second after Start.
 */
using UnityEngine;

public class Referee : MatchBehavior {
    private const string modelName = "caipan";
    public static readonly string liftLeftHand = "juzuoshou";
    public static readonly string liftRightHand = "juyoushou";
    public static readonly string lookLeft = "zuokan";
    public static readonly string lookRight = "youkan";
    private const float dirSpeed = 2;
    private GameObject model;
    /// <summary>
    /// Points to win a round and rounds to win the match, read from fields 13 and 14 of the current
    /// level's record in Start.
    /// </summary>
    private int currentWinScore;
    private int currentWinRound;
    private int homedPlayer;

    private Team nextServeTeam;

    private AnimationState lookLeftAni;
    private AnimationState lookRightAni;
    private AnimationState liftLeftAni;
    private AnimationState liftRightAni;
    private bool initOk;
    /// <summary>
    /// Target and current head direction in [-1, 1]. curDir moves toward desireDir at dirSpeed per
    /// second; negative values pose the left look clip and positive values the right.
    /// </summary>
    private float desireDir;
    private float curDir;

    private void Start()
    {
        Transform child = transform.FindChild(modelName);
        model = child == null ? null : child.gameObject;

        string[] vars = PlayingData.playerPropertyData[PlayingData.levelNumber].Split(GlobalDefine.Data_Little_Symbol);
        currentWinScore = int.Parse(vars[13]);
        currentWinRound = int.Parse(vars[14]);

        // Clip lookup waits one second in the match's delay queue; until then initOk stays false
        // and head turning is skipped.
        Match.addDelayTask(delegate(object Object) { initAnimation(model); }, 1);
        getMatch().preHandler += preMatchHandleEvent;
    }

    public void restartBegin() {
        homedPlayer = 0;
        nextServeTeam = null;
    }

    public void restartEnd() {}

    private void preMatchHandleEvent(MatchEvent e) {
        var ballHitBarrier = e as BallHitBarrier;
        // only BallHitBarrier events are judged
        if (ballHitBarrier == null) {
            return;
        }
        // check state 
        Match match = getMatch();
        // not playing
        if (match.getMatchState() != Match.MatchState.IsPlaying) {
            return;
        }
        // get team
        Team team = match.getLastClickTeam();
        if (team == null) {
            team = match.getLastServeTeam();
        }
        // The judged team is the last-click team, or the last-serve team when there is none; its
        // side sign decides which half counts as in.
        int whichPartGround = team.getWhichPartGround();
        // scoreType 1 gives the point to the judged team and -1 to its opponent. Any other hit
        // type leaves it at 0, so no point is awarded, though the whistle still sounds.
        int scoreType = 0;
        if (ballHitBarrier.hitType == BallHitBarrier.HIT_NET) {
            scoreType = -1;
        }
        if (ballHitBarrier.hitType == BallHitBarrier.HIT_FLOOR) {
            float minZ = -Consts.GROUND_HEIGHT/2;
            float maxZ = Consts.GROUND_HEIGHT/2;
            float minX = -Consts.GROUND_WIDTH/2;
            float maxX = Consts.GROUND_WIDTH/2;
            // A landing is in only on the opposite half: for a team on the positive side maxZ
            // becomes 0, so the valid area is z from -GROUND_HEIGHT/2 to 0.
            if (whichPartGround > 0) {
                maxZ = 0;
            }
            else {
                minZ = 0;
            }
            float x = ballHitBarrier.hitPosition.x;
            float z = ballHitBarrier.hitPosition.z;
            if (x >= minX && x <= maxX && z >= minZ && z <= maxZ) {
                scoreType = 1;
            }
            else {
                scoreType = -1;
            }
        }

        // handle result
        Team goalScoreTeam = team;
        // A negative result gives the point to the opposite team and makes scoreType positive for
        // the block below.
        if (scoreType < 0) {
            goalScoreTeam = match.getOppositeTeam(goalScoreTeam);
            scoreType = -scoreType;
        }
        if (scoreType > 0) {
            match.addScore(goalScoreTeam);
            if (roundIsOver(match)) {
                match.addRound(goalScoreTeam);
            }
            if (goalScoreTeam == match.redTeam) {
                PlayingData.setAchievementCount(5);
            }
            else {
                PlayingData.setAchievementCount(4);
                if (whichPartGround < 0) {
                    PlayingData.setAchievementCount(7);
                }
            }
            // Half a second later the model raises its left hand when the scorer plays on the
            // positive side, and its right hand otherwise.
            Match.addDelayTask(
                delegate(object Object) {
                    if (goalScoreTeam.getWhichPartGround() > 0) {
                        playAnimation(liftLeftHand);
                    }
                    else {
                        playAnimation(liftRightHand);
                    }
                }
                , 0.5f);
            // The scorer serves next, and the homing count restarts for the coming break.
            nextServeTeam = goalScoreTeam;
            homedPlayer = 0;
        }

        if (Audio.instance) {
            Audio.instance.playSound(Audio.STATE_AUDIO_NAME.WHISTLING_SCORE);
        }
    }

    public Team getNextServeTeam()
    {
        return nextServeTeam;
    }


    public void playerHoming(Player player) {
        // Only accepted between rallies; calls while playing or after the match is over are logged
        // and ignored without counting.
        Match.MatchState state = match.getMatchState();
        if (state == Match.MatchState.IsPlaying) {
            Debug.LogError("invalid state : is playing  in Referee.playerHoming(Player)");
            return;
        }
        if (state == Match.MatchState.MatchIsOver) {
            Debug.LogError("invalid state : match is over in Referee.playerHoming(Player)");
            return;
        }
        homedPlayer++;
        // The fourth call closes the rally. If the round is over, the whistle sounds and either
        // the match ends after 0.3 s or the round UI resets and shows the round totals. Otherwise
        // the next rally starts after 0.6 s.
        if (homedPlayer >= 4) {
            homedPlayer = 0;
            if (roundIsOver(match)) {
                if (Audio.instance) {
                    Audio.instance.playSound(Audio.STATE_AUDIO_NAME.WHISTLING_END);
                }
                if (gameIsOver(match)) {
                    Match.addDelayTask(delegate(object Object) { match.gameOver(); } , 0.3f);

                }
                else {
                    match.stage.gameUI.updateScore(0, 0);
                    match.restartMatchTweenEnd();
                    RoundEndUI.instance.RoundShow(match.redTeam.getRound(), match.blueTeam.getRound());
                    if (Platform.IsFullScreenSmallReady() && !Platform.IsFullScreenSmallShowing()) {
                        Platform.ShowFullScreenSmall();
                    }
                }
            }
            else {
                // Falls back to the red team when no point set nextServeTeam, for example after
                // restartBegin cleared it.
                Match.addDelayTask(delegate(object Object) {
                    Team team = nextServeTeam;
                    if(team == null){
                        team = match.redTeam;
                    }
                    match.beginRound(team.name); 
                    nextServeTeam = null;
                }, 0.6f);
            }
        }
    }

    private bool gameIsOver(Match match) {
        // The tutorial (level 0 with no level finished) and levels above 24 are decided by a
        // single round.
        int roundShouldReached = currentWinRound;
        // 新手引导
        if (PlayingData.levelNumber == 0 && PlayingData.getFinishLevel() == PlayingData.FINISH_LEVEL_NONE) {
            roundShouldReached = 1;
        }
        else if (PlayingData.levelNumber > 24) {
            roundShouldReached = 1;
        }
        int blueRound = match.blueTeam.getRound();
        int redRound = match.redTeam.getRound();
        return blueRound >= roundShouldReached || redRound >= roundShouldReached;
    }

    private bool roundIsOver(Match match) {
        // Example with a target of 11: 11-10 is not over and 12-10 is over. 15-14 also ends the
        // round, because either side reaching 15 caps it even without a two-point lead.
        int score = currentWinScore;
        // 新手引导
        if (PlayingData.levelNumber == 0 && PlayingData.getFinishLevel() == PlayingData.FINISH_LEVEL_NONE) {
            score = 3;
        }
        int blueScore = match.blueTeam.getScore();
        int redScore = match.redTeam.getScore();
        int diffAbs = Mathf.Abs(blueScore - redScore);
        if (blueScore >= score || redScore >= score) {
            if (diffAbs > 1) {
                return true;
            }
            // A one-point target ends the round on the first point, since a 1-0 score can never be
            // a two-point lead.
            if (score == 1 && diffAbs >= 1) {
                return true;
            }
            return blueScore >= 15 || redScore >= 15;
        }
        return false;
    }

    public GameObject getAniObject() {
        return model;
    }

    public void playAnimation(string aniName) {
        GameObject aniObj = getAniObject();
        if (aniObj != null) {
            aniObj.animation.CrossFade(aniName); 
        }
        else {
            Debug.Log("aniObj is null, can not play animation.");
        }
    }


    private void testSetDesireDir() {
        float v = Input.GetAxis("Horizontal");
        if (v > 0) {
            setDesireDir(1);
        }
        else if (v < 0) {
            setDesireDir(-1);
        }
        else {
            setDesireDir(0);
        }
    }


    private void Update() {
        Match match = getMatch();
        if (match.getMatchState() == Match.MatchState.IsPlaying) {
            VolleyBall volleyBall = match.volleyBall;
            float z = volleyBall.transform.position.z;
            // The ball's z picks the look target: within 2 of z = 0 the head centres, beyond +2 it
            // turns to -1, and otherwise to +1.
            if (z < 2 && z > -2) {
                setDesireDir(0);
            }
            else if (z > 2) {
                setDesireDir(-1);
            }
            else {
                setDesireDir(1);
            }
        }
        else {
            setDesireDir(0);
        }
        updateLookDir();
    }

    private void initAnimation(GameObject obj) {
        liftLeftAni = obj.animation[liftLeftHand];
        liftLeftAni.layer = 1;
        liftLeftAni.wrapMode = WrapMode.Once;

        liftRightAni = obj.animation[liftRightHand];
        liftRightAni.layer = 1;
        liftRightAni.wrapMode = WrapMode.Once;

        // Look clips clamp forever and are positioned by setLookDir through normalizedTime, so
        // each acts as a pose scrubbed by head direction.
        lookRightAni = obj.animation[lookRight];
        lookRightAni.wrapMode = WrapMode.ClampForever;
        lookRightAni.enabled = true;
        lookRightAni.weight = 1;


        lookLeftAni = obj.animation[lookLeft];
        lookLeftAni.wrapMode = WrapMode.ClampForever;
        lookLeftAni.enabled = true;
        lookLeftAni.weight = 1;


        setDesireDir(1);
        initOk = true;
    }

    public void setDesireDir(float desireDir) {
        desireDir = Mathf.Clamp(desireDir, -1, 1);
        this.desireDir = desireDir;
    }

    private void updateLookDir() {
        if (!initOk) {
            return;
        }
        setLookDir(curDir);
        if (!MathU.fEqual(curDir, desireDir)) {
            // Frame time is capped at 0.025 s, so one step moves at most 0.05 and a long frame
            // cannot swing the head far.
            float dt = Mathf.Clamp(Time.deltaTime, 0, 0.025f);
            float delta = dirSpeed * dt;
            float lastCorrect = curDir - desireDir;
            if (curDir < desireDir) {
                curDir += delta;
            }
            else {
                curDir -= delta;
            }

            curDir = Mathf.Clamp(curDir, -1, 1);
            float newCorrect = curDir - desireDir;
            // If the step reached or crossed the target, the offset's sign flips or becomes zero
            // and curDir snaps to desireDir. For example, 0.98 heading to 1 steps to 1.03, clamps
            // to 1 and snaps.
            if (newCorrect * lastCorrect <= 0) {
                curDir = desireDir;
            }
        }
    }

    private void setLookDir(float lookDir) {
        if (!initOk) {
            return;
        }
        // Direction maps linearly to clip time: 1 gives about 0.478 of the right clip and -0.5
        // about 0.239 of the left, while zero shows the left clip at its start.
        float ratio = lookDir * 0.47826087f;
        if (ratio > 0) {
            lookRightAni.normalizedTime = ratio;
            lookRightAni.enabled = true;
            lookLeftAni.enabled = false;
        }
        else {
            lookLeftAni.normalizedTime = -ratio;
            lookLeftAni.enabled = true;
            lookRightAni.enabled = false;
        }

    }


    private void delayInitAnimation(object Object) {
        initAnimation(model);
    }
}
