/*
 * Leaves a match from the pause menu. It requests a video ad whose callback grants one diamond,
 * unpauses the stage, and sends the player through the loading scene. The destination is the main
 * menu after quick matches (level above 24) and level select otherwise.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour {
	//引用
	public SceneSwitch sceneSwitch;
	
	//退出游戏，退出按键按下的时候
	public void quitPressed()
	{
		//额外的引用（手机端）
		Adunion4Unity.Instance.ShowVideoAd("30");
		AdVedioCallBack.Instance.SetCallback (
			() => {
				QuitCallBack();
			});
		//游戏本身引用
		Match.getCurrentStage().unPauseGame();
		Platform.HideFeatureView();
		
		if(Audio.instance)
		{
			Audio.instance.playSound(Audio.STATE_AUDIO_NAME.BUTTON);
		}
		
		//判断下一个界面是什么
		if(PlayingData.levelNumber > 24)
		{
			//转到主菜单
			PlayingData.toScene = SceneSwitch.mainMenu;
		}
		else
		{
			//转到选关界面
			PlayingData.toScene = SceneSwitch.chooseMenu;
		}
		
		Debug.Log("showFullScreenAd");
		// toScene must be set before this call, because LoadingCT reads it to load the real
		// destination.
		sceneSwitch.switchToScene(PlayingData.loadingScene);
	}
	//退出回调
	public void QuitCallBack()
	{
		PlayingData.addMyDiamond(1f);
		Platform.ToastLong("GET 1 DIAMOND");
	}
}
