/*
 * Runs the game from a console. Main takes a scene name and an optional level, and start builds
 * that scene through Scenes.build and steps one frame. After that, each line of standard input
 * goes to run. Time moves only through frames, which steps the engine by FRAME seconds each call.
 * So start, wait, tap, swipe and key advance the game, while click, show and dev act on the scene
 * as it is. show prints a text snapshot of the scene, the match, the money and the visible
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host: starts a scene and reads commands from standard input, one a line, running frames
/// only when a command asks for them.
/// </summary>
public static class Program
{
	/// <summary>The length of one frame, in seconds.</summary>
	public const float FRAME = 0.02f;
	/// <summary>
	/// Screen point where every touch begins; a swipe's offsets are added to it.
	/// </summary>
	private static readonly Vector2 touchPoint = new Vector2(400, 240);

	public static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.Error.WriteLine("usage: Example game|choose|main|loading [level]");
			return 2;
		}
		// Without a second argument, the level is PlayingData.getFinishLevel().
		start(args[0], args.Length > 1 ? int.Parse(args[1]) : PlayingData.getFinishLevel());
		string line;
		// Lines are read until input ends, and then Main exits with 0.
		while ((line = Console.ReadLine()) != null)
		{
			run(line);
		}
		return 0;
	}

	/// <summary>
	/// Starts a scene; a game plays the level given, as the level chooser would set it. As in Unity,
	/// the scene's first frame runs before any input.
	/// </summary>
	public static void start(string scene, int level)
	{
		// The builder and level are set before LoadScene, so the scene built during the load plays
		// this level.
		Engine.sceneBuilder = Scenes.build;
		PlayingData.levelNumber = level;
		Engine.LoadScene(scene);
		frames(1);
	}

	public static void run(string line)
	{
		// Empty entries are dropped, so extra spaces between words do not matter and a blank line
		// does nothing.
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		switch (words[0])
		{
			case "wait": wait(number(words[1])); break;
			// A tap is a swipe with no offset: a press, one frame, then a release.
			case "tap": swipe(0, 0); break;
			case "swipe": swipe(number(words[1]), number(words[2])); break;
			case "click": click(words[1]); break;
			// One frame is stepped after the release, so that an Update reading the key runs after
			// it.
			case "key": Input.releaseKey(KeyCode.Escape); frames(1); break;
			case "show": Console.Write(show()); break;
			case "dev": developerUtilities(); break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
	}

	private static float number(string word)
	{
		// The invariant culture makes "0.5" parse the same on any machine's locale.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	public static void wait(float seconds)
	{
		// wait 0.5 runs 0.5 / 0.02 = 25 frames; a wait shorter than half a frame runs none.
		frames(Mathf.RoundToInt(seconds / FRAME));
	}

	private static void frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			// Every step is given the same FRAME, so n frames cover n × 0.02 seconds.
			Engine.Step(FRAME);
		}
	}

	/// <summary>A finger on the drag area: a press, a drag over four frames, a release.</summary>
	public static void swipe(float dx, float dy)
	{
		// Only the game scene builds a DragArea; in the menus this prints a message instead.
		GameObject area = GameObject.Find("DragArea");
		if (area == null)
		{
			Console.WriteLine("nothing to touch in this scene");
			return;
		}
		UICamera.Press(area, touchPoint);
		frames(1);
		// With a zero offset the loop is skipped. Otherwise each frame moves a quarter of the
		// offset: swipe 40 0 drags to x = 410, 420, 430 and 440.
		for (int i = 1; i <= 4 && (dx != 0 || dy != 0); i++)
		{
			UICamera.Drag(area, touchPoint + new Vector2(dx, dy) * (i / 4f));
			frames(1);
		}
		// No frame is stepped after the release; the next command's frames are the first to see
		// it.
		UICamera.Release(area, touchPoint + new Vector2(dx, dy));
	}

	public static void click(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			Console.WriteLine("no " + name + " to click");
			return;
		}
		// The click is sent without stepping a frame.
		UICamera.Click(go);
	}

	/// <summary>The developers' logs: a timing of PerformanceTest.mutl, the call stack, the hands.</summary>
	private static void developerUtilities()
	{
		PerformanceTest.test(new PerformanceTest.Fun[] { PerformanceTest.mutl });
		Utils.printStackInfo();
		// In the game scene these trackers are the players' left and right hands.
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(PositionTracker)))
		{
			((PositionTracker)o).logPosition();
		}
	}

	public static string show()
	{
		// The first line gives the scene, level and game time to two decimals, and "(stopped)"
		// when timeScale is 0.
		List<string> lines = new List<string> { "scene " + Application.loadedLevelName + " level " + PlayingData.levelNumber
			+ string.Format(" time {0:F2}", Time.time) + (Time.timeScale == 0 ? " (stopped)" : "") };
		// Match lines appear only in a scene that has a Match.
		Match match = UnityEngine.Object.FindObjectOfType(typeof(Match)) as Match;
		if (match != null)
		{
			lines.Add(string.Format("match {0} score {1}:{2} rounds {3}:{4} (red:blue)", match.getMatchState(),
				match.redTeam.getScore(), match.blueTeam.getScore(), match.redTeam.getRound(), match.blueTeam.getRound()));
			// Red is listed before blue, and in each team player1 before player2.
			foreach (Team team in new[] { match.redTeam, match.blueTeam })
			{
				foreach (Player p in new[] { team.player1, team.player2 })
				{
					lines.Add(string.Format("{0} {1} {2} at {3}", p.name, PlayerStates.getStateStr(p.getPlayerState()), p.getPlayerRole(), p.transform.position));
				}
			}
			lines.Add("ball at " + match.volleyBall.transform.position + (match.volleyBall.isVisible() ? "" : " (hidden)"));
		}
		lines.Add(string.Format("coins {0} diamonds {1} energy {2}", PlayingData.getMyCoin(), PlayingData.getMyDiamond(), EnergyCT.getEnergyNum()));
		GameObject root = GameObject.Find("UI Root");
		if (root != null)
		{
			List<string> open = new List<string>();
			for (int i = 0; i < root.transform.childCount; i++)
			{
				Transform child = root.transform.GetChild(i);
				// An active child with a positive x scale that isn't a label counts as shown,
				// along with such children one level down. A panel scaled to zero, as the result
				// panels are before their tween, is left out.
				if (child.gameObject.activeSelf && child.localScale.x > 0 && child.GetComponent<UILabel>() == null)
				{
					open.Add(child.name);
					for (int j = 0; j < child.childCount; j++)
					{
						Transform inner = child.GetChild(j);
						if (inner.gameObject.activeSelf && inner.localScale.x > 0 && inner.GetComponent<UILabel>() == null)
						{
							open.Add(child.name + "/" + inner.name);
						}
					}
				}
			}
			lines.Add("shown: " + string.Join(", ", open));
		}
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UISprite)))
		{
			UISprite flag = (UISprite)o;
			// Flags are sprites whose names end in "Flag"; a result panel's MyFlag prints as
			// FailPanel/MyFlag once that panel has grown.
			if (flag.name.EndsWith("Flag") && flag.transform.parent.localScale.x > 0)
			{
				lines.Add(string.Format("{0}/{1}: flag {2}", flag.transform.parent.name, flag.name, flag.spriteName));
			}
		}
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UISlider)))
		{
			lines.Add(o.name + " slider " + ((UISlider)o).value.ToString("F2"));
		}
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
		{
			UILabel l = (UILabel)o;
			// Empty labels are skipped; a label with no parent prints with an empty prefix before
			// the slash.
			if (l.text.Length > 0)
			{
				lines.Add(string.Format("{0}/{1}: {2}", l.transform.parent == null ? "" : l.transform.parent.name, l.name, l.text));
			}
		}
		// The output ends with a newline, so run's Console.Write leaves the cursor on a fresh
		// line.
		return string.Join(Environment.NewLine, lines) + Environment.NewLine;
	}
}
