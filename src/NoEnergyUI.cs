using UnityEngine;

/// <summary>
/// The dialog that says there is too little energy to play.
/// </summary>
public class NoEnergyUI : MonoBehaviour {
	public static NoEnergyUI instance;
	public GameObject dialog;

	void Awake() {
		instance = this;
	}

	public void showNoEnergyUI() {
		dialog.SetActiveRecursively(true);
	}
}
