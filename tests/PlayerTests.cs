/*
 * Tests the players' touches (serve, receive, set and spike), the drag-hint guard, the ball
 * forecast, roles and camera, runs and easing, and the attack chance. recordContacts hooks
 * preHandler to snapshot each contact-phase touch. playUntilContact starts level 1 and plays as
 * the user until a touch of the asked type is seen.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	/// <summary>
	/// One touch's snapshot: who touched, its type, whether it was meant for the partner, the
	/// ball's velocity, and the clicker's forecast landing.
	/// </summary>
	private class Contact
	{
		public Player clicker;
		public int type;
		public bool forPartner;
		public Vector3 velocity;
		public Vector3 landing;
	}

	/// <summary>Records each touch's contact as the handlers see it: the ball already on its new flight.</summary>
	private static List<Contact> recordContacts(Match match)
	{
		List<Contact> contacts = new List<Contact>();
		match.preHandler += e =>
		{
			PlayerClickBall click = e as PlayerClickBall;
			if (click != null && click.phase == PlayerClickBall.CONTACT)
			{
				// Velocity and landing are read inside preHandler, where the ball is already on
				// the touch's new flight.
				contacts.Add(new Contact { clicker = click.clicker, type = click.clickType, forPartner = click.intentForPartner(),
					velocity = match.volleyBall.rigidbody.velocity, landing = click.clicker.forCastBallPos() });
			}
		};
		return contacts;
	}

	private static Contact playUntilContact(int type)
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		List<Contact> contacts = recordContacts(match);
		// Allows up to 300 s of play for the wanted kind of touch to happen.
		Assert.True(Play.play(match, () => contacts.Exists(c => c.type == type), 300));
		Contact contact = contacts.Find(c => c.type == type);
		Play.until(() => true, 0.1f);
		return contact;
	}

	[Fact]
	public void aServeCrossesTheNet()
	{
		Contact serve = playUntilContact(PlayerClickBall.SERVE);
		// The serve is red's and heads toward negative z. The ball then passes z = -1 while still
		// in play.
		Assert.True(serve.clicker.isRedTeam());
		Assert.True(serve.velocity.z < 0);
		Match match = Play.match();
		Assert.True(Play.until(() => match.volleyBall.transform.position.z < -1));
		Assert.Equal(Match.MatchState.IsPlaying, match.getMatchState());
	}

	[Fact]
	public void aReceiveIsPassedToThePartnerWhoSetsIt()
	{
		Contact receive = playUntilContact(PlayerClickBall.RECEIVE);
		Assert.True(receive.forPartner);
		// A positive product of landing z and getWhichPartGround means the ball lands on the
		// receiver's own side.
		Assert.True(receive.landing.z * receive.clicker.getWhichPartGround() > 0);
		Assert.Equal(PlayerStates.SetUpBall, receive.clicker.getFriendPlayer().getPlayerState());

		// With both players main, as when the other side returns the ball on its first touch, the
		// receive still goes to the partner.
		Match match = Play.match();
		List<Contact> contacts = recordContacts(match);
		Player red = null;
		// Plays until either red player is receiving, capturing that player in red.
		Assert.True(Play.play(match, () => (red = System.Array.Find(new[] { match.redTeam.player1, match.redTeam.player2 },
			p => p.getPlayerState() == PlayerStates.ReceiveBall)) != null, 300));
		// The partner is made main as well, so both red players hold the main role.
		red.getFriendPlayer().setPlayerRole(Player.PlayerRole.MainPlayer);
		Assert.True(Play.play(match, () => match.getMatchState() != Match.MatchState.IsPlaying));
		// Even with both players main, the receive is still marked for the partner.
		Assert.Contains(contacts, c => c.type == PlayerClickBall.RECEIVE && c.clicker == red && c.forPartner);
	}

	[Fact]
	public void aSetGoesUpOnItsOwnSideAndThePartnerSpikes()
	{
		Contact set = playUntilContact(PlayerClickBall.SETUP);
		// The set goes upward and lands on the setter's side, and the partner then spikes.
		Assert.True(set.velocity.y > 0);
		Assert.True(set.landing.z * set.clicker.getWhichPartGround() > 0);
		Assert.Equal(PlayerStates.SpikeBall, set.clicker.getFriendPlayer().getPlayerState());

		// A setter 1 from the net whose partner waits 7 back sets the ball back toward him, not
		// over the net.
		Match match = Play.match();
		match.redTeam.player1.setPlayerPosition(new Vector3(0, 0, 1));
		match.redTeam.player2.setPlayerPosition(new Vector3(0, 0, 7));
		SetProbe probe = new SetProbe(match.redTeam.player1);
		// checkClickEnd, called through SetProbe on a fresh pooled click, should return a point
		// with positive z.
		Assert.True(probe.set(Pools.obtain(typeof(PlayerClickBall)) as PlayerClickBall).z > 0);
	}

	private class SetProbe : SetUpBall
	{
		public SetProbe(Player player) : base(new PlayerStates(player)) { }
		public Vector3 set(PlayerClickBall click) { return checkClickEnd(click, null); }
	}

	[Fact]
	public void aSpikeDrivesTheBallDownIntoTheOtherHalf()
	{
		Contact spike = playUntilContact(PlayerClickBall.SPIKE);
		// A hard spike goes down; the computer's soft shot goes at speed 5.
		Assert.True(spike.velocity.y < 0 || Mathf.Abs(spike.velocity.magnitude - 5) < 0.01f);
		// A negative product puts the landing in the other half; its x must lie within half the
		// court width plus 1.
		Assert.True(spike.landing.z * spike.clicker.getWhichPartGround() < 0);
		Assert.True(Mathf.Abs(spike.landing.x) <= Consts.GROUND_WIDTH / 2 + 1);
	}

	[Fact]
	public void afterABlueSetTheRedPlayersStayOnTheirSideUntilTheSpike()
	{
		Contact set = playUntilContact(PlayerClickBall.SETUP);
		Assert.False(set.clicker.isRedTeam());
		Match match = Play.match();
		bool spikeBegun = false;
		match.preHandler += e =>
		{
			PlayerClickBall click = e as PlayerClickBall;
			// Notes when any spike's BEGIN phase passes through preHandler.
			spikeBegun |= click != null && click.clickType == PlayerClickBall.SPIKE && click.phase == PlayerClickBall.BEGIN;
		};
		Assert.True(Play.until(() =>
		{
			// On every frame until blue's spike begins, neither red player may be receiving, and
			// both must stay at z > 0.
			foreach (Player red in new[] { match.redTeam.player1, match.redTeam.player2 })
			{
				Assert.NotEqual(PlayerStates.ReceiveBall, red.getPlayerState());
				Assert.True(red.transform.position.z > 0);
			}
			return spikeBegun;
		}));
	}

	[Fact]
	public void aSwipeBeforeATouchsDragHintDoesNotFireIt()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		List<Contact> contacts = recordContacts(match);
		// The red set is played with a swipe on its drag hint; the spike that follows gets none.
		Assert.True(Play.play(match, () => contacts.Exists(c => c.type == PlayerClickBall.SETUP && c.clicker.isRedTeam()), 300));
		// Only touches after the red set count. None may be red until the rally ends.
		contacts.Clear();
		Assert.True(Play.until(() => match.getMatchState() != Match.MatchState.IsPlaying));
		Assert.DoesNotContain(contacts, c => c.clicker.isRedTeam());
	}

	[Fact]
	public void theForecastMeetsTheBallsFlight()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		Rigidbody ball = match.volleyBall.rigidbody;
		// The ball is placed at (0, 3, 4) moving at (1, 6, -1), and the forecast is taken for
		// height 1.
		ball.position = new Vector3(0, 3, 4);
		ball.velocity = new Vector3(1, 6, -1);
		float time;
		Vector3 forecast = match.redTeam.player1.forCastBallPos(1, out time);
		Assert.True(time > 1);
		// The wait is cut down to whole frames. The ball can therefore fall short of the forecast
		// by up to a frame, hence the 0.2 tolerance.
		Program.wait((int)(time / Program.FRAME) * Program.FRAME);
		Assert.True((ball.position - forecast).magnitude < 0.2f);
		// After that wait, the time left to height 1 is under one frame.
		Assert.True(Mathf.Abs(match.redTeam.player1.estimateTimeLeft(match.volleyBall, 1)) < Program.FRAME);
	}

	[Fact]
	public void theServeSetsTheRolesAndTheReceiverNearestTheBallTakesIt()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		Assert.True(Play.until(() => Play.serving(match)));
		// At the first serve, red's server player2 is main and player1 is assist, while blue's
		// roles are not yet decided.
		Assert.Equal(Player.PlayerRole.MainPlayer, match.redTeam.player2.getPlayerRole());
		Assert.Equal(Player.PlayerRole.AssistPlayer, match.redTeam.player1.getPlayerRole());
		Assert.Equal(Player.PlayerRole.ToBeDecided, match.blueTeam.player1.getPlayerRole());
		// The camera followed the user's server to the serve spot, 7 behind it.
		Assert.True(Play.until(() => match.touchToStart.gameObject.activeSelf));
		Assert.Equal(ServeBall.SERVE_POS.z + 7, Camera.main.transform.position.z, 2);
		// A run to the net takes the camera no nearer than 7 behind z = 3.5.
		new MoveTo().init(match.redTeam.player1, 5, new Vector3(1, 0, 0.4f), null, false, null);
		Program.wait(0.6f);
		Assert.Equal(3.5f + 7, Camera.main.transform.position.z, 2);
		List<Contact> contacts = recordContacts(match);
		Assert.True(Play.play(match, () => contacts.Count > 0));
		// Plays until the first contact, the serve, then steps one more frame so blue's roles are
		// assigned.
		Engine.Step(Program.FRAME);
		Player main = match.blueTeam.getPlayer(Player.PlayerRole.MainPlayer);
		Player assist = match.blueTeam.getPlayer(Player.PlayerRole.AssistPlayer);
		Assert.Equal(PlayerStates.ReceiveBall, main.getPlayerState());
		Assert.Equal(PlayerStates.AssistReceiveBall, assist.getPlayerState());
		// The blue main receiver must be nearest the forecast landing, allowing 0.5 of slack.
		Assert.True((contacts[0].landing - main.transform.position).magnitude <= (contacts[0].landing - assist.transform.position).magnitude + 0.5f);
		// Red player1 moves to block.
		Assert.Equal(PlayerStates.BlockBall, match.redTeam.player1.getPlayerState());
	}

	[Fact]
	public void aRunEndsWhateverItsTurnSpeedOrEasingPhasesAndATapKeepsTheTouchsFlight()
	{
		Play.startLessonsDone(1);
		Match match = Play.match();
		Assert.True(Play.until(() => match.touchToStart.gameObject.activeSelf));
		Player blue = match.blueTeam.player1;
		bool ended = false;
		RunTo run = new RunTo();
		// The RunTo goes 2 to the side of blue player1 while turning to face -x, calling back on
		// arrival.
		run.init(blue, 5, 0, blue.transform.position + new Vector3(2, 0, 0), Quaternion.LookRotation(new Vector3(-1, 0, 0)), () => ended = true, false, null, 0);
		// updateRunTo is called by hand each frame, for at most 5 s, until the callback runs.
		Assert.True(Play.until(() => { run.updateRunTo(); return ended; }, 5));
		Assert.False(run.isRunning());

		// The two easings swap which phase is zero. Each must give a number at 0.5 and end at 1
		// within three decimals.
		foreach (Interpolation.InterFun ease in new[] { Interpolation.getPhasePower2(0.2f, 0, 0.6f, 0.3f), Interpolation.getPhasePower2(0.2f, 0.6f, 0, 0.3f) })
		{
			Assert.False(float.IsNaN(ease(0.5f)));
			Assert.Equal(1, ease(1), 3);
		}

		Vector3 flight = new Vector3(1, 4, -6);
		// With a zero drag vector the velocity comes back unchanged.
		Assert.Equal(flight, MathU.fixVelAlongDrag(flight, new Vector2(0, 0), 22f, 1.5f));
	}

	[Fact]
	public void theChanceOfAnAttackStaysWithinItsRange()
	{
		Play.startLessonsDone(24);
		Match match = Play.match();
		Player red = match.redTeam.player1;
		Player blue = match.blueTeam.player1;
		// At level 24, blue attacking red with 0.2 gives a chance between 0.5 and 0.7, and the
		// reverse gives 0.3 to 0.5.
		float strong = Player.getAttackPro(blue, red, 0.2f, false);
		Assert.InRange(strong, 0.5f, 0.7f);
		Assert.InRange(Player.getAttackPro(red, blue, 0.2f, false), 0.3f, 0.5f);
		// The true flag halves the chance.
		Assert.Equal(strong / 2, Player.getAttackPro(blue, red, 0.2f, true), 5);
		// Even with 2 as the third argument, the chance stays within 0 to 1.
		Assert.InRange(Player.getAttackPro(blue, red, 2f, false), 0f, 1f);
		// A null attacker gives 0.
		Assert.Equal(0, Player.getAttackPro(null, red, 0.2f, false));
	}
}
