using UnityEngine;

/// <summary>
/// The main menu's buttons; targetPoint is the mark that says a reward is waiting.
/// </summary>
public class MainButtonClick : MonoBehaviour {
	public static MainButtonClick instance;
	public UISprite targetPoint;

	void Awake() {
		instance = this;
	}
}
