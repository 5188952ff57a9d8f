// Stand-in for the analytics map (FlurryMap): it records the events that the game logs.
using System.Collections.Generic;
using UnityEngine;

public class FlurryMap
{
	public enum flurryState
	{
		Store_sale
	}

	public static List<string> events = new List<string>();

	public static void flurrySwitch(flurryState state, int value)
	{
		events.Add(state + " " + value);
		Debug.Log("flurry " + state + " " + value);
	}
}
