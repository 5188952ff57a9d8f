// Stand-in for the native platform bridge (Platform): billing, the feature banner, toasts and the
// small full-screen ad. Billing always answers unpaid and grants nothing.
using System.Collections.Generic;
using UnityEngine;

public static class Platform
{
	public static List<int> billingsAsked = new List<int>();
	public static bool featureViewShown;
	public static string lastToast;
	public static int fullScreenSmallShown;

	public static void Billing(int productIndex)
	{
		billingsAsked.Add(productIndex);
		Debug.Log("billing " + productIndex + ": not paid");
	}

	public static void ShowFeatureView() { featureViewShown = true; }
	public static void HideFeatureView() { featureViewShown = false; }

	public static void ToastLong(string text)
	{
		lastToast = text;
		Debug.Log("toast: " + text);
	}

	public static bool IsFullScreenSmallReady() { return true; }
	public static bool IsFullScreenSmallShowing() { return false; }
	public static void ShowFullScreenSmall() { fullScreenSmallShown++; }
}
