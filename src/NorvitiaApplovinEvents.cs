/*
 * The AppLovin interstitial's flags, shaped like the AdMob and Chartboost ones: the ad system sets
 * CanShowInterstitial when it asks for an advert, and shows one once an advert is cached.
 */
using UnityEngine;

public class NorvitiaApplovinEvents : MonoBehaviour
{
	public static bool CachedInterstitial = false;
	public static bool CanShowInterstitial = false;

	public static void ShowInterstitial()
	{
		if (CachedInterstitial)
		{
			AppLovin.ShowInterstitial();
		}
		CachedInterstitial = false;
		CanShowInterstitial = false;
	}
}
