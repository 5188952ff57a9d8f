/*
 * Replays typed commands against named scenes and checks what the example prints. The type helper
 * sends Console output to a StringWriter, starts the scene with Play.start and passes each line to
 * Program.run. It puts the real console back in a finally block, so a failing command cannot leave
 * later tests writing into the buffer.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ExampleTests
{
	/// <summary>Runs the typed lines as the example reads them, and returns what it printed.</summary>
	private static string type(string scene, params string[] lines)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Play.start(scene);
			foreach (string line in lines)
			{
				Program.run(line);
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	[Fact]
	public void aTapStartsTheServeAndEverySceneShowsItsState()
	{
		string shown = type("game", "show", "wait 1", "show", "tap", "wait 3", "show");
		// The output holds one "scene game" block per show, so the text after the last one is the
		// state after the tap, and the earlier blocks must still show the start prompt.
		string afterTap = shown.Substring(shown.LastIndexOf("scene game"));
		Assert.Contains("red2 ServeBall MainPlayer", afterTap);
		Assert.Contains("ball at", afterTap);
		Assert.DoesNotContain("(hidden)", afterTap);
		Assert.Contains("touch to start", shown.Substring(0, shown.LastIndexOf("scene game")));

		Assert.Contains("StartEnergyNum: 1", type("choose", "show"));
		Assert.Contains("Number: 0/5", type("main", "wait 0.1", "show"));
		Assert.Contains("LoadingCT slider", type("loading", "wait 0.02", "show"));
	}

	[Fact]
	public void theDeveloperLogsTimeAFunctionPrintTheStackAndTheHands()
	{
		string logged = type("game", "wait 0.1", "dev");
		Assert.Contains("performaceTest:mutl fun: ", logged);
		Assert.Contains("stackInfo--> total:", logged);
		Assert.Contains("log rightHand finger position. (", logged);
	}
}
