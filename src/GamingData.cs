using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the data tables in Resources.
/// </summary>
public class GamingData {

	/// <summary>The table's rows, blank lines left out; a row's fields are split by the caller.</summary>
	public static List<string> FileCSV(string name) {
		TextAsset asset = Resources.Load(name) as TextAsset;
		List<string> rows = new List<string>();
		foreach (string line in asset.text.Split('\n')) {
			string row = line.Trim();
			if (row.Length > 0) {
				rows.Add(row);
			}
		}
		return rows;
	}
}
