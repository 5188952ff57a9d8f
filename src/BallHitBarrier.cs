using UnityEngine;

/// <summary>
/// The ball hit the floor or the net at hitPosition.
/// </summary>
public class BallHitBarrier : MatchEvent {
	public static readonly int INVALID = 0;
	public static readonly int HIT_FLOOR = 1;
	public static readonly int HIT_NET = 2;

	public Vector3 hitPosition;
	public int hitType = INVALID;

	public override void recycled() {
		base.recycled();
		hitPosition = Vector3.zero;
		hitType = INVALID;
	}
}
