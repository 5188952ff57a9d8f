using UnityEngine;

using System;

public class MathU {

	//can not front static, because other static data depend 
	public static System.Random rand = new System.Random();
	
	public static Boolean qEqual (Quaternion value1, Quaternion value2) {

		float dot = Quaternion.Dot(value1, value2);
        // q and -q are the same rotation, so the absolute dot product is compared with 1.
        dot = dot < 0.0f ? -dot : dot;
        return fEqual(dot, 1.0f);
	}
	
	/// <summary>
	/// get slecrp need time, this time not mean angle * angelspeed，this time mean used more time
	/// </summary>
	/// <returns>
	/// The slerp time.
	/// </returns>
	public static float getSlerpTime(float angle, float angleSpeed) {

		// The angle is clamped to [0, 180]. The time is angle / 10, capped by a half-turn at
		// angleSpeed. For example, 90 degrees at speed 30 gives min(9, 6) = 6.
		angle = Mathf.Clamp(angle, 0, 180);
		if (fEqual(angle, 0f)) {
			return 0f;
		}
		
		float timeSpeedForEachAngle = 10f;
		float timeByPerformance = angle / timeSpeedForEachAngle;
		return Mathf.Min(timeByPerformance, 180 / angleSpeed);
	}
	
	public static float getAvgSlerpTime(float angleSpeed) {
		return 180 / angleSpeed;
	}

	/// <summary>
	/// set two float's accuracy is 0.00001f, so when set transform can ensure true value
	/// it is better than usage of Mathf.Approximately
	/// </summary>
	/// <returns>
	/// <c>true</c>, equal, <c>false</c> not equal.
	/// </returns>
	/// <param name='value1'>
	/// Value1.
	/// </param>
	/// <param name='value2'>
	/// Value2.
	/// </param>
	public static bool fEqual (float value1, float value2) {
		float offsetVal = value1 - value2;
		offsetVal = offsetVal < 0.0f ? -offsetVal : offsetVal;
		return offsetVal < 0.00001f;
	}

	/// <summary>
	/// Rands the float num in min and max, x >= min and x < max.
	/// </summary>
	/// <returns>
	/// The float.
	/// </returns>
	/// <param name='min'>
	/// Minimum.
	/// </param>
	/// <param name='max'>
	/// Max.
	/// </param>
	public static float randF(float min, float max) {
		// The arguments are accepted in either order. The result is in [min, max).
		float minVal = Mathf.Min(min, max);
		float maxVal = Mathf.Max(min, max);
		return (float)(rand.NextDouble() * (maxVal - minVal) + minVal);
	}

	/// <summary>
	/// retur v.x/v.z consider two min value error， the z is up value in game
	/// </summary>
	/// <returns>
	/// The angle.
	/// </returns>
	/// <param name="v">V.</param>
	public static float angle(Vector2 v) {
        // Degrees in (-180, 180], measured from +x.
        return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// to probability
	/// </summary>
	/// <returns>
	/// The probability.
	/// </returns>
	/// <param name='probability'>
	/// Probability.
	/// </param>
	public static bool randProbability(float probability) {
		return rand.NextDouble() < probability;
	}

	/// <summary>
	/// rand boolean
	/// </summary>
	public static bool randBoolean() {
		return randProbability(0.5f);
	}

	/// <summary>
	/// rotate the vector around Y axis
	/// </summary>
	/// <param name='v'>
	/// V.
	/// </param>
	/// <param name='angle'>
	/// Angle.
	/// </param>
	public static Vector3 rotateAroundY(Vector3 v, float angle) {
		Quaternion q = Quaternion.Euler(0.0f, angle, 0.0f);
		Matrix4x4 mat = new Matrix4x4();
		mat.SetTRS(Vector3.zero, q, Vector3.one);
		return mat.MultiplyVector(v);
	}

    /// <summary>
    /// Fixs the velocity along drag, when player drag the ball, the ball's movement direction
    /// always follow player's drag direction, the result sure forcely, the below algorithm 
    /// we can see.
	/// 通过拖动调整球
    /// </summary>
    /// <returns>
    /// The velocity along drag, only x scale value not y, because we always set ball lower than net
    /// </returns>
    /// <param name='defaultVel'>
    /// Default velocity, is calculated by click position.
    /// </param>
    /// <param name='dragDir'>
    /// Drag dir y project direction.
    /// </param>
    /// <param name='deltaAngle'>
    /// the allowed angle scale
    /// </param>
    /// <param name='angleScale'>
    /// Angle scale.
    /// </param>
    public static Vector3 fixVelAlongDrag(Vector3 defaultVel, Vector2 dragDir, float deltaAngle, float angleScale) {

		if (fEqual(defaultVel.sqrMagnitude, 0)) {
			return defaultVel;
		}
		
		if (fEqual(dragDir.sqrMagnitude, 0)) {
			return defaultVel;
		}

		// The drag is mapped into the upper half-plane and its deviation from 90 degrees is scaled.
		dragDir = scaleDragDir(dragDir, angleScale);
		
		//move drag dir out into 0 - 180 degree, otherwise angle cannot get true val
		if (dragDir.y < 0f) {
			dragDir.y *= -1;
		}

		// The velocity is negated into drag space, so that a drag along +y corresponds to ball
		// motion along -z.
		Vector2 defaultVel1 = new Vector2(-defaultVel.x, -defaultVel.z);
		dragDir = dragDir.normalized * defaultVel1.magnitude;
		
		float dragAngle = angle(dragDir);
		
		float minAngle = 90 - deltaAngle;
		float maxAngle = 90 + deltaAngle;
		
		Vector2 dirToUse = new Vector2(dragDir.x, dragDir.y);
		//out range use boundary
		if(dragAngle > maxAngle || dragAngle < minAngle)
		{
			if(dragAngle > maxAngle) {
				dirToUse = new Vector2(1, Mathf.Tan(maxAngle * Mathf.Deg2Rad));
			}
			if(dragAngle < minAngle) {
				dirToUse = new Vector2(1, Mathf.Tan(minAngle * Mathf.Deg2Rad));
			}
			dirToUse.Normalize();
			//use the allowed boundary direction
			dirToUse *= dragDir.magnitude * Mathf.Sign(dragDir.x);
		}

		// Only x and z are replaced. Vertical speed is kept as given.
		return new Vector3(-dirToUse.x, defaultVel.y, -dirToUse.y);
	}
	
	//======private function
	
	/// <summary>
	/// Scales the drag dir
	/// </summary>
	/// <returns>
	/// The drag dir.
	/// </returns>
	/// <param name='dragDir'>
	/// Drag dir.
	/// </param>
	/// <param name='angleScale'>
	/// the angle scale.
	/// </param>
	private static Vector2 scaleDragDir(Vector2 dragDir, float angleScale) {
		
		dragDir.y = Mathf.Abs(dragDir.y);
		float angle1 = angle(dragDir);
		
		float offsetAngle = angle1 - 90;
		offsetAngle *= angleScale;
		angle1 = 90 + offsetAngle; 
		
		angle1 = Mathf.Clamp(angle1, 0, 180);

		// A negative offset points right, along +x. Otherwise the sign is flipped so the vector
		// points to -x.
		if (offsetAngle < 0)  //u move to right
			dragDir.Set(1, Mathf.Tan(angle1 * Mathf.Deg2Rad));
		else
			dragDir.Set(-1, -Mathf.Tan(angle1 * Mathf.Deg2Rad));

		return dragDir;
	}
}
