/*
 * Builds the achievement list from CSV rows that come in groups of three tiers, and each group
 * shares one progress count from PlayingData.getAchievementCount(row / 3). Awake loads the table
 * once, and it loads the collected flags from PlayerPrefs. Start adds one AchieveShow item per
 * group. The item shows the group's first uncollected tier or, when all three are collected, its
 * last tier, and then the grid is sorted. Each item's name is a number that serves as its sort
 * key. AchieveShow calls back through the static instance to store collected tiers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AchieveCT : MonoBehaviour {
	//引用
	public static AchieveCT instance;
	/// <summary>
	/// One collected flag per row, set to 1 once the reward was taken. Awake fills it and
	/// AchieveShow.resetMessage reads it.
	/// </summary>
	public static int[]isAchieveGet = new int[30];
	public GameObject myPrefab;
	public GameObject myGrid;
	private List<string>achievementData = new List<string>();
	private string isAchieveKey = "achievementGetKey";
	private const int achievementNumber = 3;

	public enum achieveState
	{
		name,
		description,
		number,
		rewardType,
		rewardNum
	}

	private void Awake()
	{
		instance = this;
		// The table is read only when PlayingData holds no rows yet, so coming back to this screen
		// reuses the rows already loaded.
		if (PlayingData.achievementData.Count == 0)
		{
			PlayingData.achievementData = GamingData.FileCSV("achievement");
		}
		for(int i=0;i<30;i++)
		{
			// Keys run from achievementGetKey0 to achievementGetKey29, and a missing key reads as
			// 0, meaning not collected.
			isAchieveGet[i] = PlayerPrefs.GetInt(isAchieveKey+i.ToString(),0);
		}
	}

	void Start () {
		for(int i=0;i<PlayingData.achievementData.Count;i++)
		{
			string []perAchievementData = PlayingData.achievementData[i].Split(GlobalDefine.Data_Little_Symbol);
			if(isAchieveGet[i] == 0)
			{
				// A target above the group's current count means the tier is not reached yet. Its
				// sort key i+30 places it after reachable tiers, which keep key i. Example:
				// reachable row 4 gets 4, unreached row 3 gets 33.
				if(int.Parse(perAchievementData[(int)achieveState.number])>PlayingData.getAchievementCount( i/achievementNumber)) 
				{
					NGUITools.AddChild(myGrid,myPrefab).GetComponent<AchieveShow>().resetMessage(perAchievementData[(int)achieveState.name],
					                                                                             perAchievementData[(int)achieveState.description],
					                                                                             perAchievementData[(int)achieveState.number],
					                                                                             perAchievementData[(int)achieveState.rewardType],
					                                                                             perAchievementData[(int)achieveState.rewardNum], 
					                                                                             (i+30).ToString(),i);
				}
				else
				{
					NGUITools.AddChild(myGrid,myPrefab).GetComponent<AchieveShow>().resetMessage(perAchievementData[(int)achieveState.name],
			                                                                     perAchievementData[(int)achieveState.description],
			                                                                     perAchievementData[(int)achieveState.number],
			                                                                     perAchievementData[(int)achieveState.rewardType],
			                                                                     perAchievementData[(int)achieveState.rewardNum], 
			                                                                     i.ToString(),i);
				}
				
				// Jumps to the last row of this group, so the loop's i++ lands on the next group's
				// first row and only one tier per group is shown. Example: i=4 gives (1+1)*3-1 =
				// 5, then i++ makes it 6.
				i=(i/achievementNumber+1)*achievementNumber - 1;
			}
			else if((i+1)%achievementNumber == 0)
			{
				// Reached only for a collected tier that closes its group, so all three tiers are
				// taken. Key i+200 sorts it below every open tier. Collected tiers 0 and 1 of a
				// group add nothing, and the loop moves on.
				NGUITools.AddChild(myGrid,myPrefab).GetComponent<AchieveShow>().resetMessage(perAchievementData[(int)achieveState.name],
			                                                                     perAchievementData[(int)achieveState.description],
			                                                                     perAchievementData[(int)achieveState.number],
			                                                                     perAchievementData[(int)achieveState.rewardType],
			                                                                     perAchievementData[(int)achieveState.rewardNum], 
			                                                                     (i+200).ToString(),i);
			}
		}
		resetSort();
	}

	public void resetSort()
	{
		myGrid.GetComponent<UIGrid>().sorting = UIGrid.Sorting.ByNumber;
		myGrid.GetComponent<UIGrid>().Reposition();
	}

	public void saveAchieveGet(int num)
	{
		// Only PlayerPrefs is written; isAchieveGet keeps the value it got in Awake until the next
		// Awake runs.
		PlayerPrefs.SetInt(isAchieveKey+num.ToString(),1);
	}
	
	void Update () {
		
	}
}
