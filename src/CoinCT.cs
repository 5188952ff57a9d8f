/*
 * Buys a coin pack on click. The pack number comes from the parent's name and billing gets it
 * minus one, e.g. parent "3" gives item 2.
 */
using UnityEngine;

public class CoinCT : MonoBehaviour {
	//引用
	private int coinNumber;

	void Start () {
		//它引用的对象之间，有联系
		coinNumber = int.Parse(transform.parent.name);
		UIEventListener.Get(gameObject).onClick = myCoinButtonClick;
	}

	void Update () {
		
	}
	
	//询问是否支付
	private void myCoinButtonClick(GameObject button)
	{
		Platform.Billing(coinNumber-1);
	}
}
