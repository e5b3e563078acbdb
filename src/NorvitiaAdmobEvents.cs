/*
 * Bridges AdMob callbacks to the game's ad system, subscribing only while the component is
 * enabled. Static flags record whether an interstitial is cached, being shown, or may be shown
 * now. An interstitial that arrives within TIME_CHECK seconds of the request is shown when one is
 * wanted; a late arrival returns through AfterFullscreenAd instead. A failed load within the
 * window asks the ad system to try the next network, and otherwise also returns through
 * AfterFullscreenAd.
 */
using UnityEngine;
using Norvitia;

public class NorvitiaAdmobEvents : MonoBehaviour
    {
        /// <summary>
        /// Seconds after NorvitiaAdSystem.timeRequestedInterstitial within which a load or a
        /// failure is still acted on.
        /// </summary>
        public const float TIME_CHECK = 6.0f;

        public static bool ShowingInterstitial = false;
        public static bool CachedInterstitial = false;
        public static bool CanShowInterstitial = false;

        void OnEnable()
        {
            // Listen to all impression-related events
            AdMob.receivedAdEvent += receivedAdEvent;
            AdMob.failedToReceiveAdEvent += failedToReceiveAdEvent;
            AdMob.interstitialReceivedAdEvent += interstitialReceivedAdEvent;
            AdMob.interstitialFailedToReceiveAdEvent += interstitialFailedToReceiveAdEvent;
        }
        void OnDisable()
        {
            // Remove listeners
            AdMob.receivedAdEvent -= receivedAdEvent;
            AdMob.failedToReceiveAdEvent -= failedToReceiveAdEvent;
            AdMob.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
            AdMob.interstitialFailedToReceiveAdEvent -= interstitialFailedToReceiveAdEvent;
        }

        void receivedAdEvent()
        {
            Debug.Log("receivedAdEvent");
            // A banner that loads while banner ads are disabled is hidden straight away.
            if (Globals.adSystem.canShowBannerAds == false)
            {
                Globals.adSystem.HideBannerAd();
            }
        }

        void failedToReceiveAdEvent(string error)
        {
            Debug.Log("failedToReceiveAdEvent: " + error);
        }

        void interstitialReceivedAdEvent()
        {
            // For example, a request at 10.0 and a receive at 14.5 give 4.5, which is under the
            // limit, so a ready interstitial is shown.
            float checkTime = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;
            Debug.Log("interstitialReceivedAdEvent - " + checkTime);
            CachedInterstitial = true;
            // An interstitial is wanted only when CanShowInterstitial is set and
            // showFinishedLevelAd is off.
            if (Globals.adSystem.showFinishedLevelAd == false && CanShowInterstitial)
            {
                if (AdMob.isInterstitalReady() && checkTime < TIME_CHECK)
                {
                    ShowInterstitial();
                }
                else
                {
                    Globals.adSystem.AfterFullscreenAd();
                }
            }

            // Resets the request time after every receive, whether or not the ad was shown.
            NorvitiaAdSystem.timeRequestedInterstitial = 0;
        }

        void interstitialFailedToReceiveAdEvent(string error)
        {
            float checkTime = Time.time - NorvitiaAdSystem.timeRequestedInterstitial;
            Debug.Log("interstitialFailedToReceiveAdEvent, " + checkTime + ": " + error);
            CachedInterstitial = false;
            if (Globals.adSystem.showFinishedLevelAd == false && CanShowInterstitial == true)
            {
                if(checkTime < TIME_CHECK)
                {
                    // Tells CallNextAdSystem the random marker when the last system used was
                    // random, and the AdMob marker otherwise.
                    if (Globals.adSystem.lastAdSystem == NorvitiaAdSystem.AD_SYSTEM_RANDOM)
                    {
                        Globals.adSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_RANDOM);
                    }
                    else
                    {
                        Globals.adSystem.CallNextAdSystem(NorvitiaAdSystem.AD_SYSTEM_ADMOB);
                    }
                }
                else
                {
                    Globals.adSystem.AfterFullscreenAd();
                }
            }

            // Cleared on every failure, so a later successful load is cached but not shown
            // automatically.
            CanShowInterstitial = false;
        }

        public static void ShowInterstitial()
        {
            if (AdMob.isInterstitalReady())
            {
                AdMob.displayInterstital();
            }
            // The flags are updated even when no interstitial was ready to display.
            CachedInterstitial = false;
            ShowingInterstitial = true;
            CanShowInterstitial = false;
        }

        /// <summary>
        /// Clears both flags and lets the ad system resume after the fullscreen ad.
        /// </summary>
        public static void ClosedInterstitial()
        {
            ShowingInterstitial = false;
            CanShowInterstitial = false;
            Globals.adSystem.AfterFullscreenAd();
        }
}
