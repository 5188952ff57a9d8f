/*
 * Shows one achievement tier and handles collecting its reward. AchieveCT creates the item and
 * calls resetMessage, which fills the labels, picks the reward sprite and decides whether the
 * collect button stays visible. A click stores the tier as collected and adds coins or diamonds.
 * It then rebinds the same item to the next tier of its group of three, or after the third tier it
 * renames the item to the end of the list and hides the button, and the parent grid is sorted
 * again each time. Update keeps the item's width tied to the enclosing panel.
 */
using System;
using UnityEngine;

public class AchieveShow : MonoBehaviour {
	//引用
	public GameObject collectButton;
	public UILabel childName;
	public UILabel childDescription;
	public UILabel achieveNumber;
	public UISprite rewardType;
	public UILabel rewardNumber;
	/// <summary>
	/// Row index of the shown tier in the achievement table; row / 3 is its group.
	/// </summary>
	private int registNumber;
	private UISprite currentSprite;
	private UIPanel myParentPanel;
	private string jinbi = "jinbi";
	private string baoshi = "baoshi";
	private float myScreenWidth = 0.98f;
	
	void Start () {
		//它引用的对象之间，有联系
		myParentPanel = transform.parent.parent.GetComponent<UIPanel>();
		currentSprite = GetComponent<UISprite>();
		if(collectButton!=null)
		{
			UIEventListener.Get(collectButton).onClick = collectButtonClick;
		}
	}
	
	//点击领取
	private void collectButtonClick(GameObject button)
	{
		//处理得到的钱
		AchieveCT.instance.saveAchieveGet(registNumber);
		//判断得到的是什么类型，进行飞钻石或飞金币
		if(rewardType.spriteName == jinbi)
		{
			// resetMessage chose jinbi only for reward type "1", so every other type takes the
			// else branch and pays diamonds. The reward label holds the raw table value, so it
			// parses as is.
			PlayingData.addMyCoin(float.Parse(rewardNumber.text));
			MoneyFlyAction.Instance.addAction(button.transform.position,50f);
		}
		else
		{
			PlayingData.addMyDiamond(float.Parse(rewardNumber.text));
			DiamondFlyAction.Instance.addAction(button.transform.position,50f);
		}
		//3个为一组
		if(registNumber%3 < 2)
		{
			//判断是否直接开启下一个还没有完成的成就
			registNumber++;
			// registNumber now points at the next tier of the same group, e.g. collecting row 3
			// moves it to row 4. It cannot pass the group's last row, because the check above
			// excludes registNumber % 3 == 2.
			string []perAchievementData = PlayingData.achievementData[registNumber].Split(GlobalDefine.Data_Little_Symbol);
			// An unreached next tier gets key registNumber+60 so it sorts after reachable ones,
			// e.g. unreached row 4 becomes 64.
			if(int.Parse(perAchievementData[(int)AchieveCT.achieveState.number])>PlayingData.getAchievementCount(registNumber / 3))
			{
				resetMessage(perAchievementData[(int)AchieveCT.achieveState.name],
			             perAchievementData[(int)AchieveCT.achieveState.description],
			             perAchievementData[(int)AchieveCT.achieveState.number],
			             perAchievementData[(int)AchieveCT.achieveState.rewardType],
			             perAchievementData[(int)AchieveCT.achieveState.rewardNum], 
			             (registNumber+60).ToString(),registNumber);
			}
			else
			{
				resetMessage(perAchievementData[(int)AchieveCT.achieveState.name],
		             perAchievementData[(int)AchieveCT.achieveState.description],
		             perAchievementData[(int)AchieveCT.achieveState.number],
		             perAchievementData[(int)AchieveCT.achieveState.rewardType],
		             perAchievementData[(int)AchieveCT.achieveState.rewardNum], 
		             registNumber.ToString(),registNumber);
			}
		}
		else
		{
			// The last tier is pushed to the bottom by adding 200 to its current name.
			name = (int.Parse(name)+200).ToString();
			collectButton.SetActiveRecursively(false);
		}
		// Renaming changed the sort key, so the grid is set to sort by number and lays its
		// children out again.
		transform.parent.GetComponent<UIGrid>().sorting = UIGrid.Sorting.ByNumber;
		transform.parent.GetComponent<UIGrid>().Reposition();
	}
	
	void Update () 
	{
		if(currentSprite != null)
		{
			// baseClipRegion.z is the panel's clip width. A width of 600 gives a 588 wide item.
			currentSprite.width = (int)(myParentPanel.baseClipRegion.z*myScreenWidth);
		}
	}

	//*********************************************************
	//*********************************************************
	//重置成就的各种信息
	public void resetMessage(string nameString,string description,string number,string rewardTypeString,string rewardNum,string gameObjName,int registNum)
	{
		childName.text = nameString;
		childDescription.text = description;
		// Shows progress as the group's current count over the tier's target, e.g. 2/5.
		achieveNumber.text = PlayingData.getAchievementCount(registNum / 3)+"/"+number;
		rewardNumber.text = rewardNum;
		name = gameObjName;
		if(rewardTypeString == "1")
		{
			rewardType.spriteName = jinbi;
		}
		else
		{
			rewardType.spriteName = baoshi; 
		}
		// The button hides when the target is not met or the row is already flagged as collected.
		// resetMessage only ever hides the button.
		if( (PlayingData.getAchievementCount(registNum/3) < int.Parse(number)) || (AchieveCT.isAchieveGet[registNum] == 1) )
		{
			collectButton.SetActiveRecursively(false);
		}
		else
		{
			MainButtonClick.instance.targetPoint.enabled = true;
		}
		// Stored last; collectButtonClick uses it both to save the tier and to find the next tier.
		registNumber = registNum;
		
	}
}
