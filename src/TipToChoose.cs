/*
 * Shows a tutorial tip and freezes the game with Time.timeScale 0 until the player drags. show
 * picks the tip by count and after two seconds adds onDrag to the DragDetector. The first drag
 * removes that handler again, and hide restores time scale 1 and hides the tips.
 */
using System;
using UnityEngine;

public class TipToChoose : MonoBehaviour {
	//引用
	public DragDetector dragDetector;
	public GameObject defenceShow;
	public GameObject spikeShow;
	public GameObject downHand;
	public UIPlayTween upHandShow;

	void Start () {
	}

	//*********************************************************
	//*********************************************************
	public void show(int tipCount)
	{
		// The task runs in real time because scaled time is frozen. Drags in the first two seconds
		// do not close the tip.
		Match.addDelayTask( 
			(System.Object Object)=>{
				dragDetector.registe(null,onDrag);
			},2f,true); 
		Time.timeScale = 0f;
		// Counts 1 and 3 show the same tip; any other count only freezes the game.
		switch (tipCount) 
		{
			//去选择
			case 1:
				defenceShow.SetActiveRecursively(true);
				break;
			//防御
			case 2:
				spikeShow.SetActiveRecursively(true);
				downHand.SetActiveRecursively(false);
				upHandShow.Play(true);
				break;
			//赶球
			case 3:
				defenceShow.SetActiveRecursively(true);
				break;
			default:
				break;
		}
	}
	
	//*********************************************************
	//*********************************************************
	public void onDrag(GameObject go, Vector2 delta)
	{
		dragDetector.unRegiste(null,onDrag);
		hide();
	}

	//*********************************************************
	//*********************************************************
	private void hide()
	{
		Time.timeScale = 1f;
		defenceShow.SetActiveRecursively(false);
		spikeShow.SetActiveRecursively(false);
	}
}
