using UnityEngine;

/// <summary>
/// Moves an object in a straight line to a point at a speed in units a second, then hides it.
/// </summary>
public class FlyAction : Action {
	private GameObject flyObject;
	private Vector3 to;
	private float speed;

	public FlyAction(GameObject flyObject, Vector3 from, Vector3 to, float speed) {
		this.flyObject = flyObject;
		this.to = to;
		this.speed = speed;
		flyObject.transform.position = from;
		flyObject.SetActiveRecursively(true);
	}

	public override bool update() {
		Vector3 left = to - flyObject.transform.position;
		float step = speed * Time.deltaTime;
		if (left.magnitude <= step) {
			flyObject.transform.position = to;
			flyObject.SetActiveRecursively(false);
			return true;
		}
		flyObject.transform.position = flyObject.transform.position + left.normalized * step;
		return false;
	}
}
