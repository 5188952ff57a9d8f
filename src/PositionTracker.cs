/*
 * Returns the world position of this object's origin, and logs it raised by the ball radius.
 */
using UnityEngine;

public class PositionTracker : MonoBehaviour {

	public Vector3 getWorldPos() {
		Vector3 r = transform.TransformPoint(0, 0, 0);
		return r;
	}

	public void logPosition() {
		Vector3 pos = getWorldPos();
		pos.y += VolleyBall.BALL_RADIUS;
		Debug.Log ("log " +  name + " finger position. " + pos);
	}
}
