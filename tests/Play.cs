using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a scene afresh, with nothing saved, as on a new install.</summary>
public static class Play
{
	/// <summary>Anything that `saved` keeps is there before the scene starts.</summary>
	public static void start(string scene, int level = 0, System.Action saved = null)
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		MathU.rand = new System.Random(7);
		Random.InitState(7);
		if (saved != null)
		{
			saved();
		}
		Program.start(scene, level);
	}

	/// <summary>Steps frames until the condition holds; false if it does not within the time.</summary>
	public static bool until(System.Func<bool> condition, float seconds = 30)
	{
		for (float t = 0; t < seconds; t += Program.FRAME)
		{
			if (condition())
			{
				return true;
			}
			Engine.Step(Program.FRAME);
		}
		return condition();
	}

	public static Match match()
	{
		return Object.FindObjectOfType(typeof(Match)) as Match;
	}

	/// <summary>Every lesson done and the level unlocked: no tutorial tip stops the game.</summary>
	public static void startLessonsDone(int level)
	{
		start("game", level, () =>
		{
			for (int lesson = 0; lesson < 4; lesson++)
			{
				PlayingData.saveTeachState(lesson);
			}
			PlayingData.saveFinishLevel(level);
		});
	}

	public static void serve(Match match)
	{
		Assert.True(until(() => match.touchToStart.gameObject.activeSelf));
		Program.swipe(0, 0);
		Program.swipe(0, 200);
	}

	/// <summary>
	/// Steps frames as the user would play: a tap on "touch to start", and a swipe down for each
	/// red touch, pressed as the drag hint nears its middle.
	/// </summary>
	public static bool play(Match match, System.Func<bool> condition, float seconds = 60)
	{
		for (float t = 0; t < seconds; t += Program.FRAME)
		{
			if (condition())
			{
				return true;
			}
			if (match.touchToStart.gameObject.activeSelf)
			{
				Program.swipe(0, 0);
			}
			DragHint hint = match.stage.gameUI.dragHint;
			if (hint.gameObject.activeSelf && hint.slider.value >= 0.42f)
			{
				Program.swipe(0, -200);
			}
			Engine.Step(Program.FRAME);
		}
		return condition();
	}

	public static bool serving(Match match)
	{
		foreach (Team team in new[] { match.redTeam, match.blueTeam })
		{
			if (team.player1.getPlayerState() == PlayerStates.ServeBall || team.player2.getPlayerState() == PlayerStates.ServeBall)
			{
				return match.getMatchState() == Match.MatchState.PreMatch;
			}
		}
		return false;
	}

	/// <summary>
	/// Once a serve waits, the team serves and the ball lands in the other half: the referee gives
	/// the team a point.
	/// </summary>
	public static void point(Match match, Team team)
	{
		Assert.True(until(() => serving(match)));
		int score = team.getScore() + 1;
		PlayerClickBall click = Pools.obtain(typeof(PlayerClickBall)) as PlayerClickBall;
		click.clicker = team.player1;
		click.clickType = PlayerClickBall.SERVE;
		click.phase = PlayerClickBall.CONTACT;
		match.addMatchEvent(click);
		BallHitBarrier hit = Pools.obtain(typeof(BallHitBarrier)) as BallHitBarrier;
		hit.hitType = BallHitBarrier.HIT_FLOOR;
		hit.hitPosition = new Vector3(0, 0, -4 * team.getWhichPartGround());
		match.addMatchEvent(hit);
		Assert.True(until(() => team.getScore() == score));
	}
}
