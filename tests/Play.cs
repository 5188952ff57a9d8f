using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a scene afresh, with nothing saved, as on a new install.</summary>
public static class Play
{
	public static void start(string scene, int level = 0)
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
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

	/// <summary>Every lesson done and level 1 unlocked: no tutorial tips stop the game.</summary>
	public static void startLessonsDone(int level)
	{
		start("game", level);
		for (int lesson = 0; lesson < 4; lesson++)
		{
			PlayingData.saveTeachState(lesson);
		}
		PlayingData.saveFinishLevel(level);
	}

	public static void serve(Match match)
	{
		Assert.True(until(() => match.touchToStart.gameObject.activeSelf));
		Program.swipe(0, 0);
		Program.swipe(0, 200);
	}

}
