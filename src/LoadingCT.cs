/*
 * Loading screen that loads the scene named in PlayingData.toScene asynchronously and mirrors its
 * progress on a slider.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingCT : MonoBehaviour {
	//引用
	private float time;
	private int nowFram;
	private AsyncOperation async;
	public UISlider loadingSlider;

	private void Awake()
	{
		//初始化界面
		loadingSlider.value = 0f;
	}

	void Start () {
		//游戏本身引用
		StartCoroutine (loadScene ());
	}
	
	IEnumerator loadScene()
	{
		Debug.Log("@o@GAME LOADING");
		// StartCoroutine runs up to the first yield right away, so async is set before the first
		// Update reads it.
		async = Application.LoadLevelAsync(PlayingData.toScene);
		yield return async;
	}
	
	void Update () 
	{
		loadingSlider.value = async.progress;
		if (async.isDone)
		{
			//加载结束
		}
	}

}
