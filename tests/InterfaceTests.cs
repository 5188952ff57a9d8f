/*
 * Exercises the in-game interface: the drag hint and how it rates a press, the score labels, the
 * pause panel's resume, restart and quit buttons, and the fail panel. Each test starts a fresh
 * scene through Play, which wipes saved prefs and seeds the random generators. It then advances
 * time with Play.until, Play.play or Program.wait and checks scene objects and saved values.
 * servedRally is shared so that the pause test begins with the ball already in flight.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InterfaceTests
{
	/// <summary>
	/// Starts level 5 with every lesson done and plays as the user until the rally is in play. The
	/// extra 0.2 s lets the ball move before a test pauses it.
	/// </summary>
	private static Match servedRally()
	{
		Play.startLessonsDone(5);
		Match match = Play.match();
		// Play.play taps "touch to start" and swipes down on any hint whose slider has reached
		// 0.42, within its default 60 s budget.
		Assert.True(Play.play(match, () => match.getMatchState() == Match.MatchState.IsPlaying));
		Program.wait(0.2f);
		return match;
	}

	[Fact]
	public void aSwipeInTheHintsMiddleIsPerfectAndStopsTheHint()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		// Program.swipe(0, 0) acts as a tap, so the test waits for the "touch to start" prompt
		// before sending it.
		Assert.True(Play.until(() => match.touchToStart.gameObject.activeSelf));
		Program.swipe(0, 0);
		DragHint hint = match.stage.gameUI.dragHint;
		// The slider must be at 0.45 or more, near the hint's middle. The swipe that follows is
		// expected to hide the hint at once, before any frame is stepped.
		Assert.True(Play.until(() => hint.gameObject.activeSelf && hint.slider.value >= 0.45f));
		Program.swipe(0, -200);
		Assert.False(hint.gameObject.activeSelf);
		Assert.True(Play.until(() => match.getMatchState() == Match.MatchState.IsPlaying));
		// A swipe in the hint's middle gives operate level 2, the same top value that
		// resultDragHint returns in the next test.
		Assert.Equal(2, match.redTeam.player2.getOperateLevel());
	}

	/// <summary>
	/// Subclasses PlayerState only so the test can call resultDragHint directly, wrapping the red
	/// player1 in a new PlayerStates.
	/// </summary>
	private class HintProbe : PlayerState
	{
		public HintProbe(Player player) : base(new PlayerStates(player)) { }
		public int rate(float pressTime) { return resultDragHint(pressTime); }
	}

	[Fact]
	public void theHintRatesPressesAtItsEdges()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		HintProbe probe = new HintProbe(match.redTeam.player1);
		float start = Time.realtimeSinceStartup;
		match.stage.gameUI.startDragHint(1);
		// Press times are fractions of a 2-second span from the hint's start. 0.29 and 0.71 rate
		// 2, 0.27 and 0.93 rate 1, and 0.05 rates 0.
		Assert.Equal(2, probe.rate(start + 2 * 0.29f));
		Assert.Equal(2, probe.rate(start + 2 * 0.71f));
		Assert.Equal(1, probe.rate(start + 2 * 0.27f));
		Assert.Equal(1, probe.rate(start + 2 * 0.93f));
		Assert.Equal(0, probe.rate(start + 2 * 0.05f));
		// Presses after 3 s, or before the hint began, both rate 0.
		Assert.Equal(0, probe.rate(start + 3));
		Assert.Equal(0, probe.rate(start - 1));
	}

	[Fact]
	public void theScoreLabelsCountUp()
	{
		Play.startLessonsDone(1);
		GameUI ui = Play.match().stage.gameUI;
		ui.updateScore(3, 0);
		List<string> shown = new List<string>();
		// The predicate records the label before each frame step, so the intermediate values of
		// the count-up can be checked afterwards.
		Assert.True(Play.until(() => { shown.Add(ui.redScore.label.text); return ui.redScore.label.text == "3"; }));
		// Going from 0 to 3, the red label passes through "2" rather than jumping straight to the
		// final value.
		Assert.Contains("2", shown);
		Assert.Equal("0", ui.blueScore.label.text);
	}

	[Fact]
	public void pauseStopsTheRallyAndResumeGoesOnAfterFourTenthsOfASecond()
	{
		Match match = servedRally();
		Transform ball = match.volleyBall.transform;
		Program.click("PauseButton");
		Assert.True(GameObject.Find("PausePanel").activeSelf);
		Vector3 paused = ball.position;
		// While paused, one second of stepping leaves the ball exactly where it stopped.
		Program.wait(1);
		Assert.Equal(paused, ball.position);

		Program.click("PausePanel/ResumeButton");
		// The collider is fetched after resume because the test expects the pause button to stay
		// unclickable until play restarts.
		BoxCollider pauseCollider = GameObject.Find("PauseButton").GetComponent<BoxCollider>();
		Assert.Null(GameObject.Find("PausePanel"));
		Assert.False(pauseCollider.enabled);
		// After 0.3 s the ball is still frozen. By 0.5 s it has moved and the collider is back, so
		// the resume delay falls between the two.
		Program.wait(0.3f);
		Assert.Equal(paused, ball.position);
		Program.wait(0.2f);
		Assert.NotEqual(paused, ball.position);
		Assert.True(pauseCollider.enabled);
		Assert.Equal(Match.MatchState.IsPlaying, match.getMatchState());
	}

	[Fact]
	public void restartPaysTheEnergyAndStartsAgainAtNothingAll()
	{
		// Two points are scored first so the test can check that restart clears a nonzero score.
		Play.startLessonsDone(12);
		Match match = Play.match();
		Play.point(match, match.redTeam);
		Play.point(match, match.blueTeam);
		Program.click("PauseButton");
		Program.wait(0.1f);
		Program.click("PausePanel/RestartButton");
		// Prefs were wiped, so energy starts at START_ENERGY_NUM, and the restart is expected to
		// take 2 of it.
		Assert.Equal(EnergyCT.START_ENERGY_NUM - 2, EnergyCT.getEnergyNum());
		// Waits for the restarted match to reach its first serve with the pause panel gone.
		Assert.True(Play.until(() => Play.serving(match) && GameObject.Find("PausePanel") == null));
		Assert.Equal(0, match.redTeam.getScore() + match.blueTeam.getScore());
		Assert.Equal("0", match.stage.gameUI.blueScore.label.text);
		Assert.Equal(1, Time.timeScale);
		// As on any fresh start, red player2 serves first.
		Assert.Equal(PlayerStates.ServeBall, match.redTeam.player2.getPlayerState());
		Program.click("PauseButton");
		// Pausing must work again after a restart.
		Assert.NotNull(GameObject.Find("PausePanel/ResumeButton"));
	}

	[Fact]
	public void restartWithTooLittleEnergyOpensTheNoEnergyDialog()
	{
		// Energy is saved as 1 before the scene loads, fewer than the 2 that a restart takes.
		Play.start("game", 12, () => PlayerPrefs.SetFloat("EnergyNum", 1));
		Match match = Play.match();
		Play.point(match, match.redTeam);
		Program.click("PauseButton");
		Program.wait(0.1f);
		Program.click("PausePanel/RestartButton");
		Assert.True(NoEnergyUI.instance.dialog.activeSelf);
		Assert.Contains("NoEnergyUI/NoEnergyDialog", Program.show());
		// A second later the match is untouched: red keeps its point and the energy is still 1.
		Program.wait(1);
		Assert.Equal(1, match.redTeam.getScore());
		Assert.Equal(1, EnergyCT.getEnergyNum());
	}

	[Fact]
	public void quitShowsTheVideoPaysADiamondAndLeavesThroughTheLoadingScene()
	{
		Play.startLessonsDone(3);
		Program.click("PauseButton");
		Program.click("PausePanel/QuitButton");
		// Adunion4Unity.Instance.shown records each ad request, and quitting is expected to
		// request "video 30".
		Assert.Contains("video 30", Adunion4Unity.Instance.shown);
		List<string> scenes = new List<string>();
		// The scene name is recorded every frame so the test can prove the "loading" scene came
		// before "choose".
		Assert.True(Play.until(() => { scenes.Add(Application.loadedLevelName); return Application.loadedLevelName == "choose"; }));
		Assert.Contains("loading", scenes);
		Assert.Equal(1, PlayingData.getMyDiamond());
		Assert.Equal("GET 1 DIAMOND", Platform.lastToast);

		// A fresh start at level 25 quits to "main" instead of "choose".
		Play.startLessonsDone(25);
		Program.click("PauseButton");
		Program.click("PausePanel/QuitButton");
		Assert.True(Play.until(() => Application.loadedLevelName == "main"));
	}

	[Fact]
	public void aResultPanelPaysItsRewardOnceAndBringsItsButtonsIn()
	{
		Play.startLessonsDone(2);
		Match match = Play.match();
		match.blueTeam.addRound();
		// Blue holds the round when the game ends, so the red side gets the fail panel.
		match.gameOver();
		FailPanel fail = match.stage.gameUI.myFail;
		// The 2-coin reward is paid as soon as gameOver runs, and the diamond reward's texture
		// stays off.
		Assert.Equal(2, PlayingData.getMyCoin());
		Assert.Equal("x2", fail.rewardNumber.text);
		Assert.False(fail.diamondReward.GetComponent<UITexture>().enabled);
		Program.wait(1);
		// The buttons are still hidden at 1 s and shown by 2 s, by which time the panel is at full
		// scale.
		Assert.False(fail.buttonArea.activeSelf);
		Program.wait(1);
		Assert.True(fail.buttonArea.activeSelf);
		Assert.Equal(1, fail.transform.localScale.x);
		// A second later the coins are still 2, so the reward was paid only once.
		Assert.Equal(2, PlayingData.getMyCoin());
		Assert.Equal(2, PlayingData.getMyCoin());
	}
}
