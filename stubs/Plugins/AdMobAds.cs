// Stand-in for the game's AdMob wrapper and the ad service behind it: a video is always available and finishes at once.
using System;
using UnityEngine;

public class AdMobAds : MonoBehaviour
{
	public static bool AreWeInChina()
	{
		return false;
	}

	public bool IsVideoAvailable()
	{
		return true;
	}

	// The callback gets 0 for a finished video (the caller treats any other value as a failure).
	public void ShowVideo(Action<int> callback)
	{
		callback(0);
	}

	public void LoadVideoAd(bool reload, bool rewarded)
	{
	}
}
