/*
 * Carries one touch of the ball, with its kind, phase, place and velocity, as a pooled event that
 * Match hands to the teams, the ball and the handlers.
 */
using UnityEngine;

/// <summary>
/// A player's touch of the ball, sent when the swing begins, at the contact and when the swing
/// ends.
/// </summary>
public class PlayerClickBall : MatchEvent {
	public static readonly int SERVE = 0;
	public static readonly int RECEIVE = 1;
	public static readonly int SETUP = 2;
	public static readonly int SPIKE = 3;
	public static readonly int DIG = 4;
	public static readonly int BLOCK = 5;

	/// <summary>
	/// Only a CONTACT event reaches the teams and the ball, and only a SERVE contact starts the
	/// rally.
	/// </summary>
	public static readonly int BEGIN = 0;
	public static readonly int CONTACT = 1;
	public static readonly int END = 2;

	public Player clicker;
	public int clickType;
	public int phase;
	public Vector3 clickPos;
	public Vector3 clickVel;
	private bool forPartner;
	private bool isBonus;

	public bool intentForPartner() {
		return forPartner;
	}

	public void setForPartner(bool forPartner) {
		this.forPartner = forPartner;
	}

	public bool getIsBonus() {
		return isBonus;
	}

	public void setIsBonus(bool isBonus) {
		this.isBonus = isBonus;
	}

	/// <summary>
	/// Resets every field, so a touch taken again from the pool keeps nothing of the last one.
	/// </summary>
	public override void recycled() {
		base.recycled();
		clicker = null;
		clickType = 0;
		phase = 0;
		clickPos = Vector3.zero;
		clickVel = Vector3.zero;
		forPartner = false;
		isBonus = false;
	}
}
