using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One match between the red team (the user's) and the blue team: it hands the match events to
/// the teams, the ball and its handlers, keeps the rally's state, counts points and rounds, and
/// runs the delayed tasks.
/// </summary>
public class Match : MonoBehaviour {

	public enum MatchState {
		PreMatch,
		IsPlaying,
		MatchIsOver
	}

	public delegate void MatchEventHandler(MatchEvent e);

	public Stage stage;
	public Team redTeam;
	public Team blueTeam;
	public VolleyBall volleyBall;
	public Referee referee;
	public GameObject floor;
	public GameObject groundDivider;
	public TouchToStart touchToStart;

	public MatchEventHandler preHandler;

	private static Match current;
	private static List<DelayTask> gameTimeTasks = new List<DelayTask>();
	private static List<DelayTask> realTimeTasks = new List<DelayTask>();

	private List<MatchEvent> events = new List<MatchEvent>();
	private MatchState matchState = MatchState.PreMatch;
	private Team lastClickTeam;
	private Team lastServeTeam;
	// Rallies in the current round; 1 for its first rally.
	private int rallyCount;

	private void Awake() {
		current = this;
		// Tasks of an earlier scene's match must not run in this one.
		gameTimeTasks.Clear();
		realTimeTasks.Clear();
	}

	private void Start() {
		volleyBall.restartBegin();
		// The first round begins once every player has built its states in Start.
		addDelayTask((System.Object o) => restartMatchTweenEnd(), 0);
	}

	private void Update() {
		runDelayTasks(gameTimeTasks, Time.time);
		runDelayTasks(realTimeTasks, Time.realtimeSinceStartup);
	}

	public static Stage getCurrentStage() {
		return current.stage;
	}

	public static void addDelayTask(Action<object> action, float delay) {
		addDelayTask(action, delay, false);
	}

	/// <summary>
	/// Runs the action after the delay, in game time, or in real time so that it runs while the
	/// game is paused.
	/// </summary>
	public static void addDelayTask(Action<object> action, float delay, bool useRealTime) {
		DelayTask task = Pools.obtain(typeof(DelayTask)) as DelayTask;
		task.action = action;
		task.executeTimeStamp = (useRealTime ? Time.realtimeSinceStartup : Time.time) + delay;
		(useRealTime ? realTimeTasks : gameTimeTasks).Add(task);
	}

	private static void runDelayTasks(List<DelayTask> tasks, float now) {
		foreach (DelayTask task in tasks.ToArray()) {
			if (task.executeTimeStamp <= now && tasks.Remove(task)) {
				if (!task.cancelled) {
					task.action(task.para);
				}
				Pools.recycle(task);
			}
		}
	}

	/// <summary>
	/// The event is handed on at the end of the frame, once the touch has set the ball's flight,
	/// so that the handlers forecast the new flight.
	/// </summary>
	public void addMatchEvent(MatchEvent e) {
		events.Add(e);
	}

	private void LateUpdate() {
		while (events.Count > 0) {
			MatchEvent e = events[0];
			events.RemoveAt(0);
			handleEvent(e);
		}
	}

	/// <summary>
	/// A contact is told to the teams and the ball before the handlers run; a ball that hits a
	/// barrier while in play ends the rally once the handlers have seen it.
	/// </summary>
	private void handleEvent(MatchEvent e) {
		PlayerClickBall click = e as PlayerClickBall;
		if (click != null && click.phase == PlayerClickBall.CONTACT) {
			lastClickTeam = click.clicker.team;
			if (click.clickType == PlayerClickBall.SERVE) {
				lastServeTeam = lastClickTeam;
				matchState = MatchState.IsPlaying;
			}
			redTeam.clickBallEventAdded(click);
			blueTeam.clickBallEventAdded(click);
			volleyBall.clickBallEventAdded(click);
		}
		if (preHandler != null) {
			preHandler(e);
		}
		if (e is BallHitBarrier && matchState == MatchState.IsPlaying) {
			matchState = MatchState.PreMatch;
			redTeam.roundEnd();
			blueTeam.roundEnd();
		}
		Pools.recycle(e);
	}

	public MatchState getMatchState() {
		return matchState;
	}

	public Team getLastClickTeam() {
		return lastClickTeam;
	}

	public Team getLastServeTeam() {
		return lastServeTeam;
	}

	public Team getOppositeTeam(Team team) {
		return team == redTeam ? blueTeam : redTeam;
	}

	public void addScore(Team team) {
		team.addScore();
		stage.gameUI.updateScore(redTeam.getScore(), blueTeam.getScore());
	}

	public void addRound(Team team) {
		team.addRound();
		stage.gameUI.updateRound(redTeam.getRound(), blueTeam.getRound());
	}

	/// <summary>The named team serves the next rally.</summary>
	public void beginRound(string teamName) {
		matchState = MatchState.PreMatch;
		lastClickTeam = null;
		rallyCount++;
		volleyBall.beginRound();
		redTeam.beginRound(redTeam.name == teamName, rallyCount);
		blueTeam.beginRound(blueTeam.name == teamName, rallyCount);
	}

	public void restartMatchTweenBegin() {
		stage.unPauseGame();
		gameTimeTasks.Clear();
		matchState = MatchState.PreMatch;
		referee.restartBegin();
		redTeam.restartBegin();
		blueTeam.restartBegin();
		volleyBall.restartBegin();
	}

	/// <summary>A new round begins; the team that the referee names serves, else the red team.</summary>
	public void restartMatchTweenEnd() {
		referee.restartEnd();
		redTeam.restartEnd();
		blueTeam.restartEnd();
		volleyBall.restartEnd();
		Team server = referee.getNextServeTeam();
		if (server == null) {
			server = redTeam;
		}
		rallyCount = 0;
		beginRound(server.name);
	}

	public void resumeMatch() {
		stage.unPauseGame();
	}

	/// <summary>
	/// Shows the result panel with both teams' rounds and pays the level's reward; a won level
	/// that was the highest unlocked one unlocks the next.
	/// </summary>
	public void gameOver() {
		matchState = MatchState.MatchIsOver;
		string[] vars = PlayingData.playerPropertyData[PlayingData.levelNumber].Split(GlobalDefine.Data_Little_Symbol);
		int redRound = redTeam.getRound();
		int blueRound = blueTeam.getRound();
		bool isCoin = vars[17] == "1";
		if (redRound > blueRound) {
			if (PlayingData.levelNumber == PlayingData.getFinishLevel() && PlayingData.levelNumber < 24) {
				PlayingData.saveFinishLevel(PlayingData.levelNumber + 1);
			}
			stage.gameUI.myVectory.show(redRound, blueRound, int.Parse(vars[15]), isCoin);
		} else {
			stage.gameUI.myFail.show(redRound, blueRound, int.Parse(vars[16]), isCoin);
		}
	}
}
