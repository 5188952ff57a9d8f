/*
 * Sets this sprite to a fixed flag name when the object starts.
 */
using UnityEngine;

public class CountryFlagCT : MonoBehaviour {
	//引用
	private UISprite countryFlag;

	//方法初始化
	void Start () {
		//它引用的对象之间，有联系
		countryFlag = GetComponent<UISprite>();
		countryFlag.spriteName = "jianada";
	}
	
	//方法更新
	void Update () {
		
	}
}
