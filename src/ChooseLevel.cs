/*
 * Drives one page of five level buttons on the level select screen. chooseLevelInit locks or
 * unlocks each button by comparing it with the player's finished level, and it preselects the
 * highest unlocked level. A click on an unlocked button stores PlayingData.levelNumber and shows
 * that level's energy cost and highlight. The static currentTween and currentChooseTip are shared
 * by every page, so picking a level on one page clears the highlight on another.
 */
using System;
using UnityEngine;

public class ChooseLevel : MonoBehaviour {
	//引用
	public GameObject[] CLButton = new GameObject[5];
	public GameObject[] CLButtonBlack = new GameObject[5];
	public GameObject[] chooseLabel = new GameObject[5];
	public GameObject[] chooseedTip = new GameObject[5];
	//选择关卡之后提示框出现
	public static TweenScale currentTween;
	public static GameObject currentChooseTip;

	void Awake()
	{
	}

	//选关页面的初始化，每个按钮控制一个关卡
	public void chooseLevelInit()
	{
		// The level index is zero based: (last digit of this page's name - 1) * 5 + (last digit of
		// the button's name) - 1, where subtracting 48 turns an ASCII digit into its value.
		// Example: a page name ending in 3 and a button ending in 2 give 2*5+1 = 11.
		for(int i=0;i<5;i++)
		{
			//获得当前按钮上的编号，去查取是否通关该关
			if(CLButton[i] != null)
			{
				//获得游戏对象的名字
				string ownName = CLButton[i].name;
				//获得父亲对象的名字
				string parentName = gameObject.name;
				//转化为具体的个数
				int currentLevelNumber = (parentName[parentName.Length-1]-48-1)*5 + (ownName[ownName.Length-1]-48)-1;
				//添加监听
				UIEventListener.Get(CLButton[i]).onClick = chooseLevelButtonClick;
				//挑选出的示意
				chooseedTip[i].SetActiveRecursively(false);
				//根据单前battle number和通过进度初始化关卡的启动
				if(PlayingData.getFinishLevel() >= currentLevelNumber)
				{
					CLButtonBlack[i].SetActiveRecursively(false);
					// The level equal to the finished count is the highest unlocked one. It is
					// selected as if clicked, and the arrows scroll to its page, finished / 5.
					if(PlayingData.getFinishLevel() == currentLevelNumber)
					{
						chooseLevelButtonClick(CLButton[i]);//模拟按钮点击
						ChooseLevelArrow.instance.clickChild(PlayingData.getFinishLevel()/5);
					}
				}
				else
				{
					CLButtonBlack[i].SetActiveRecursively(true);
				}
			}
		}
	}
	
	//选择关卡，并通知，在游戏界面修改对应关卡的属性值
	private void chooseLevelButtonClick(GameObject button)
	{
		//获得游戏对象的名字
		string ownName = button.name;
		//获得父亲对象的名字
		string parentName = gameObject.name;
		//转化为具体的个数
		int currentLevelNumber = (parentName[parentName.Length-1]-48-1)*5 + (ownName[ownName.Length-1]-48)-1;
		//说明关卡已经通过
		if(PlayingData.getFinishLevel()>=currentLevelNumber)
		{
			PlayingData.levelNumber = (parentName[parentName.Length-1]-48-1)*5 + (ownName[ownName.Length-1]-48)-1;	
			//已经选择了一个选项
			if(currentTween != null)
			{
				// Undoes the previous choice by putting its label back to depth 8 and reversing
				// its scale tween.
				currentTween.GetComponent<UISprite>().depth = 8;
				currentTween.PlayReverse();
			}
			if(currentChooseTip !=null)
			{
				currentChooseTip.SetActiveRecursively(false);
			}
			// Column 1 of the level's property row is the energy value; RestartButton charges the
			// same column.
			string []propertyData = PlayingData.playerPropertyData[PlayingData.levelNumber].Split(GlobalDefine.Data_Little_Symbol);
			ChooseMenuRoot.instance.startEnergyNum.text = propertyData[1];
			// The tip and label arrays are indexed by the button's last digit minus 1, so button
			// names must end in 1 to 5.
			currentChooseTip = chooseedTip[int.Parse(button.name.Substring(button.name.Length-1,1)) - 1];
			currentChooseTip.SetActiveRecursively(true);
			currentTween = chooseLabel[int.Parse(button.name.Substring(button.name.Length-1,1)) - 1].GetComponent<TweenScale>();
			currentTween.GetComponent<UISprite>().depth = 9;
			currentTween.PlayForward();
		}
		else
		{
			// A click on a locked level only clears isButtonSound.
			PlayingData.isButtonSound = false;
		}
	}
	void Update () 
	{
		
	}
}
