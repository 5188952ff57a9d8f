using UnityEngine;

/// <summary>
/// A slider that runs from 0 to 1 over twice the half time it is started with; a press in its
/// middle is the best timed.
/// </summary>
public class DragHint : MonoBehaviour {
	public UISlider slider;
	private float startTime;
	private float halfTime = 1;
	private bool running;

	public void startSlider(float halfTime) {
		this.halfTime = halfTime;
		startTime = Time.realtimeSinceStartup;
		running = true;
		gameObject.SetActive(true);
		slider.value = 0;
	}

	public void stopSlider() {
		running = false;
		gameObject.SetActive(false);
	}

	/// <summary>Where in the last run the press (in real time) fell, from 0 to 1.</summary>
	public float timeOf(float pressTime) {
		return Mathf.Clamp01((pressTime - startTime) / (2 * halfTime));
	}

	void Update() {
		if (running) {
			slider.value = timeOf(Time.realtimeSinceStartup);
			if (slider.value >= 1) {
				stopSlider();
			}
		}
	}
}
