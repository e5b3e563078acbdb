/*
 * Connects Chartboost interstitial callbacks to the game's ad system through three static flags
 * shared with other code. CanShowInterstitial must be true for a cache result to have any effect.
 * If the result arrives within TIME_CHECK seconds of NorvitiaAdSystem.timeRequestedInterstitial,
 * the handler shows the advert or, after a failure, passes the request to the next ad system. If
 * it arrives later, the handler resumes the game through AfterFullscreenAd. ShowInterstitial, the
 * failure handler and the finish callback all clear CanShowInterstitial, so each permission leads
 * to at most one action. More-apps events are only logged.
 */
using UnityEngine;

public class NorvitiaChartboostEvents : MonoBehaviour
{
    public static bool ShowingInterstitial = false;
    public static bool CachedInterstitial = false;
    public static bool CanShowInterstitial = false;

    public const float TIME_CHECK = 6f;

    /// <summary>
    /// Handlers are attached while the component is enabled and detached in OnDisable, so a
    /// disabled object gets no callbacks and re-enabling does not add a handler twice.
    /// </summary>
    void OnEnable()
    {
        // Listen to all impression-related events
        Chartboost.didCacheInterstitialEvent += didCacheInterstitialEvent;
        Chartboost.didFailToCacheInterstitialEvent += didFailToCacheInterstitialEvent;
        Chartboost.didFinishInterstitialEvent += didFinishInterstitialEvent;

        // Listen to all impression-related events
        Chartboost.didCacheMoreAppsEvent += didCacheMoreAppsEvent;
        Chartboost.didFailToCacheMoreAppsEvent += didFailToCacheMoreAppsEvent;
        Chartboost.didFinishMoreAppsEvent += didFinishMoreAppsEvent;
    }

    void OnDisable()
    {
        // Remove event handlers
        Chartboost.didCacheInterstitialEvent -= didCacheInterstitialEvent;
        Chartboost.didFailToCacheInterstitialEvent -= didFailToCacheInterstitialEvent;
        Chartboost.didFinishInterstitialEvent -= didFinishInterstitialEvent;

        // Remove event handlers
        Chartboost.didCacheMoreAppsEvent -= didCacheMoreAppsEvent;
        Chartboost.didFailToCacheMoreAppsEvent -= didFailToCacheMoreAppsEvent;
        Chartboost.didFinishMoreAppsEvent -= didFinishMoreAppsEvent;
    }

    void didCacheInterstitialEvent(string location)
    {
        // Elapsed seconds since the request. For example, a request at 10.0 that is cached at 13.5
        // gives 3.5, which is under TIME_CHECK, so the advert is shown at once.
        float time = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;
        Debug.Log("didCacheInterstitialEvent - " + location + " - " + time);

        CachedInterstitial = true;

        // If a finished-level advert is pending or showing is not allowed, the advert only stays
        // cached for a later ShowInterstitial call.
        if (!Norvitia.Globals.adSystem.showFinishedLevelAd && CanShowInterstitial)
        {
            if (time < TIME_CHECK)
                ShowInterstitial();
            else
                Norvitia.Globals.adSystem.AfterFullscreenAd();
        }

        // After this reset, a later cache without a new request measures from time 0, so any time
        // past 6 seconds of play takes the AfterFullscreenAd branch.
        NorvitiaAdSystem.timeRequestedInterstitial = 0;

    }

    void didFailToCacheInterstitialEvent(string location, string error)
    {
        float time = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;
        Debug.Log("didFailToCacheInterstitialEvent, " + time + ": " + location + ", " + error);
        // Clearing the cached flag stops ShowInterstitial from asking Chartboost to show an advert
        // that failed to load.
        CachedInterstitial = false;

        if (!Norvitia.Globals.adSystem.showFinishedLevelAd && CanShowInterstitial)
        {
            if (time < TIME_CHECK)
            {
                // A quick failure hands the request on: "random" is passed when that was the last
                // system used, and "chartboost" otherwise.
                if (Norvitia.Globals.adSystem.lastAdSystem == NorvitiaAdSystem.AD_SYSTEM_RANDOM)
                    Norvitia.Globals.adSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_RANDOM);
                else
                    Norvitia.Globals.adSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_CHARTBOOST);
            }
            else
                Norvitia.Globals.adSystem.AfterFullscreenAd();
        }

        // Cleared on every failure, so this request ends whether or not the game acted on it.
        CanShowInterstitial = false;

    }

    /// <summary>
    /// The cached advert is consumed and the showing flag is set whether or not anything was
    /// cached, so a later show needs a fresh cache event.
    /// </summary>
    public static void ShowInterstitial()
    {
        if (CachedInterstitial)
            Chartboost.showInterstitial(Norvitia.Globals.adSystem.lastAdLocation);

        CachedInterstitial = false;
        ShowingInterstitial = true;
        CanShowInterstitial = false;
    }

    void didFinishInterstitialEvent(string location, string reason)
    {
        Debug.Log("didFinishInterstitialEvent: " + reason);
        // The flags reset and the game resumes for every finish reason.
        ShowingInterstitial = false;
        CanShowInterstitial = false;

        Norvitia.Globals.adSystem.AfterFullscreenAd();
    }

    void didCacheMoreAppsEvent(string location)
    {
        Debug.Log("didCacheMoreAppsEvent");
    }

    void didFailToCacheMoreAppsEvent(string location, string error)
    {
        Debug.Log("didFailToCacheMoreAppsEvent: " + location + ", " + error);
    }

    void didFinishMoreAppsEvent(string location, string reason)
    {
        Debug.Log("didFinishMoreAppsEvent: " + reason);
    }

}
