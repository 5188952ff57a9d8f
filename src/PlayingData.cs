using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the scenes share: the chosen level, the scene to load next, the data tables, and the
/// player's progress, lessons, achievement counts, coins and diamonds, kept in PlayerPrefs.
/// </summary>
public class PlayingData {
	public static readonly string loadingScene = "loading";
	public static readonly int FINISH_LEVEL_NONE = 0;
	// The lessons' numbers: 0 serve, 1 choose (the first dig), 2 spike, 3 receive.
	public static readonly int CHOOSE_HINT = 1;
	// Blocks succeed only once the spike lesson is done.
	public static readonly int BLOCK_HINT = 2;
	public static readonly int TEACH_STATE_NONE = 0;
	public static readonly int TEACH_STATE_WAITING = 1;
	// The achievement group that counts the user's digs.
	public static readonly int ACHIEVEMENT_TO_WORLD = 1;

	public static int levelNumber = 0;
	public static int quickNumber = 0;
	public static string toScene = SceneSwitch.chooseMenu;
	public static bool isButtonSound = true;

	public static List<string> playerPropertyData = GamingData.FileCSV("playerPropertyData");
	public static List<string> countryList = GamingData.FileCSV("countryList");
	public static List<string> levelOrder = GamingData.FileCSV("levelOrder");
	public static List<string> achievementData = new List<string>();

	public static int getChooseCountry() {
		return PlayerPrefs.GetInt("ChooseCountry", 0);
	}

	/// <summary>The number of levels finished, which is also the highest unlocked level.</summary>
	public static int getFinishLevel() {
		return PlayerPrefs.GetInt("FinishLevel", FINISH_LEVEL_NONE);
	}

	public static void saveFinishLevel(int level) {
		PlayerPrefs.SetInt("FinishLevel", level);
	}

	/// <summary>TEACH_STATE_NONE until the lesson is saved, then TEACH_STATE_WAITING.</summary>
	public static int getTeachState(int lesson) {
		return PlayerPrefs.GetInt("TeachState" + lesson, TEACH_STATE_NONE);
	}

	public static void saveTeachState(int lesson) {
		PlayerPrefs.SetInt("TeachState" + lesson, TEACH_STATE_WAITING);
	}

	public static int getAchievementCount(int group) {
		return PlayerPrefs.GetInt("AchievementCount" + group, 0);
	}

	public static void setAchievementCount(int group) {
		PlayerPrefs.SetInt("AchievementCount" + group, getAchievementCount(group) + 1);
	}

	public static int getMyCoin() {
		return PlayerPrefs.GetInt("UserCoins", 0);
	}

	public static void addMyCoin(float number) {
		PlayerPrefs.SetInt("UserCoins", getMyCoin() + (int)number);
	}

	public static int getMyDiamond() {
		return PlayerPrefs.GetInt("UserDiamonds", 0);
	}

	public static void addMyDiamond(float number) {
		PlayerPrefs.SetInt("UserDiamonds", getMyDiamond() + (int)number);
	}
}
