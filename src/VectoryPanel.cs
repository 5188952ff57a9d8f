/*
 * Shows the result of a won match. Start sets the player's flag and picks the opponent's flag.
 * show activates the panel, plays the win sound, requests a full-screen ad, fills in the scores,
 * pays the coin or diamond reward and plays the panel tween. 4.5 seconds later the button area
 * tween plays if that area is still hidden. Unlike FailPanel, the flags are not copied to
 * RoundEndUI.
 */
using System;
using UnityEngine;

public class VectoryPanel : MonoBehaviour {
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
		// Levels 25 and up take the opponent from levelOrder[quickNumber]. If that row names the
		// player's own country, row 25 is used instead so the flags differ.
		if (PlayingData.levelNumber >= 25) {
			//快速比赛开始了
			if (PlayingData.levelOrder[PlayingData.quickNumber].Split (GlobalDefine.Data_Little_Symbol) [0].Equals (PlayingData.countryList [PlayingData.getChooseCountry ()].Split (GlobalDefine.Data_Little_Symbol) [0])) {
				//和队伍本身一样，我胜了我自己
				oppoTeamFlag.spriteName = PlayingData.levelOrder[25].Split (GlobalDefine.Data_Little_Symbol) [0];
			} else {
				//对方可以和自己战斗
				oppoTeamFlag.spriteName = PlayingData.levelOrder[PlayingData.quickNumber].Split (GlobalDefine.Data_Little_Symbol) [0];
			}
		} else {
			//快速比赛还没有开始
			if (PlayingData.levelOrder[PlayingData.levelNumber].Split (GlobalDefine.Data_Little_Symbol) [0].Equals (PlayingData.countryList [PlayingData.getChooseCountry ()].Split (GlobalDefine.Data_Little_Symbol) [0])) {
				//和队伍本身一样，我胜了我自己
				oppoTeamFlag.spriteName = PlayingData.levelOrder[25].Split (GlobalDefine.Data_Little_Symbol) [0];
			} else {
				//对方可以和自己战斗
				oppoTeamFlag.spriteName = PlayingData.levelOrder[PlayingData.levelNumber].Split (GlobalDefine.Data_Little_Symbol) [0];
			}
		}
	}
	
	private void finishGame(int myScoreNum,int oppoScoreNum,int rewardNumberText,bool isCoin)
	{
		myScore.text = myScoreNum.ToString();
		oppoScore.text = oppoScoreNum.ToString();
		// The reward shows with an x prefix, e.g. 30 becomes x30.
		rewardNumber.text = "x"+rewardNumberText.ToString();
		//获得不同类型的奖励
		if (isCoin) 
		{
			// Only the texture of the paid reward type stays enabled, and the amount goes to coins
			// or diamonds.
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
	
	//VectoryPanel 内部引用
	public void show(int myScoreNum,int oppoScoreNum,int rewardNumberText,bool isCoin)
	{
		gameObject.active = true;
		UIPlayTween myUIPlayTween = gameObject.GetComponent<UIPlayTween>();
		if(Audio.instance)
		{
			Audio.instance.playSound(Audio.STATE_AUDIO_NAME.WIN);
		}
		Adunion4Unity.Instance.ShowFullScreenAd("12");
		finishGame(myScoreNum,oppoScoreNum,rewardNumberText,isCoin);
		myUIPlayTween.Play(true);
		Invoke("checkButtonPos",4.5f);

	}

	public void showCallBack()
	{
		//胜利之后的回调
		Debug.Log("show call back.....");
	}

	private void checkButtonPos()
	{
		// Plays the button area tween only if nothing has activated that area yet.
		if(!buttonArea.active)
		{
			UIPlayTween buttonUI = buttonArea.GetComponent<UIPlayTween>();
			buttonUI.Play(true);
		}
	}

	public void hideCallBack()
	{
		//胜利之后按键（回主菜单，回选关）回调
	}
}
