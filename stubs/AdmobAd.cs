// A plain stand-in for the AdMob plugin (AdmobAd and AdmobAdAgent): no real ad is fetched; a
// placeholder interstitial is "loaded" and "shown", and the agent's events are raised as the plugin would.
using System;
using UnityEngine;

public class AdmobAd
{
	static AdmobAd instance;
	bool loaded;

	public static AdmobAd Instance() => instance ??= new AdmobAd();

	public void LoadInterstitialAd(bool isHidden)
	{
		loaded = true;
		Debug.Log("AdMob: interstitial loaded");
		AdmobAdAgent.Loaded();
	}

	public void ShowInterstitialAd()
	{
		if (loaded)
		{
			loaded = false;
			Debug.Log("AdMob: interstitial shown");
			AdmobAdAgent.Shown();
		}
	}
}

public static class AdmobAdAgent
{
#pragma warning disable CS0067 // events that this stand-in never raises
	public static event Action OnReceiveAd, OnPresentScreen, OnDismissScreen, OnLeaveApplication, OnLeaveApplicationInterstitial, OnAdShown, OnAdHidden;
	public static event Action<string> OnFailedToReceiveAd, OnFailedToReceiveAdInterstitial;
#pragma warning restore CS0067
	public static event Action OnReceiveAdInterstitial, OnPresentScreenInterstitial, OnDismissScreenInterstitial;

	internal static void Loaded() => OnReceiveAdInterstitial?.Invoke();

	internal static void Shown()
	{
		OnPresentScreenInterstitial?.Invoke();
		OnDismissScreenInterstitial?.Invoke();
	}

	// The first call keeps go across scene loads; a later call destroys its go at once.
	public static void RetainGameObject(ref bool found, GameObject go)
	{
		if (found)
		{
			UnityEngine.Object.DestroyImmediate(go);
		}
		else
		{
			found = true;
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
	}
}
