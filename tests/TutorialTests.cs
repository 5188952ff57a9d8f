/*
 * Tests the tutorial on level 0. With nothing saved, the serve tip stops time until the user
 * drags. With lesson 0 saved, the receive tip stops time and ignores drags for its first two
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	[Fact]
	public void theFirstServeWaitsForADragAndGoesToTheBlueFirstPlayer()
	{
		Play.start("game", 0);
		Match match = Play.match();
		Assert.True(Play.until(() => match.touchToStart.gameObject.activeSelf));
		Program.swipe(0, 0);
		GameObject tip = match.stage.gameUI.tipToServe.tip;
		// Once the tip shows, timeScale is 0, and a second of waiting leaves the ball where it was
		// held.
		Assert.True(Play.until(() => Time.timeScale == 0));
		Assert.True(tip.activeSelf);
		Vector3 held = match.volleyBall.transform.position;
		Program.wait(1);
		Assert.Equal(held, match.volleyBall.transform.position);

		List<Vector3> serves = new List<Vector3>();
		// Logs the ball's velocity each time a click event reaches preHandler.
		match.preHandler += e => { if (e is PlayerClickBall) serves.Add(match.volleyBall.rigidbody.velocity); };
		// A drag hides the tip and restores timeScale to 1.
		Program.swipe(40, -200);
		Assert.False(tip.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Play.until(() => serves.Count > 0));
		Assert.Equal(PlayingData.TEACH_STATE_WAITING, PlayingData.getTeachState(0));
		float server = match.redTeam.player2.transform.position.x;
		// The serve's sideways direction points from the server toward blue player1, the lesson's
		// intended target.
		Assert.Equal(Mathf.Sign(match.blueTeam.player1.transform.position.x - server), Mathf.Sign(serves[0].x));
	}

	[Fact]
	public void theReceiveTipStopsTimeAndTakesADragOnlyAfterTwoSeconds()
	{
		// Lesson 0 is saved so the serve tip is skipped and play reaches the receive tip.
		Play.start("game", 0, () => PlayingData.saveTeachState(0));
		Match match = Play.match();
		GameObject tip = match.stage.gameUI.tipToChoose.defenceShow;
		Assert.True(Play.play(match, () => tip.activeSelf));
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(PlayerStates.ReceiveBall, match.redTeam.getPlayer(Player.PlayerRole.MainPlayer).getPlayerState());
		// A swipe right after the tip appears leaves time stopped. The same swipe 2 s later
		// resumes play and hides the tip.
		Program.swipe(0, -200);
		Assert.Equal(0, Time.timeScale);
		Program.wait(2);
		Program.swipe(0, -200);
		Assert.Equal(1, Time.timeScale);
		Assert.False(tip.activeSelf);
	}
}
