/*
 * Resumes a paused match: hides the pause panel and resumes the stage after a short delay.
 */
using UnityEngine;
using System;

public class ResumeButton : MonoBehaviour {
	//引用
	public GameObject pausePanel;
	public PauseButton pauseButton;
	public Stage stage;
	
	void Start () {
	}
	
	void Update () {
		
	}

	//播放声音
	public void playSound()
	{
		if(Audio.instance)
		{
			Audio.instance.playSound(Audio.STATE_AUDIO_NAME.BUTTON);
		}
	}

	//暂停组隐藏
	public void pauseGroupHide()
	{
		Platform.HideFeatureView();
		if(pausePanel != null)
		{
			pausePanel.SetActiveRecursively(false);
		}
		//延迟一点后回调Stage中的resumeGame函数
		float delayTime = 0.4f;
		// Both waits use the same 0.4 s, so the pause button comes back when the stage resumes and
		// cannot be pressed in between.
		pauseButton.disableFor(delayTime, true);
		Match.addDelayTask( 
			(System.Object Object)=>{
			stage.resumeGame();
		},delayTime,true); 
	}
}
