using UnityEngine;

/// <summary>
/// Base of the scene's match parts; finds the scene's Match when it wakes.
/// </summary>
public class MatchBehavior : MonoBehaviour {

	protected Match match;

	protected virtual void Awake() {
		match = Object.FindObjectOfType(typeof(Match)) as Match;
	}

	public Match getMatch() {
		return match;
	}
}
