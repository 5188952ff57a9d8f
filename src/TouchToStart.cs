using UnityEngine;

/// <summary>
/// The "touch to start" prompt shown while a serve waits for the touch.
/// </summary>
public class TouchToStart : MonoBehaviour {
	public void show() {
		gameObject.SetActive(true);
	}

	public void hide() {
		gameObject.SetActive(false);
	}
}
