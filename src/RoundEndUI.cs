using UnityEngine;

/// <summary>
/// Shows the rounds won between two rounds, under both teams' flags.
/// </summary>
public class RoundEndUI : MonoBehaviour {
	public static RoundEndUI instance;
	public GameObject panel;
	public UISprite myTeamFlag;
	public UISprite oppoTeamFlag;
	public UILabel myRound;
	public UILabel oppoRound;
	public float showTime = 2f;

	void Awake() {
		instance = this;
	}

	public void RoundShow(int redRound, int blueRound) {
		myRound.text = redRound.ToString();
		oppoRound.text = blueRound.ToString();
		panel.SetActiveRecursively(true);
		Invoke("hide", showTime);
	}

	private void hide() {
		panel.SetActiveRecursively(false);
	}
}
