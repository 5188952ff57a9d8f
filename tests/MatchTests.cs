using UnityEngine;
using Xunit;

public class MatchTests
{
	[Fact]
	public void aServedRallyEndsInAPointAndTheScorerServesNext()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		Play.serve(match);
		Assert.True(Play.until(() => match.getMatchState() == Match.MatchState.PLAYING));
		Assert.True(Play.until(() => match.redTeam.getScore() + match.blueTeam.getScore() == 1));
		Team scorer = match.redTeam.getScore() == 1 ? match.redTeam : match.blueTeam;
		UILabel scoreLabel = (scorer == match.redTeam ? match.stage.gameUI.redScore : match.stage.gameUI.blueScore).label;
		Assert.True(Play.until(() => scoreLabel.text == "1"));
		Assert.True(Play.until(() => scorer.player1.getPlayerState() == PlayerStates.ServeBall || scorer.player2.getPlayerState() == PlayerStates.ServeBall));
	}
}
