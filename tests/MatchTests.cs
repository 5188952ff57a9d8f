/*
 * Checks match flow and scoring: a served rally, how events reach the teams and handlers and go
 * back to their pools, points on a dead ball, delay tasks in game or real time, serve rotation,
 * round and game rules per level, and level unlocking. Most points are forced with Play.point.
 * That helper queues a serve contact by the team's player1, then a floor hit at z = -4 times
 * getWhichPartGround. It then steps until the score rises, instead of playing the rally.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MatchTests
{
	[Fact]
	public void aServedRallyEndsInAPointAndTheScorerServesNext()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		// Play.serve taps the prompt, then swipes up.
		Play.serve(match);
		Assert.True(Play.until(() => match.getMatchState() == Match.MatchState.IsPlaying));
		Assert.True(Play.until(() => match.redTeam.getScore() + match.blueTeam.getScore() == 1));
		// The rally is played for real, so either team may score; the scorer is found from the
		// score.
		Team scorer = match.redTeam.getScore() == 1 ? match.redTeam : match.blueTeam;
		UILabel scoreLabel = (scorer == match.redTeam ? match.stage.gameUI.redScore : match.stage.gameUI.blueScore).label;
		Assert.True(Play.until(() => scoreLabel.text == "1"));
		// Once the label shows 1, the next serve must belong to a scorer.
		Assert.True(Play.until(() => Play.serving(match)));
		Assert.True(scorer.player1.getPlayerState() == PlayerStates.ServeBall || scorer.player2.getPlayerState() == PlayerStates.ServeBall);
	}

	[Fact]
	public void aContactReachesTheTeamsBeforeTheHandlersAndEveryEventGoesBackToItsPool()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		// The events are queued only once a serve is waiting, so the match is in PreMatch when
		// they arrive.
		Assert.True(Play.until(() => Play.serving(match)));
		List<string> seen = new List<string>();
		// Logs each event's type, with the match state, red's click count and the last clicking
		// team as preHandler sees them.
		match.preHandler += e => seen.Add(e.GetType().Name + " " + match.getMatchState() + " " + match.redTeam.getClickCount() + " " + match.getLastClickTeam().name);
		PlayerClickBall click = Pools.obtain(typeof(PlayerClickBall)) as PlayerClickBall;
		click.clicker = match.redTeam.player2;
		click.clickType = PlayerClickBall.SERVE;
		click.phase = PlayerClickBall.CONTACT;
		// The partner flag is set only so the test can see it cleared when the event returns to
		// the pool.
		click.setForPartner(true);
		match.addMatchEvent(click);
		BallHitBarrier hit = Pools.obtain(typeof(BallHitBarrier)) as BallHitBarrier;
		hit.hitType = BallHitBarrier.HIT_FLOOR;
		hit.hitPosition = new Vector3(1, 0, -3);
		match.addMatchEvent(hit);
		// Both queued events are handled within this single frame.
		Engine.Step(Program.FRAME);

		// Both entries show IsPlaying, click count 1 and red. The click has therefore already been
		// applied to the match and teams before preHandler runs, and the floor hit is seen before
		// the rally is scored.
		Assert.Equal(new[] { "PlayerClickBall IsPlaying 1 red", "BallHitBarrier IsPlaying 1 red" }, seen);
		// In the same frame the floor hit gives red the point and sends the match back to
		// PreMatch.
		Assert.Equal(Match.MatchState.PreMatch, match.getMatchState());
		Assert.Equal(1, match.redTeam.getScore());
		// Each event goes back to its pool reset. The next obtain returns the same instance with
		// clicker null, the partner flag false and hitType INVALID.
		Assert.Same(click, Pools.obtain(typeof(PlayerClickBall)));
		Assert.Null(click.clicker);
		Assert.False(click.intentForPartner());
		Assert.Same(hit, Pools.obtain(typeof(BallHitBarrier)));
		Assert.Equal(BallHitBarrier.INVALID, hit.hitType);
	}

	[Fact]
	public void aBounceOfADeadBallIsNotJudged()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		// After the point, a floor hit is queued while the ball is dead.
		Play.point(match, match.redTeam);
		BallHitBarrier bounce = Pools.obtain(typeof(BallHitBarrier)) as BallHitBarrier;
		bounce.hitType = BallHitBarrier.HIT_FLOOR;
		bounce.hitPosition = new Vector3(1, 0, -3);
		match.addMatchEvent(bounce);
		Assert.True(Play.until(() => Play.serving(match)));
		// The score is still 1 to 0, so that bounce was not judged.
		Assert.Equal(1, match.redTeam.getScore());
		Assert.Equal(0, match.blueTeam.getScore());
	}

	[Fact]
	public void delayTasksRunInGameTimeOrInRealTimeWhilePaused()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		List<string> ran = new List<string>();
		Match.addDelayTask(o => ran.Add("game"), 0.5f);
		// The third argument true makes this task count real time, so it still runs while the game
		// is paused.
		Match.addDelayTask(o => ran.Add("real"), 0.5f, true);
		match.stage.pauseGame();
		Program.wait(0.6f);
		// Paused for 0.6 s, only the real-time task has run; the game-time task runs once the
		// match resumes.
		Assert.Equal(new[] { "real" }, ran);
		match.resumeMatch();
		Program.wait(0.6f);
		Assert.Equal(new[] { "real", "game" }, ran);
	}

	[Fact]
	public void teammatesTakeTurnsToServeAndTheScorerServes()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		Assert.True(Play.until(() => Play.serving(match)));
		// Red player2 serves first. After red scores, the serve passes to red player1. After blue
		// scores, blue player2 serves.
		Assert.Equal(PlayerStates.ServeBall, match.redTeam.player2.getPlayerState());
		Play.point(match, match.redTeam);
		Assert.True(Play.until(() => Play.serving(match)));
		Assert.Equal(PlayerStates.ServeBall, match.redTeam.player1.getPlayerState());
		Play.point(match, match.blueTeam);
		Assert.True(Play.until(() => Play.serving(match)));
		Assert.Equal(PlayerStates.ServeBall, match.blueTeam.player2.getPlayerState());
	}

	[Fact]
	public void aRoundNeedsItsPointsAndATwoPointLeadAndTheGameItsRounds()
	{
		// Level 5: 7 points win a round, 2 rounds the game.
		Play.startLessonsDone(5);
		Match match = Play.match();
		// Six points each leaves the score at 6–6.
		for (int i = 0; i < 6; i++)
		{
			Play.point(match, match.redTeam);
			Play.point(match, match.blueTeam);
		}
		Play.point(match, match.redTeam);
		// At 7–6 the lead is one point, so no round is won. At 8–6 red takes the round.
		Assert.Equal(0, match.redTeam.getRound());
		Play.point(match, match.redTeam);
		Assert.Equal(1, match.redTeam.getRound());
		Assert.Equal("1", match.stage.gameUI.redRound.text);

		GameObject roundEnd = RoundEndUI.instance.panel;
		Assert.True(Play.until(() => roundEnd.activeSelf));
		Assert.Equal("jianada", RoundEndUI.instance.myTeamFlag.spriteName);
		// The opponent's flag is the first comma field of levelOrder[5].
		Assert.Equal(PlayingData.levelOrder[5].Split(',')[0], RoundEndUI.instance.oppoTeamFlag.spriteName);
		Assert.True(Play.until(() => Play.serving(match)));
		Assert.Equal(0, match.redTeam.getScore());
		Assert.True(Play.until(() => match.stage.gameUI.redScore.label.text == "0"));

		int coins = PlayingData.getMyCoin();
		// Seven straight red points win the second round and the game.
		for (int i = 0; i < 7; i++)
		{
			Play.point(match, match.redTeam);
		}
		Assert.True(Play.until(() => match.getMatchState() == Match.MatchState.MatchIsOver));
		Assert.True(Play.until(() => match.stage.gameUI.myVectory.transform.localScale.x == 1));
		Assert.Equal("2", match.stage.gameUI.myVectory.myScore.text);
		// Winning level 5 pays 35 coins and moves the finished level to 6.
		Assert.Equal(coins + 35, PlayingData.getMyCoin());
		Assert.Equal(6, PlayingData.getFinishLevel());
	}

	[Fact]
	public void theTutorialRoundIsThreePointsAndAWonLowerLevelUnlocksNothing()
	{
		// With only lesson 0 saved, level 0 is the tutorial. Three red points end it, unlocking
		// level 1.
		Play.start("game", 0, () => PlayingData.saveTeachState(0));
		Match match = Play.match();
		for (int i = 0; i < 3; i++)
		{
			Play.point(match, match.redTeam);
		}
		Assert.True(Play.until(() => match.getMatchState() == Match.MatchState.MatchIsOver));
		Assert.Equal(1, PlayingData.getFinishLevel());

		// Finished level 3 is saved, so winning level 1 leaves it at 3.
		Play.start("game", 1, () => PlayingData.saveFinishLevel(3));
		match = Play.match();
		for (int i = 0; i < 7; i++)
		{
			Play.point(match, match.redTeam);
		}
		Assert.True(Play.until(() => match.getMatchState() == Match.MatchState.MatchIsOver));
		Assert.Equal(3, PlayingData.getFinishLevel());
	}

	[Fact]
	public void fifteenPointsWinARoundWithAOnePointLead()
	{
		Play.startLessonsDone(20);
		Match match = Play.match();
		// Fourteen points each leaves the score at 14–14.
		for (int i = 0; i < 14; i++)
		{
			Play.point(match, match.redTeam);
			Play.point(match, match.blueTeam);
		}
		// At 15–14 red wins the round with only a one-point lead.
		Play.point(match, match.redTeam);
		Assert.Equal(1, match.redTeam.getRound());
	}
}
