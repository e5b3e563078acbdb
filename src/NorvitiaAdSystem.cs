/*
 * Decides whether interstitial and banner ads may appear and routes each interstitial request to
 * one ad network. Every public entry point first applies the same gate: no ads for the rast flag,
 * a promo code, Demo or Full registration, or no internet. A request for a full-screen ad walks
 * the comma-separated network list in OnlineOptions.interstitialsetup2, resolving "random" to a
 * random listed network. When no network is chosen, AfterFullscreenAd falls back to the banner.
 * The instance fields carry banner state and the finished-level mode between calls; Init must run
 * first so the banner init and the startup ad are attempted once.
 */
using UnityEngine;
using System;
using Norvitia;

public class NorvitiaAdSystem
{
    #region Constants

    public const string AD_INTERSTITIAL_ALL = "Startup";
    public const string AD_INTERSTITIAL_STARTUP = "Startup";
    public const string AD_INTERSTITIAL_RESUME = "Pause";
    public const string AD_INTERSTITIAL_FINISHEDPUZZLE = "LevelComplete";

    /// <summary>
    /// These lowercase names are matched against the lowercased tokens of
    /// OnlineOptions.interstitialsetup2, so the list must use these spellings.
    /// </summary>
    public const string AD_SYSTEM_ADMOB = "admob";
    public const string AD_SYSTEM_CHARTBOOST = "chartboost";
    public const string AD_SYSTEM_APPLOVIN = "applovin";
    public const string AD_SYSTEM_RANDOM = "random";

    #endregion

    #region Variables

    public DateTime					lastSessionTime = DateTime.Now;
    public DateTime					lastShownInterstitial = DateTime.Now;
    public bool						hasRunBannerInit;
    public bool						createdBannerAd;
    public bool						isShowingBannerAd;
    /// <summary>
    /// Written only on the AdMob banner path of ShowBannerAd, from its setCanShowBannerAds
    /// argument.
    /// </summary>
    public bool						canShowBannerAds;
    /// <summary>
    /// While true, the per-network Show methods only preload an interstitial and never display a
    /// cached one. It is set by PrepareFinishedLevelAd and is not cleared in this class.
    /// </summary>
    public bool						showFinishedLevelAd;
    /// <summary>
    /// Written at the top of ShowFullscreenAd even when the gate rejects the request.
    /// CallNextAdSystem passes it to Chartboost as the location.
    /// </summary>
    public string						lastAdLocation = "None";
    public string						lastAdSystem;
	
    #endregion
	
	/// <summary>
	/// Time.time at the last request that passed the gate, kept static so it is shared without an
	/// instance.
	/// </summary>
	public static float timeRequestedInterstitial = 0;
	
    #region Common
    
    /// <summary>
    /// Order matters: CreateBannerAd only records that banner init ran. The startup ad then either
    /// shows an interstitial or calls AfterFullscreenAd, which is what actually puts up the banner.
    /// </summary>
    public void Init()
    {
        CreateBannerAd();
        ShowStartupFullscreenAd();
    }
    public string GetSupportedSystems()
    {
        // Yields "admob,chartboost,applovin,random". Callers test tokens with Contains on this
        // string, so a token counts as supported when it occurs anywhere inside it.
        string result = AD_SYSTEM_ADMOB + "," +
                      AD_SYSTEM_CHARTBOOST + "," +
                      AD_SYSTEM_APPLOVIN + "," +
                      AD_SYSTEM_RANDOM;

        return result.Trim().ToLower();
    }
    /// <summary>
    /// Returns the first supported entry after current in the online list, or the first supported
    /// entry when current is null or empty. Example with list "chartboost,admob,random": empty
    /// gives "chartboost", "chartboost" gives "admob", "random" gives an empty string. A current
    /// value missing from the list also gives an empty string.
    /// </summary>
    public string GetNextAdSystem(string current)
    {
        string supported = GetSupportedSystems();
        string[] list = OnlineOptions.interstitialsetup2.Trim().ToLower().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        if (string.IsNullOrEmpty(current))
        {
            foreach (string tok in list)
            {
                if (supported.Contains(tok))
                {
                    return tok;
                }
            }
        }
        else
        {
            bool startNext = false;
            foreach (string tok in list)
            {
                if (startNext)
                {
                    if (supported.Contains(tok))
                    {
                        return tok;
                    }
                }
                else
                {
                    if (tok == current)
                    {
                        startNext = true;
                    }
                }
            }
        }

        return string.Empty;
    }
    /// <summary>
    /// Picks up to 30 random entries and returns the first one that is supported and not "random"
    /// itself. If all 30 tries fail, it returns an empty string.
    /// </summary>
    public string GetRandomAdSystem()
    {
        string supported = GetSupportedSystems();
        string[] list = OnlineOptions.interstitialsetup2.Trim().ToLower().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < 30; i++)
        {
            // Random.Range with int arguments excludes the maximum, so GetUpperBound+1 lets every
            // index from 0 to the last be drawn.
            string result = list[UnityEngine.Random.Range(0, list.GetUpperBound(0) + 1)];
            if (supported.Contains(result) && result != AD_SYSTEM_RANDOM)
            {
                return result;
            }
        }
        return string.Empty;
    }
    public void CallNextAdSystem(string current)
    {
        string nextAdSystem = GetNextAdSystem(current);
        // With no network left, the banner fallback runs instead of an interstitial.
        if (string.IsNullOrEmpty(nextAdSystem))
        {
            AfterFullscreenAd();
        }
        else
        {
            // Records the list token, so after a random pick this holds "random" and not the
            // network actually used.
            lastAdSystem = nextAdSystem;
            if (nextAdSystem == AD_SYSTEM_RANDOM)
            {
                nextAdSystem = GetRandomAdSystem();
            }

            switch (nextAdSystem)
            {
                case AD_SYSTEM_ADMOB:
                // The default shares the AdMob branch, so an empty result from GetRandomAdSystem,
                // or any name not listed, is sent to AdMob.
                default:
                    ShowFullscreenAdAdmob();
                    break;
                case AD_SYSTEM_CHARTBOOST:
                    ShowFullscreenAdChartboost(lastAdLocation);
                    break;
                case AD_SYSTEM_APPLOVIN:
                    ShowFullscreenAdApplovin();
                    break;
            }
        }
    }
    /// <summary>
    /// Queues a level-complete interstitial at most once, because showFinishedLevelAd stays true.
    /// It also requires at least 8 completed puzzles. With that flag set, the network methods only
    /// preload, and isCaching skips the three-minute gap.
    /// </summary>
    public void PrepareFinishedLevelAd()
    {
        if (Globals.savegame.rast || Globals.HasPromoCode()) return;
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo) return;
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full) return;
        if (Globals.savegame.numPuzzlesCompleted < 8) return;
        if (Application.internetReachability == NetworkReachability.NotReachable) return;

        if (showFinishedLevelAd) return;
        showFinishedLevelAd = true;
        ShowFullscreenAd(AD_INTERSTITIAL_FINISHEDPUZZLE, true);
    }

    #endregion

    #region FullScreen

    /// <summary>
    /// Shows the startup interstitial only when this is not the first launch and online option
    /// showad1 equals 1. Every other outcome runs the banner fallback so the banner still appears.
    /// </summary>
    private void ShowStartupFullscreenAd()
    {
        if (Globals.savegame.rast || Globals.HasPromoCode()) { AfterFullscreenAd(); return; }
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo) { AfterFullscreenAd(); return; }
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full) { AfterFullscreenAd(); return; }
        if (Application.internetReachability == NetworkReachability.NotReachable) { AfterFullscreenAd(); return; }

        if (!Globals.savegame.firstLaunch && OnlineOptions.showad1 == 1)
        {
            ShowFullscreenAd(AD_INTERSTITIAL_STARTUP);
        }
        else
        {
            AfterFullscreenAd();
        }
    }
    /// <summary>
    /// Puts up the banner after an interstitial attempt ends, except on the no-ads and WindowsPhone
    /// platform types. It only does so while no AdMob banner has been created, and it leaves
    /// canShowBannerAds false on that path.
    /// </summary>
    public void AfterFullscreenAd()
    {
        if (NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.IsNorvitiaNoAds &&
            NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.WindowsPhone &&
            !createdBannerAd)
        {
            ShowBannerAd(false);
        }
    }
	
    public void ShowFullscreenAd(string adLocation, bool isCaching = false)
	{
        lastAdLocation = adLocation;
        if (Globals.savegame.rast || Globals.HasPromoCode()) { AfterFullscreenAd(); return; }
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo) { AfterFullscreenAd(); return; }
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full) { AfterFullscreenAd(); return; }
        if (Application.internetReachability == NetworkReachability.NotReachable) { AfterFullscreenAd(); return; }

        if (!isCaching)
        {
            // Enforces a gap of at least three minutes between non-caching requests. Example: last
            // shown at minute 1000, now 1002 gives 2, which is less than 3, so it falls back to
            // the banner. At 1003 it passes and stores 1003.
            if (Globals.GetDateTimeNowAsMinutes() - Globals.savegame.lastShownFullscreenAd < 3)
            {
                AfterFullscreenAd();
                return;
            }
            Globals.savegame.lastShownFullscreenAd = Globals.GetDateTimeNowAsMinutes();
        }

		timeRequestedInterstitial = Time.time;
        // An empty current makes GetNextAdSystem start from the first supported network in the
        // online list.
        CallNextAdSystem(string.Empty);
        lastShownInterstitial = DateTime.Now;
    }
    /// <summary>
    /// The same pattern is used for each network. It permits showing, then displays a cached
    /// interstitial unless in finished-level mode, or requests a load when nothing is cached. A
    /// cached ad in finished-level mode is left untouched.
    /// </summary>
    public void ShowFullscreenAdApplovin()
    {
        NorvitiaApplovinEvents.CanShowInterstitial = true;
        if (NorvitiaApplovinEvents.CachedInterstitial && !showFinishedLevelAd)
        {
            NorvitiaApplovinEvents.ShowInterstitial();
        }
        else if(!NorvitiaApplovinEvents.CachedInterstitial)
        {
            AppLovin.PreloadInterstitial();
        }
    }
    public void ShowFullscreenAdAdmob()
    {
        NorvitiaAdmobEvents.CanShowInterstitial = true;
        if (NorvitiaAdmobEvents.CachedInterstitial && !showFinishedLevelAd)
        {
            NorvitiaAdmobEvents.ShowInterstitial();
        }
        else if (!NorvitiaAdmobEvents.CachedInterstitial)
        {
            LoadFullscreenAdAdmob();
        }
    }
    public void LoadFullscreenAdAdmob()
    {
        // Platform types other than these three request no AdMob interstitial here.
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
        {
            AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID_GOOGLEPLAY");
        }
        else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung)
        {
            AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID_SAMSUNG");
        }
        else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon)
        {
            AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID_AMAZON");
        }
    }

    public void ShowFullscreenAdChartboost(string adLocation)
	{
        NorvitiaChartboostEvents.CanShowInterstitial = true;
        if (NorvitiaChartboostEvents.CachedInterstitial && !showFinishedLevelAd)
        {
            NorvitiaChartboostEvents.ShowInterstitial();
        }
        else if (!NorvitiaChartboostEvents.CachedInterstitial)
        {
            Chartboost.cacheInterstitial(adLocation);
        }
    }

    #endregion

	#region Banner

	/// <summary>
	/// Passes the common gate and then only records that banner init ran. The AdMob banner itself
	/// is created lazily in ShowBannerAd.
	/// </summary>
	public void CreateBannerAd()
	{
        if (Globals.savegame.rast || Globals.HasPromoCode()) return;
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo) return;
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full) return;
        if (Application.internetReachability == NetworkReachability.NotReachable) return;

        hasRunBannerInit = true;
    }
    public void ShowBannerAd(bool setCanShowBannerAds = true, bool overrideDemoBannerLimit = false)
    {
        // Returns early while a banner is already marked as showing, so repeated calls cannot
        // stack banners. HideBannerAd resets the flag.
        if (isShowingBannerAd) return;

        if (Globals.savegame.rast || Globals.HasPromoCode()) return;
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo) return;
        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full) return;
        if (Application.internetReachability == NetworkReachability.NotReachable) return;

        // When the house banner is enabled, the AdMob path below is never reached in this call.
        if (NorvitiaPlatform.IsNorvitiaBannerEnabled())
        {
            if (Globals.adminBehavior.norvitiaBanner != null && Globals.adminBehavior.norvitiaBanner.IsReady)
            {
                Globals.adminBehavior.transNorvitiaBanner.gameObject.SetActive(true);
                isShowingBannerAd = true;
                return;
            }

            // During gameplay nothing is shown unless the caller passes overrideDemoBannerLimit.
            if (!overrideDemoBannerLimit && Globals.menuAdminBehavior != null && Globals.menuAdminBehavior.currentMenu == MenuAdminBehavior.MenuType.Gameplay) return;

            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry ||
                NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
                NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Desktop ||
				NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web ||
                NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore)
            {
                Globals.adminBehavior.goNorvitiaDemoBanner.SetActive(true);
                string bannerPrice = "$2.95";
                // The price of item "pack1" replaces the "#" placeholder in the BENEFIT 6 text.
                // Web and ChromeWebStore show the upsell header instead.
                bannerPrice = NorvitiaIapSystem.Instance.GetItemPrice("pack1");
				if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web ||
                    NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore)
                {
                    Globals.adminBehavior.textDemoBannerDescription.text = Globals.textManager.GetText("UPSELL HEADER");
                }
                else
                {
                    Globals.adminBehavior.textDemoBannerDescription.text = Globals.textManager.GetText("BENEFIT 6").Replace("#", bannerPrice);
                }
                Globals.adminBehavior.textDemoBannerDescription.Commit();
                isShowingBannerAd = true;
                return;
            }

            // On platforms outside that list, with the house banner not ready, no banner is shown
            // and isShowingBannerAd stays false.
            return;
        }
        // The AdMob banner additionally requires online option showad3 to equal 1.
        if (OnlineOptions.showad3 != 1) return;

        if (!hasRunBannerInit) CreateBannerAd();

        // The banner is created once, as a smart banner at the bottom centre, and later calls only
        // unhide it. The unit id depends on the platform, with the default id for any other type.
        if (!createdBannerAd)
        {
            string bannerUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";
            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon) bannerUnitId = "YOUR_ADMOB_BANNER_UNIT_ID_AMAZON";
            else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung) bannerUnitId = "YOUR_ADMOB_BANNER_UNIT_ID_SAMSUNG";

            AdMobAndroid.createBanner(bannerUnitId, AdMobAndroidAd.smartBanner, AdMobAdPlacement.BottomCenter);
            createdBannerAd = true;
        }
        else
        {
            AdMobAndroid.hideBanner(false);
        }

        isShowingBannerAd = true;
        canShowBannerAds = setCanShowBannerAds;
    }
    /// <summary>
    /// Hides every banner kind that ShowBannerAd can show: the house banner object, the demo banner
    /// on the same platform list, and the AdMob banner.
    /// </summary>
    public void HideBannerAd()
    {
        if (!isShowingBannerAd) return;

        Globals.adminBehavior.transNorvitiaBanner.gameObject.SetActive(false);
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Desktop ||
			NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore)
        {
            Globals.adminBehavior.goNorvitiaDemoBanner.SetActive(false);
        }

        AdMobAndroid.hideBanner(true);
        isShowingBannerAd = false;
    }
    #endregion
}
