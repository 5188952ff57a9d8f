using UnityEngine;

/// <summary>
/// The level chooser: it sets up its pages and shows the chosen level's energy cost.
/// </summary>
public class ChooseMenuRoot : MonoBehaviour {
	public static ChooseMenuRoot instance;
	public UILabel startEnergyNum;
	public ChooseLevel[] chooseLevels = new ChooseLevel[5];

	void Awake() {
		instance = this;
	}

	void Start() {
		foreach (ChooseLevel page in chooseLevels) {
			page.chooseLevelInit();
		}
	}
}
