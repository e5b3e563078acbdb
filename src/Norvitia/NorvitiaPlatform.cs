/*
 * Holds per-store settings and feature switches for the game, chosen by the static platformType.
 * The constructor spawns the platform behaviour, runs the store-specific setup for that type,
 * classifies the screen from the camera's pixel size and then hands itself to the in-app purchase
 * singleton, so the admin behaviour and its camera must exist first. The static predicates answer
 * which features each store gets, while registrationType and the save game's rast flag decide
 * between ads and premium content. SetGameResolutionScale later turns the screen class into a
 * camera scale.
 */
namespace Norvitia
{
	#region using directives

	using System;
	using UnityEngine;

	#endregion

	public class NorvitiaPlatform 
	{
		
		public const string LEADERBOARDS_ID 				= "grp.se.stars";

		// platform definitions
		public enum PlatformType
		{
			iOS,
			GooglePlay,
			Amazon,
			Samsung,
			Nook,
			Desktop,
			MacAppStore,
			Kongregate,
			ChromeWebStore,
			Blackberry,
			WindowsStore,
			WindowsPhone,
			Web,
			CasualPortal,
			Facebook,
			IsNorvitiaNoAds,
			None = 100
		}

		// registration type definition
		public enum RegistrationType
		{
			Free, // 0 levels
			Demo, // 10 levels...
			Full, // for iPhone, the upgraded version (pack 1, etc)
			Trial, // for iPad (certain levels enabled, etc)
			None = 100
		}

		public enum ScreenVariation
		{
			Normal, 
			iPad, 
			iPadRetina,
			LessThan2_3
		}

		// this is the default, we need to check what it actually is when the scene is loaded
		public static PlatformType platformType = PlatformType.GooglePlay;
		public const float FREE_AD_VERSION = 0.8f;
		public bool allowTwitter = false;
		private bool allowChangeOfFramerate = false;

		/// <summary>
		/// Layout size the game was made for; the scale for unmatched screens divides the device
		/// height by the height here.
		/// </summary>
		public float OriginalScreenWidth = 640f;
		public float OriginalScreenHeight = 960f;
		public static RegistrationType ____regType = RegistrationType.Free;

		public static RegistrationType registrationType {get {return ____regType;}}
		public ScreenVariation screenVariation {get; private set;}

		/// <summary>
		/// The screen values read the camera on each call rather than caching it.
		/// </summary>
		public float ScreenWidth {
			get {
				return Globals.adminBehavior.tkCamera.camera.pixelWidth;
			}
		}

		public float ScreenHeight {
			get {
				return Globals.adminBehavior.tkCamera.camera.pixelHeight;
			}
		}

		public float ScreenExtendsWidth {
			get {
				return Globals.adminBehavior.tkCamera.ScreenExtents.width;
			}
		}

		public float ScreenExtendsHeight {
			get {
				return Globals.adminBehavior.tkCamera.ScreenExtents.height;
			}
		}

		public float AdHeight									= 100.0f;
		private int lastSubmittedStars 							= 0;

		/// <summary>
		/// Level and pack limits for free and premium play; SetDemoLevels lowers the free range to
		/// 10 levels in 1 pack.
		/// </summary>
		public int highestFreeLevel								= 900;
		public int highestFreePack								= 9;
		public int highestPremiumLevel							= 1800;
		public int highestPremiumPack							= 18;
			
		public void SetHigherFramerate() {
			if (allowChangeOfFramerate) {
				// A vSyncCount of 1 waits for every vertical blank and 2 for every second one,
				// halving the frame rate; nothing changes while allowChangeOfFramerate is false.
				QualitySettings.vSyncCount = 1;
			}
		}

		public void SetLowerFramerate() {
			if (allowChangeOfFramerate) {
				QualitySettings.vSyncCount = 2;
			}
		}

		/// <summary>
		/// Banners show only for Free registration while the save game's rast flag is false.
		/// </summary>
		public bool IsShowingBannerAd() {
			if (registrationType == RegistrationType.Free) {
				if (Globals.savegame.rast == false) {
					return true;
				}
			}
			return false;
		}

		public NorvitiaPlatformMonobehaviour platformBehavior;

		public NorvitiaPlatform ()
		{
			platformBehavior = Globals.adminBehavior.SpawnPlatformBehavior();
				
			// Types without a case here get no store-specific setup.
			switch (platformType)
			{
			 		
				case PlatformType.iOS:
					InitIOS();
					break;
				
				case PlatformType.GooglePlay:
					InitGooglePlay();
					break;

				case PlatformType.Amazon:
					InitAmazon();
					break;
				
				case PlatformType.Samsung:
					InitSamsung();
					break;
					
				case PlatformType.MacAppStore:
					InitMacAppStore();
					break;

				case PlatformType.Blackberry:
					InitBlackberry();
					break;
					
				case PlatformType.Desktop:
					InitDesktop();
					break;
					
			}	

			SetScreenVariation();

			NorvitiaIapSystem.Instance.Setup(this);
		}

		private void InitIOS() {
		}

		private void InitBlackberry() {
		}

		private void InitDesktop() {
		}
		
		private void SetDemoLevels() {
			highestFreeLevel = 10;
			highestFreePack = 1;
			highestPremiumLevel = 1800;
			highestPremiumPack = 18;
		}

		private void InitMacAppStore() {
		}

		private void InitGooglePlay() {

			Chartboost.init("CHARTBOOST_APP_ID_GOOGLEPLAY", "CHARTBOOST_APP_SIGNATURE_GOOGLEPLAY", string.Empty, string.Empty, true);

			allowTwitter = true;

			AppLovin.InitializeSdk();

		}

		private void InitAmazon() {
			Chartboost.init("CHARTBOOST_APP_ID_AMAZON", "CHARTBOOST_APP_SIGNATURE_AMAZON", string.Empty, string.Empty, true);
			
			allowTwitter = true;

			AppLovin.InitializeSdk();

		}

		private void InitSamsung() {
			Chartboost.init("CHARTBOOST_APP_ID_GOOGLEPLAY", "CHARTBOOST_APP_SIGNATURE_GOOGLEPLAY", string.Empty, string.Empty, true);
			allowTwitter = true;
		}
		
		private void InitWindowsPhone() {
		}
		
		public void InitGameCenterIOS() {
		}

		private void InitGameCenterOSX() {
		}

		/// <summary>
		/// The ratio is scaled by 100 and truncated, so only ratios from 0.75 up to just below 0.76
		/// count as 3:4. Example: 768x1024 gives 75 and becomes iPad, 1536x2048 iPadRetina, and
		/// 600x800 the fallback class; 640x960 gives 66, its ratio 0.667 is not above 0.7, so it is
		/// Normal.
		/// </summary>
		private void SetScreenVariation() {
			// Calc ratio

			int ratioDevice = (int)(ScreenWidth/ScreenHeight*100f);
			int ratiotoMatch = 75;
			
			if (ratioDevice == ratiotoMatch) {
				// it's a tablet of some kind
				if (ScreenWidth == 1536.0f) {
					screenVariation = ScreenVariation.iPadRetina;
				} else if (ScreenWidth == 768.0f) {
					screenVariation = ScreenVariation.iPad;				
				} else {
					// but it's not a known resolution...
					screenVariation = ScreenVariation.LessThan2_3;				
				}
			} else {
				float ratio = ScreenWidth / ScreenHeight;

				// A screen wider than 0.7, such as 800x1000 at 0.8, takes the class that scales by
				// height; narrower ones stay Normal.
				if (ratio > 0.7f) {
					screenVariation = ScreenVariation.LessThan2_3;
				} else {
					screenVariation = ScreenVariation.Normal;				
				}
			}
		}

		/// <summary>
		/// Only the first resolution override is changed, so the camera must have at least one. For
		/// the height-scaled class, a 1200-pixel-high screen with the 960 design height gives a
		/// scale of 1.25.
		/// </summary>
		public void SetGameResolutionScale(Camera theCamera, tk2dCamera thetk2dCamera) {
			if (Globals.norvitiaPlatform.screenVariation == ScreenVariation.iPad) {
				thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.PixelPerfect;
			}
			else if (Globals.norvitiaPlatform.screenVariation == ScreenVariation.iPadRetina) {
				thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.None;
				thetk2dCamera.resolutionOverride[0].scale = 2f;
			}
			else if (Globals.norvitiaPlatform.screenVariation == ScreenVariation.LessThan2_3) {
				thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.None;
				thetk2dCamera.resolutionOverride[0].scale = Globals.norvitiaPlatform.ScreenHeight / Globals.norvitiaPlatform.OriginalScreenHeight;
			}
			else {
				thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitWidth;
			}
		}

		public void ReportAchievement(Goal theGoal) {
			if (theGoal.obtained == false) {
				Globals.adminBehavior.AnalyticsLogEvent ("Got Achievement - " + theGoal.gameservicesID);
			}
		}
		
		/// <summary>
		/// Skips the report when the score equals the last one sent; the starting value 0 means a
		/// score of 0 is never reported.
		/// </summary>
		public void ReportTotalStarsToGameservice() {
			int starsToReport = Globals.savegame.score;
			
			if (starsToReport == lastSubmittedStars) {
				return; // already submitted
			}
			lastSubmittedStars = starsToReport;
			
			Globals.goalBehavior.ReportGoalsToGameservice();
		}

		/// <summary>
		/// Plain substring tests on the operating-system string Unity reports, so a string in
		/// another format returns false.
		/// </summary>
		public static bool HasBelowMountainLion() {
			string os = SystemInfo.operatingSystem;

			return os.Contains("Mac OS X 10.4") || os.Contains("Mac OS X 10.5") || os.Contains("Mac OS X 10.6") || os.Contains("Mac OS X 10.7");
		}

		public static bool HasBelowLion() {
			string os = SystemInfo.operatingSystem;

			return os.Contains("Mac OS X 10.4") || os.Contains("Mac OS X 10.5") || os.Contains("Mac OS X 10.6");
		}

		public static bool HasBelowIos5() {
			string os = SystemInfo.operatingSystem;

			// The first pattern keeps its dot so that a two-digit major version beginning with 1
			// does not match.
			return os.Contains("iPhone OS 1.") || os.Contains("iPhone OS 2") || os.Contains("iPhone OS 3") || os.Contains("iPhone OS 4");
		}

		public static bool HasBelowIos6() {
			string os = SystemInfo.operatingSystem;

			return os.Contains("iPhone OS 1.") || os.Contains("iPhone OS 2") || os.Contains("iPhone OS 3") || os.Contains("iPhone OS 4") || os.Contains("iPhone OS 5");
		}

		public static bool IsPortalBuild() {
			return false;
		}

		public static bool IsDesktopBuild() {
			// Desktop-style behaviour covers the casual portal type as well as Desktop.
			return platformType == PlatformType.Desktop || platformType == PlatformType.CasualPortal;
		}
		
		/// <summary>
		/// Each predicate here is a fixed list of store types; a type not listed answers false.
		/// </summary>
		public static bool IsNorvitiaBannerEnabled() {
			return platformType == PlatformType.Blackberry
			       || platformType == PlatformType.Nook
			       || platformType == PlatformType.WindowsPhone
			       || platformType == PlatformType.WindowsStore
			       || platformType == PlatformType.MacAppStore
			       || platformType == PlatformType.Desktop
			       || platformType == PlatformType.Web
			       || platformType == PlatformType.ChromeWebStore;
		}

		public static bool IsRateBuild() {
			return platformType == PlatformType.GooglePlay
			       || platformType == PlatformType.Amazon
			       || platformType == PlatformType.ChromeWebStore
			       || platformType == PlatformType.iOS // Device
			       || platformType == PlatformType.MacAppStore
			       || platformType == PlatformType.WindowsPhone
			       || platformType == PlatformType.WindowsStore
			       || platformType == PlatformType.Samsung
			       || platformType == PlatformType.Blackberry;
		}
		
		public static bool HasUpdateMessage() {
			return platformType == PlatformType.Amazon
			|| platformType == PlatformType.Blackberry
			|| platformType == PlatformType.GooglePlay
			|| platformType == PlatformType.iOS // Device
			|| platformType == PlatformType.MacAppStore
			|| platformType == PlatformType.Samsung
			|| platformType == PlatformType.WindowsPhone
			|| platformType == PlatformType.WindowsStore;
		}
					
		public static bool HasNorvitiaFeed() {
			return platformType == PlatformType.Amazon
			|| platformType == PlatformType.Blackberry
			|| platformType == PlatformType.GooglePlay
			|| platformType == PlatformType.Samsung
			|| platformType == PlatformType.iOS // Device
			|| platformType == PlatformType.MacAppStore
			|| platformType == PlatformType.WindowsPhone;
		}
		
		public static bool HasNorvitiaCode() {
			return platformType == PlatformType.Amazon
			|| platformType == PlatformType.Blackberry
			|| platformType == PlatformType.GooglePlay
			|| platformType == PlatformType.Samsung
			|| platformType == PlatformType.iOS // Device
			|| platformType == PlatformType.MacAppStore
			|| platformType == PlatformType.WindowsPhone
			|| platformType == PlatformType.WindowsStore;
		}

		public static bool IsTrialMode() {
			return registrationType == RegistrationType.Trial;
		}

		public bool IsPremiumVersion() {
			// Premium when the registration is Full or the save game's rast flag is set, so the
			// flag unlocks premium on any store.
			return registrationType == RegistrationType.Full || Globals.savegame.rast == true;
		}
		
		// Saving files

		public string PersistentPath { get {
				return Application.persistentDataPath + "/";			
		}}
		
		public string ReadFile(string filename) {
			// Resources.Load takes a path under a Resources folder without the file extension; a
			// missing or non-text asset gives empty text and a log entry.
			TextAsset theFile = Resources.Load(filename) as TextAsset;
			if (theFile == null || theFile.text == null) {
				Globals.Log("ReadFile Resources version, null returned: " + filename);
				return string.Empty;
			}
			return theFile.text;
		}

		public void WriteFile(string filename, string contents) {
		}
	}
}
