/*
 * Restarts the current level for an energy cost. Start reads the cost from column 1 of the level's
 * property row. restartGameTweenBegin charges it and starts the restart tweens, or shows the
 * no-energy screen when useEnergy fails. restartGameTweenEnd hides the pause panel and lets the
 * stage start play.
 */
using System;
using UnityEngine;
using LitJson;

public class RestartButton : MonoBehaviour {
	//引用
	public GameObject pausePanel;
	public UIPlayTween myUIPlayTween;
	public Stage stage;
	public UILabel energyCost;
	private float energyNumber;

	void Start () {
		//它引用的对象之间，有联系
		string []propertyData = PlayingData.playerPropertyData[PlayingData.levelNumber].Split(GlobalDefine.Data_Little_Symbol);
		energyNumber = float.Parse(propertyData[1]);
		energyCost.text = energyNumber.ToString();
	}

	
	//重新开始游戏
	public void restartGameTweenBegin()
	{
		if(EnergyCT.useEnergy(energyNumber))
		{
			// The new energy total is saved only after the charge succeeds.
			EnergyCT.saveEnergyNum();
			stage.restartGameTweenBegin();
			myUIPlayTween.Play(false);	
		}
		else
		{
			NoEnergyUI.instance.showNoEnergyUI();
		}
	}
	
	//重新开始游戏动画结束，通知关卡真正开始游戏
	public void restartGameTweenEnd()
	{
		Platform.HideFeatureView();
		if(pausePanel != null)
		{
			pausePanel.SetActiveRecursively(false);
		}
		stage.restartGameTweenEnd();
	}
}
