using System;
using UnityEngine;

/// <summary>
/// Tutorial tip for the first serve: it freezes the game until the player drags.
/// </summary>
public class TipToServe : MonoBehaviour {
	public DragDetector dragDetector;
	public GameObject tip;

	public void showIfNeed() {
		if (PlayingData.getTeachState(0) != PlayingData.TEACH_STATE_NONE) {
			return;
		}
		tip.SetActiveRecursively(true);
		Time.timeScale = 0f;
		dragDetector.registe(null, onDrag);
	}

	public void onDrag(GameObject go, Vector2 delta) {
		dragDetector.unRegiste(null, onDrag);
		tip.SetActiveRecursively(false);
		Time.timeScale = 1f;
	}
}
