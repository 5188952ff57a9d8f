using UnityEngine;

/// <summary>
/// The match's interface: the drag area, the drag hint, the tutorial tips, the score and round
/// labels and the result panels.
/// </summary>
public class GameUI : MonoBehaviour {
	public DragDetector dragDetector;
	public DragHint dragHint;
	public TipToChoose tipToChoose;
	public TipToServe tipToServe;
	public ScoreTweener redScore;
	public ScoreTweener blueScore;
	public UILabel redRound;
	public UILabel blueRound;
	public FailPanel myFail;
	public VectoryPanel myVectory;

	public DragDetector getDragDetector() {
		return dragDetector;
	}

	public void startDragHint(float halfTime) {
		dragHint.startSlider(halfTime);
	}

	public float timeDragHint(float pressTime) {
		return dragHint.timeOf(pressTime);
	}

	public void updateScore(int red, int blue) {
		redScore.tweenTo(red);
		blueScore.tweenTo(blue);
	}

	public void updateRound(int red, int blue) {
		redRound.text = red.ToString();
		blueRound.text = blue.ToString();
	}
}
