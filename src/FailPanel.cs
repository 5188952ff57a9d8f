/*
 * Shows the result of a lost match. Start sets the player's flag and the opponent's flag and
 * copies both to RoundEndUI. show activates the panel, requests a full-screen ad, fills in the
 * scores, pays the reward and plays the panel tween. 1.2 seconds later it plays the button area
 * tween if that area is still hidden.
 */
using System;
using UnityEngine;

public class FailPanel : MonoBehaviour {
	//引用
	public UISprite myTeamFlag;
	public UISprite oppoTeamFlag;
	public GameObject buttonArea;
	public UILabel myScore;
	public UILabel oppoScore;
	public UILabel rewardNumber;
	public GameObject coinReward;
	public GameObject diamondReward;

	void Start () {
		//它引用的对象之间，有联系
		myTeamFlag.spriteName = PlayingData.countryList[PlayingData.getChooseCountry()].Split(GlobalDefine.Data_Little_Symbol) [0];
		RoundEndUI.instance.myTeamFlag.spriteName = myTeamFlag.spriteName;
		// Levels 25 and up take the opponent from levelOrder[quickNumber] instead of
		// levelOrder[levelNumber]. If that row names the player's own country, row 25 is used
		// instead, so the two flags differ.
		if (PlayingData.levelNumber >= 25) {
			//快速比赛开始了
			if (PlayingData.levelOrder[PlayingData.quickNumber].Split (GlobalDefine.Data_Little_Symbol) [0].Equals (PlayingData.countryList [PlayingData.getChooseCountry ()].Split (GlobalDefine.Data_Little_Symbol) [0])) {
				//和队伍本身一样，我输了和自己战斗
				oppoTeamFlag.spriteName = PlayingData.levelOrder[25].Split (GlobalDefine.Data_Little_Symbol) [0];
			} else {
				//对方可以和自己战斗
				oppoTeamFlag.spriteName = PlayingData.levelOrder[PlayingData.quickNumber].Split (GlobalDefine.Data_Little_Symbol) [0];
			}
		} else {
			//快速比赛还没有开始
			if (PlayingData.levelOrder[PlayingData.levelNumber].Split (GlobalDefine.Data_Little_Symbol) [0].Equals (PlayingData.countryList [PlayingData.getChooseCountry ()].Split (GlobalDefine.Data_Little_Symbol) [0])) {
				//和队伍本身一样，我输了和自己战斗
				oppoTeamFlag.spriteName = PlayingData.levelOrder[25].Split (GlobalDefine.Data_Little_Symbol) [0];
			} else {
				//对方可以和自己战斗
				oppoTeamFlag.spriteName = PlayingData.levelOrder[PlayingData.levelNumber].Split (GlobalDefine.Data_Little_Symbol) [0];
			}
		}
		RoundEndUI.instance.oppoTeamFlag.spriteName = oppoTeamFlag.spriteName;
	}

	private void finishGame(int myScoreNum,int oppoScoreNum,int rewardNumberText,bool isCoin)
	{
		myScore.text = myScoreNum.ToString();
		oppoScore.text = oppoScoreNum.ToString();
		// The reward shows with an x prefix, e.g. 50 becomes x50.
		rewardNumber.text = "x"+rewardNumberText.ToString();
		if (isCoin) 
		{
			// Hides the texture of the reward type that is not paid, and adds the amount to the
			// matching currency.
			diamondReward.GetComponent<UITexture>().enabled = false;
			PlayingData.addMyCoin(rewardNumberText);
		} 
		else
		{
			coinReward.GetComponent<UITexture>().enabled = false;
			PlayingData.addMyDiamond(rewardNumberText);;
		}
		//游戏本身引用
		Platform.ShowFeatureView();
	}
	
	//FailPanel 内部引用
	public void show(int myScoreNum,int oppoScoreNum,int rewardNumberText,bool isCoin)
	{
		gameObject.active = true;
		UIPlayTween myUIPlayTween = gameObject.GetComponent<UIPlayTween>();
		Adunion4Unity.Instance.ShowFullScreenAd("12");
		finishGame(myScoreNum,oppoScoreNum,rewardNumberText,isCoin);
		myUIPlayTween.Play(true);
		Invoke("checkButtonPos",1.2f);
	}

	private void checkButtonPos()
	{
		// The button area tween plays here only if nothing has activated that area yet.
		if(!buttonArea.active)
		{
			UIPlayTween buttonUI = buttonArea.GetComponent<UIPlayTween>();
			buttonUI.Play(true);
		}
	}
}
