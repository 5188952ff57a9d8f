/*
 * Moves the level select scroll view one page at a time across five pages with left and right
 * arrows, and hides each arrow at its end of the range. The current page index is worked out from
 * the clip offset. Each move triggers that page's UICenterOnClick.
 */
using UnityEngine;

public class ChooseLevelArrow : MonoBehaviour {
	//引用s
	public static ChooseLevelArrow instance;
	public UIPanel myScrollView;
	public GameObject arrowLeft;
	public GameObject arrowRight;
	public UICenterOnClick[] myUICenter = new UICenterOnClick[5];

	private void Awake()
	{
		instance = this;
	}

	void Start () {
		//它引用的对象之间，有联系
		if(arrowLeft!=null)
		{
			UIEventListener.Get(arrowLeft).onClick = clickLeftArrow;
		}
		if(arrowRight!=null)
		{
			UIEventListener.Get(arrowRight).onClick = clickRightArrow;
		}
	}
	
	//给左滑动按键添加监听
	private void clickLeftArrow(GameObject button)
	{
		// Current page is the clip offset divided by the view width, rounded, e.g. 1200 / 600 = 2.
		int offset = Mathf.RoundToInt(myScrollView.clipOffset.x / myScrollView.GetViewSize().x);

		if(offset>0 && offset<=4)
		{
			myUICenter[offset - 1].OnClick();
		}
		// offset is the page before the move, so 1 means the view moves to page 0 and the left
		// arrow hides. Leaving page 4 brings the right arrow back.
		if(offset == 1)
		{
			arrowLeft.SetActiveRecursively(false);
		}
		else if(offset == 4)
		{
			arrowRight.SetActiveRecursively(true);
		}
	}
	private void clickRightArrow(GameObject button)
	{
		int offset = Mathf.RoundToInt(myScrollView.clipOffset.x / myScrollView.GetViewSize().x);
		if(offset >= 0 && offset < 4)
		{
			myUICenter[offset + 1].OnClick();
		}
		if(offset == ( 0 ))
		{
			arrowLeft.SetActiveRecursively(true);
		}
		else if(offset == ( 3 ))
		{
			arrowRight.SetActiveRecursively(false);
		}
	}

	//给选择特定标签的方法
	public void clickChild(int data)
	{
		myUICenter[data].OnClick();
		if(data == 0)
		{
			arrowLeft.SetActiveRecursively(false);
		}
		else if(data == 4)
		{
			arrowRight.SetActiveRecursively(false);
		}
	}

	void Update () {
		
	}
}
