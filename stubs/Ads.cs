// Stand-ins for the ad and analytics services (AdMob, Chartboost, AppLovin, Google Analytics): no ad
// is ever cached or shown, so every request reports a failure a frame later and the game's own
// fall-backs run; events are written to standard error.
using System;
using UnityEngine;

public enum AdMobAndroidAd { smartBanner }

public enum AdMobAdPlacement { BottomCenter }

public static class AdMob
{
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;
	public static event Action interstitialReceivedAdEvent;
	public static event Action<string> interstitialFailedToReceiveAdEvent;

	/// <summary>
	/// This stub always returns false, whereas the real AdMob plugin reports true once an
	/// interstitial has loaded.
	/// </summary>
	public static bool isInterstitalReady() { return false; }
	public static void displayInterstital() { }

	internal static void NoBanner() { Engine.Post(() => failedToReceiveAdEvent?.Invoke("No fill")); }
	internal static void NoInterstitial() { Engine.Post(() => interstitialFailedToReceiveAdEvent?.Invoke("No fill")); }
}

public static class AdMobAndroid
{
	public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		Console.Error.WriteLine("ads: banner requested, none served");
		AdMob.NoBanner();
	}
	public static void hideBanner(bool shouldHide) { }
	public static void requestInterstital(string adUnitId)
	{
		Console.Error.WriteLine("ads: interstitial requested, none served");
		AdMob.NoInterstitial();
	}
}

public static class Chartboost
{
	public static event Action<string> didCacheInterstitialEvent;
	public static event Action<string, string> didFailToCacheInterstitialEvent;
	public static event Action<string, string> didFinishInterstitialEvent;
	public static event Action<string> didCacheMoreAppsEvent;
	public static event Action<string, string> didFailToCacheMoreAppsEvent;
	public static event Action<string, string> didFinishMoreAppsEvent;

	public static void init(string appId, string appSignature, string a, string b, bool c) { }
	public static void cacheInterstitial(string location)
	{
		Console.Error.WriteLine("ads: chartboost interstitial requested, none served");
		Engine.Post(() => didFailToCacheInterstitialEvent?.Invoke(location, "No fill"));
	}
	/// <summary>
	/// This stub does nothing here and never raises didFinishInterstitialEvent, whereas Chartboost
	/// shows the cached advert and reports when it is closed.
	/// </summary>
	public static void showInterstitial(string location) { }
}

public static class AppLovin
{
	public static void InitializeSdk() { }
	public static void PreloadInterstitial() { Console.Error.WriteLine("ads: applovin interstitial requested, none served"); }
	public static void ShowInterstitial() { }
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string bundleIdentifier;
	public string bundleVersion;

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Console.Error.WriteLine("analytics: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
	}
}
