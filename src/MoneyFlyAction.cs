using UnityEngine;

/// <summary>
/// Flies a coin from a button to the coin counter.
/// </summary>
public class MoneyFlyAction : MonoBehaviour {
	public static MoneyFlyAction Instance;
	public GameObject flyObject;
	public Transform counter;
	private ActionHolder holder = new ActionHolder();

	protected virtual void Awake() {
		Instance = this;
	}

	public void addAction(Vector3 from, float speed) {
		holder.addAction(new FlyAction(flyObject, from, counter.position, speed));
	}

	void Update() {
		holder.update();
	}
}
