using UnityEngine;

/// <summary>
/// Position vel sim. 
/// the class can calcu ball's position and velocity
/// </summary>
public class PosVelSim
{
	private Vector3 pos = new Vector3();
	private Vector3 vel = new Vector3();

	private float time;

	Player player;

	public PosVelSim(Player player)
	{
		this.player = player;
	}

	public Player getPlayer()
	{
		return player;
	}

	public void reset(Vector3 pos, Vector3 vel)
	{
		reset(pos, vel, 0);
	}

	public void reset(Vector3 pos, Vector3 vel, float initTime)
	{
		this.pos = pos;
		this.vel = vel;
		this.time = initTime;
	}

	/// <summary>
	/// The average of the old and new vertical speed gives the exact drop under constant ACCEL. x
	/// and z move in straight lines.
	/// </summary>
	public void pushTime(float duration) {
		
		float oldVelY = vel.y;
		float newVelY = oldVelY + Consts.ACCEL * duration;
		float moveY = (newVelY + oldVelY) / 2 * duration;

		pos.x += vel.x * duration;
		pos.y += moveY;
		pos.z += vel.z * duration;

		vel.y = newVelY;
		
		time += duration;
	}

	/// <summary>
	/// push ball until to special position
	/// </summary>
	/// <param name="z"></param>
	public void pushZ(float z)
	{
		float off = z - pos.z;

		//if slower or oppositie, return none value or zero value
		if (off * vel.z <= 0)
		{
			return;
		}
		float duration = (off) / vel.z;
		pushTime(duration);
	}

	/// <summary>
	/// push ball until to special x position
	/// </summary>
	public void pushX(float x)
	{
		float off = x - pos.x;

		//if reverse or non change, return none value or zero value
		if (off * vel.x <= 0)
		{
			return;
		}
		float duration = off / vel.x;
		pushTime(duration);
	}

	//thie method use to force ball in special y
	public bool setY(float y)
	{
		return setY(y, true);
	}

	/// <summary>
	/// return false, mean not find the velocity to hit
	/// </summary>
	/// <param name="y"></param>
	/// <param name="needMaxTimeStamp"></param>
	public bool setY(float y, bool needMaxTimeStamp)
	{
		float Vy = vel.y;
		float Py = pos.y;
		float Sy = y;
		float G = Consts.ACCEL;

		float Sg = Sy - Py;
		float a = G;
		float b = 2 * Vy;
		float c = -2 * Sg;
		//calcu timestamp use formula《Sg = Vg * t + 1/2 * G * t^2, Sg = Sy - Py, Vg = Vy1 - Vy》

		float underSqrt = b * b - 4 * a * c;
		if (underSqrt < 0)
		{
			//use abandon hit position calcu /not find hit position
			return false;
		}

		float timeStamp = 0;
		if (needMaxTimeStamp)
		{
			// With ACCEL negative, this root is the later crossing, when the ball is falling
			// through y.
			timeStamp = (b + Mathf.Sqrt(underSqrt)) / (-2 * a);
		}
		else
		{
			timeStamp = (b - Mathf.Sqrt(underSqrt)) / (-2 * a);
		}

		pushTime(timeStamp);
		return true;
	}

	public float getTime()
	{
		return time;
	}

	public Vector3 getPos()
	{
		return pos;
	}

	public Vector3 getVel()
	{
		return vel;
	}
}
