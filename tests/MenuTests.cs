/*
 * Covers the menu scenes: the level chooser and its paging arrows, the achievement list and
 * collecting, the loading scene, the store, and the first-open preferences. Each test seeds saved
 * data through Play.start's callback before the scene loads, then clicks objects by name through
 * Program.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Returns the second comma field of the level's playerPropertyData row as text, to compare
	/// with the chooser's energy label.
	/// </summary>
	private static string cost(int level)
	{
		return PlayingData.playerPropertyData[level].Split(',')[1];
	}

	[Fact]
	public void theChooserOpensOnTheCurrentLevelAndChoosesOnlyUnlockedOnes()
	{
		// Finished level 12 is saved, so the chooser opens on level 12 with the tip on
		// Page3Button3.
		Play.start("choose", 0, () => PlayingData.saveFinishLevel(12));
		UILabel energy = ChooseMenuRoot.instance.startEnergyNum;
		Assert.Equal(12, PlayingData.levelNumber);
		Assert.Equal(cost(12), energy.text);
		Assert.True(GameObject.Find("Page3Button3/Tip").activeSelf);

		// Clicking Page1Button4 selects level 3. The tip leaves level 12 and the button's label
		// sprite moves to depth 9.
		Program.click("Page1Button4");
		Assert.Equal(3, PlayingData.levelNumber);
		Assert.Equal(cost(3), energy.text);
		// Makes sure the energy check actually tells the two levels apart.
		Assert.NotEqual(cost(12), cost(3));
		Assert.Null(GameObject.Find("Page3Button3/Tip"));
		Assert.Equal(9, GameObject.Find("Page1Button4/Label").GetComponent<UISprite>().depth);

		Assert.True(GameObject.Find("Page3Button4/Black").activeSelf);
		// Page3Button4 is covered by Black. Clicking it keeps level 3 and leaves isButtonSound
		// false.
		Program.click("Page3Button4");
		Assert.Equal(3, PlayingData.levelNumber);
		Assert.False(PlayingData.isButtonSound);
	}

	[Fact]
	public void theArrowsPageLeftAndRightAndHideAtTheEnds()
	{
		Play.start("choose", 0, () => PlayingData.saveFinishLevel(12));
		UIPanel scroll = ChooseLevelArrow.instance.myScrollView;
		// Level 12's page sits at 1600. Two right clicks reach 3200, where the right arrow
		// disappears.
		Assert.Equal(1600, scroll.clipOffset.x);
		Program.click("ArrowRight");
		Program.click("ArrowRight");
		Assert.Equal(3200, scroll.clipOffset.x);
		Assert.Null(GameObject.Find("ArrowRight"));
		// Four left clicks bring the view to 0, hiding the left arrow and showing the right one
		// again.
		for (int i = 0; i < 4; i++)
		{
			Program.click("ArrowLeft");
		}
		Assert.Equal(0, scroll.clipOffset.x);
		Assert.Null(GameObject.Find("ArrowLeft"));
		Assert.NotNull(GameObject.Find("ArrowRight"));
	}

	/// <summary>
	/// Raises achievement kind 2 five times and kind 3 fifty times, and marks keys 0, 1, 2, 9 and
	/// 10 as collected, all before the scene loads.
	/// </summary>
	private static void saveAchievements()
	{
		for (int i = 0; i < 5; i++)
		{
			PlayingData.setAchievementCount(2);
		}
		for (int i = 0; i < 50; i++)
		{
			PlayingData.setAchievementCount(3);
		}
		foreach (int taken in new[] { 0, 1, 2, 9, 10 })
		{
			PlayerPrefs.SetInt("achievementGetKey" + taken, 1);
		}
	}

	/// <summary>
	/// Joins the grid's child names in their current order, separated by spaces.
	/// </summary>
	private static string rowOrder(Transform grid)
	{
		List<string> names = new List<string>();
		for (int i = 0; i < grid.childCount; i++)
		{
			names.Add(grid.GetChild(i).name);
		}
		return string.Join(" ", names);
	}

	[Fact]
	public void achievementsShowEachGroupsTierAndCollectingPaysAndMovesOn()
	{
		Play.start("main", 0, saveAchievements);
		Program.wait(0.1f);
		Transform grid = AchieveCT.instance.myGrid.transform;
		// Expected row order after setup: row 6 shows 5/5 with a Collect button, and row 33 has
		// none.
		Assert.Equal("6 11 33 42 45 48 51 202", rowOrder(grid));
		Assert.Equal("5/5", GameObject.Find("6/Number").GetComponent<UILabel>().text);
		Assert.True(MainButtonClick.instance.targetPoint.enabled);
		Assert.Null(GameObject.Find("33/Collect"));

		// Collecting row 6 pays 50 coins and starts a flying coin. The row's next tier, 67 "Spiker
		// 2", replaces it at 5/20, and key 6 is saved.
		Program.click("6/Collect");
		Assert.Equal(50, PlayingData.getMyCoin());
		Assert.NotNull(GameObject.Find("FlyCoin"));
		Assert.Equal("Spiker 2", GameObject.Find("67/Name").GetComponent<UILabel>().text);
		Assert.Equal("5/20", GameObject.Find("67/Number").GetComponent<UILabel>().text);
		Assert.Null(GameObject.Find("67/Collect"));
		Assert.Equal(1, PlayerPrefs.GetInt("achievementGetKey6"));

		Program.click("11/Collect");
		// Collecting row 11 pays 5 diamonds.
		Assert.Equal(5, PlayingData.getMyDiamond());
		// A group's last tier, once collected, goes to the bottom with the finished groups.
		Assert.Equal("33 42 45 48 51 67 202 211", rowOrder(grid));
		Assert.Null(GameObject.Find("211/Collect"));
		// Both flying effects are gone within 0.1 s.
		Program.wait(0.1f);
		Assert.Null(GameObject.Find("FlyCoin"));
		Assert.Null(GameObject.Find("FlyDiamond"));

		// A finished action that came from a pool goes back to it.
		Action pooled = Pools.obtain(typeof(Action)) as Action;
		ActionHolder holder = new ActionHolder();
		holder.addAction(pooled);
		holder.update();
		Assert.Same(pooled, Pools.obtain(typeof(Action)));
	}

	[Fact]
	public void theLoadingSceneLoadsTheNextSceneWhileItsSliderGoesToOne()
	{
		// The target scene is saved before the loading scene starts.
		Play.start("loading", 0, () => PlayingData.toScene = "main");
		UISlider slider = (UnityEngine.Object.FindObjectOfType(typeof(LoadingCT)) as LoadingCT).loadingSlider;
		List<float> values = new List<float>();
		// The slider is sampled every frame only while "loading" is still the loaded scene.
		Assert.True(Play.until(() =>
		{
			if (Application.loadedLevelName == "loading") values.Add(slider.value);
			return Application.loadedLevelName == "main";
		}));
		Assert.Equal(1, slider.value);
		// At least three samples are taken and the slider rises between the first two.
		Assert.True(values.Count >= 3);
		Assert.True(values[1] > values[0]);
	}

	[Fact]
	public void storePurchasesAreAnsweredUnpaidAndEscapeClosesTheDialogAfterAnAd()
	{
		Play.start("main");
		Assert.Equal("jianada", GameObject.Find("CountryFlag").GetComponent<UISprite>().spriteName);
		Program.click("StoreButton");
		Program.wait(0.1f);
		Program.click("2/Buy");
		// Buying row 2 asks billing for 1. The sale button asks for 12 and logs "Store_sale 0" to
		// FlurryMap.
		Assert.Equal(1, Platform.billingsAsked[Platform.billingsAsked.Count - 1]);
		Program.click("SaleButton");
		Assert.Equal(12, Platform.billingsAsked[Platform.billingsAsked.Count - 1]);
		Assert.Equal("Store_sale 0", FlurryMap.events[FlurryMap.events.Count - 1]);
		Program.wait(0.1f);
		// No purchase is answered, so coins and diamonds stay at 0.
		Assert.Equal(0, PlayingData.getMyCoin());
		Assert.Equal(0, PlayingData.getMyDiamond());

		// Escape closes the store dialog and requests the "full screen 18" ad.
		Program.run("key escape");
		Assert.Null(GameObject.Find("StoreDialog"));
		Assert.Contains("full screen 18", Adunion4Unity.Instance.shown);
	}

	[Fact]
	public void theFirstOpenStartsATwoDaySaleAndThePreferencesKeepTheCountsAndCoins()
	{
		// Resets the engine and prefs directly rather than through Play.start, so the coins can be
		// added before DoodlePreferences.init.
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		PlayingData.addMyCoin(40);
		DoodlePreferences.init();
		Assert.True(DoodlePreferences.isFirstOpen);
		// 2 × 86400 = 172800 seconds is two days, and up to 5 seconds may have passed.
		Assert.InRange(DoodlePreferences.GetTimeOnSaleLeft(), 2 * 86400 - 5, 2 * 86400);
		Assert.Equal(0, PlayerPrefs.GetInt("firstOpen", 1));
		DoodlePreferences.SetOnSaleBuyCount(3);
		Assert.Equal(3, DoodlePreferences.GetOnSaleBuyCount());
		Assert.Equal(3, PlayerPrefs.GetInt("OnSaleBuyCount"));
		// The 40 coins added before init are read back through DoodlePreferences.
		Assert.Equal(40, DoodlePreferences.GetUserCoins());
	}
}
