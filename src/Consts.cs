using UnityEngine;

/// <summary>
/// The court's size (8 wide in x, 16 long in z, the net on z = 0), the players' x range and
/// gravity.
/// </summary>
public class Consts {
	public static readonly float GROUND_WIDTH = 8f;
	public static readonly float GROUND_HEIGHT = 16f;
	// The engine's gravity, so that the forecasts meet the ball's real flight.
	public static readonly float ACCEL = Physics.gravity.y;
	public static readonly float PLAYER_MIN_X = -GROUND_WIDTH / 2;
	public static readonly float PLAYER_MAX_X = GROUND_WIDTH / 2;
}
