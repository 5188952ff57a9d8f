/*
 * Hides its own dialog when Escape is released, after requesting a full-screen ad. saleBuy logs an
 * analytics event, then starts billing for item 12.
 */
using UnityEngine;

public class BackButtonCT : MonoBehaviour {
	//引用

	void Start () {
	}
	
	void Update () {
		//退出
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if(gameObject.active)
			{
				GameObject currentGameObject = gameObject;
				Adunion4Unity.Instance.ShowFullScreenAd("18");
				currentGameObject.SetActiveRecursively(false);
			}
		}
	}

	//**********************************************
	//通知隐藏这个对话框
	public void hideUIPanel()
	{
		gameObject.SetActiveRecursively(false);
	}

	//*********************************************************
	//*********************************************************
	public void saleBuy()
	{
		//打点
		FlurryMap.flurrySwitch(FlurryMap.flurryState.Store_sale, 0);
		Platform.Billing(12);
	}
}
