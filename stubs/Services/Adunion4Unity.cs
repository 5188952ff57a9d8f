// Stand-in for the Adunion4Unity ad SDK: it records and prints the ads it is asked to show, and
// reports the end of a video one frame later through the game's AdVedioCallBack, as the SDK would.
using System.Collections.Generic;
using UnityEngine;

public class Adunion4Unity : MonoBehaviour
{
	private static Adunion4Unity instance;
	public List<string> shown = new List<string>();
	private int videoEnds;

	public static Adunion4Unity Instance
	{
		get
		{
			if (!instance)
			{
				GameObject go = new GameObject("Adunion4Unity");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<Adunion4Unity>();
			}
			return instance;
		}
	}

	public void ShowVideoAd(string adId)
	{
		shown.Add("video " + adId);
		Debug.Log("ad: video " + adId);
		videoEnds++;
	}

	public void ShowFullScreenAd(string adId)
	{
		shown.Add("full screen " + adId);
		Debug.Log("ad: full screen " + adId);
	}

	void Update()
	{
		for (; videoEnds > 0; videoEnds--)
		{
			AdVedioCallBack.Instance.OnVideoEnd();
		}
	}
}
