using UnityEngine;

/// <summary>
/// The sand that a dive or a landing throws up, and the flash of a perfect spike, shown at a point.
/// </summary>
public class SandEffect : MonoBehaviour {
	private static SandEffect instance;
	public GameObject sand;
	public GameObject hit;

	void Awake() {
		instance = this;
	}

	public static void playSandEffect(Vector3 position) {
		play(instance.sand, position);
	}

	public static void playHitEffect(Vector3 position) {
		play(instance.hit, position);
	}

	private static void play(GameObject effect, Vector3 position) {
		effect.transform.position = position;
		effect.SetActiveRecursively(true);
	}
}
