using UnityEngine;

/// <summary>
/// Counts its label's number from the shown value to a new one over the tween's duration.
/// </summary>
public class TweenNumberText : UITweener {
	public UILabel label;
	private int from;
	private int to;

	protected virtual void Start() {
	}

	public void tweenTo(int number) {
		int.TryParse(label.text, out from);
		to = number;
		ResetToBeginning();
		PlayForward();
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		label.text = Mathf.RoundToInt(from + (to - from) * factor).ToString();
	}
}
