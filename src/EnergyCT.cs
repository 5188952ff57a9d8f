using UnityEngine;

/// <summary>
/// The energy that playing a level costs, kept in PlayerPrefs.
/// </summary>
public class EnergyCT {
	public static readonly float START_ENERGY_NUM = 30f;
	private static readonly string ENERGY_KEY = "EnergyNum";
	private static float energyNum = -1;

	public static float getEnergyNum() {
		return PlayerPrefs.GetFloat(ENERGY_KEY, START_ENERGY_NUM);
	}

	/// <summary>Takes the cost when there is enough energy; saveEnergyNum keeps what is left.</summary>
	public static bool useEnergy(float cost) {
		energyNum = getEnergyNum();
		if (energyNum < cost) {
			return false;
		}
		energyNum -= cost;
		return true;
	}

	public static void saveEnergyNum() {
		PlayerPrefs.SetFloat(ENERGY_KEY, energyNum);
	}
}
