/*
 * Coordinates startup and the app lifecycle. Awake publishes this object and its message boxes
 * into Globals and builds the shared managers. The save is loaded before the text, ads,
 * notifications and news message that read it. Start fades in, then DelayedStartup saves, logs and
 * either resumes an interrupted puzzle or opens the main menu. Interruption state lives in
 * savegame.resumeGameMode: pause and quit write -1, 100000 for a daily challenge, or a SudokuType
 * value, and StartOrResumeGame reads and resets it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using System;
using Norvitia;

public class AdminBehavior : NorvitiaMonoBehaviour
{

	/// <summary>
	/// Chooses what DelayedCoroutine waits for before running its action.
	/// </summary>
	public enum DelayedActionType
	{
		Seconds,		
		EndOfFrame,
		OneFrame
	}
	
	public tk2dCamera tkCamera;
	public Camera GameCamera;
	public MessageBoxBehaviour the_messageBoxBehavior;
	public PopupMessageBehaviour popupMessageBehavior;
	public GameObject SceneObject;
	public tk2dSpriteCollectionData spriteCollectionMain;
	public tk2dTiledSprite spriteFadeFromBlack;
	public Transform transNorvitiaInterstitial;
	public Transform transNorvitiaBanner;
	public NorvitiaAdInterstitial norvitiaInterstitial;
	public NorvitiaAdBanner norvitiaBanner;
	public GameObject goNorvitiaDemoBanner;
	public tk2dTextMesh textDemoBannerDescription;
	public GoogleAnalyticsV3 googleAnalytics;
		
	public Transform prefabPlatformGooglePlay;
	public Transform prefabPlatformIOS;
	public Transform prefabPlatformDesktop;
	public Transform prefabPlatformBlackberry;
	public Transform prefabPlatformNook;
	public Transform prefabPlatformMac;
	public Transform prefabPlatformAmazon;
	public Transform prefabPlatformSamsung;
	public Transform prefabPlatformWindowsPhone;
	public Transform prefabLoadAdmin;
	
	public bool isConnectedToServer
	{
		set;
		get;
	}
		
	void Awake ()
	{		
		Globals.adminBehavior = this;
		Globals.messageBoxBehavior = the_messageBoxBehavior;
		Globals.popupMessageBehavior = popupMessageBehavior;
		Globals.norvitiaPlatform = new NorvitiaPlatform();					
		Globals.norvitiaPlatform.SetGameResolutionScale (this.tkCamera.camera, this.tkCamera);		
		
		Globals.dailyManager = new DailyManager();
		
		if (googleAnalytics != null) {
			googleAnalytics.bundleIdentifier = Globals.GetBundleIdentifier();
			googleAnalytics.bundleVersion = Globals.VERSION;
		}
				
		Globals.saveManager = new NorvitiaSaveManager();
		// The local save loads first; a scheduled cloud load then runs once, and its flag is
		// cleared so it does not repeat.
		Globals.saveManager.Load(false);
		if (Globals.ScheduledCloudLoad) {
			Globals.saveManager.Load(true);
			Globals.ScheduledCloudLoad = false;
		}
		Globals.languageManager = new LanguageManager();
		Globals.textManager = new TextManager();
		Globals.textManager.Refresh();
		NorvitiaIapSystem.Instance.UpdatePurchasedItems();
		NorvitiaNetwork.Instance.CheckFeed();		
	
		Globals.adSystem = new NorvitiaAdSystem();
		Globals.adSystem.Init();
		// These run after the save and text managers exist because they read savegame fields and
		// localized text; firstLaunch is still true here on a first launch.
		ProcessNotifications();
		ProcessNewsMessage();
	}
	
	void Start () 
	{				
		// DelayedStartup clears firstLaunch one frame later, so the group is assigned once.
		if (Globals.savegame.firstLaunch) {
			Globals.savegame.SetUserGroup();
		}
		
		this.spriteFadeFromBlack.color = Color.black;
		this.spriteFadeFromBlack.gameObject.SetActive (true);
		// The overlay starts opaque and fades to transparent over 1.5 seconds after a 0.25 second
		// delay, then is deactivated.
		Go.to (this.spriteFadeFromBlack, 1.5f, new GoTweenConfig().setDelay(0.25f).colorProp ("color", new Color(0,0,0,0)).onComplete(a =>
		{ 
			this.spriteFadeFromBlack.gameObject.SetActive (false);
		}));
		
		StartCoroutine(DelayedStartup());		//do this to show fading animation or load "fake" level...
		
		return;		
	}
	
	IEnumerator DelayedStartup()
	{
		yield return null;		//we need this otherwise the object might not be completely instantiated (ex: aad in iOS)		
		// firstLaunch is cleared and saved at once, so the next start is not treated as the first
		// even if this one ends early.
		Globals.savegame.firstLaunch = false;				
		Globals.goalBehavior.Init ();
		Globals.saveManager.Save(false);
		
		LogDayManager();
		LogUserGroup();
		
		StartOrResumeGame();
	}
	
	void StartOrResumeGame()
	{
		try {	
			// Values below -1 skip straight to the main menu; 100000 means a daily challenge, and
			// other values are cast to SudokuType.
			if (Globals.savegame.resumeGameMode >= -1) {
				bool validGame = false;
				if (Globals.savegame.resumeGameMode == 100000) {
					// A mode resumes only if its saved puzzle string passes kTools.IsValidString
					// with 10; otherwise the mode is reset to -1 and the main menu opens.
					if (kTools.IsValidString(Globals.savegame.currentDailyGame, 10)) {
						validGame = true;
						Globals.gameBehavior.puzzleSetup.isDailyChallenge = true;
					}
				} else {
					PuzzleSetup.SudokuType t = (PuzzleSetup.SudokuType)Globals.savegame.resumeGameMode;	
					if (t == PuzzleSetup.SudokuType.Sudoku9x9 && kTools.IsValidString (Globals.savegame.currentClassicGame, 10)) {
						validGame = true;
					}
					if (t == PuzzleSetup.SudokuType.Sudoku6x6 && kTools.IsValidString (Globals.savegame.current6x6Game, 10)) {
						validGame = true;
					}
					if (t == PuzzleSetup.SudokuType.Wordoku && kTools.IsValidString (Globals.savegame.currentWordokuGame, 10)) {
						validGame = true;
					}
					if (t == PuzzleSetup.SudokuType.Killer && kTools.IsValidString (Globals.savegame.currentKillerGame, 10)) {
						validGame = true;
					}
				}
				if (validGame) {
					if (!Globals.gameBehavior.puzzleSetup.isDailyChallenge) {
						Globals.savegame.currentPlayedMode = Globals.savegame.resumeGameMode;
						Globals.gameBehavior.puzzleSetup.sudokuType = (PuzzleSetup.SudokuType)Globals.savegame.currentPlayedMode;
					}
					// With zero seconds the loading still runs on a later frame, outside this
					// call.
					StartCoroutine(Globals.adminBehavior.DelayedCoroutine(delegate 
					{						
						Globals.gameBehavior.LoadGameplay();									//we need to always reload game to ensure random items are available
						Globals.menuAdminBehavior.StartTransition (MenuAdminBehavior.MenuType.None, MenuAdminBehavior.MenuType.Gameplay, 0, false);	//then start the game properly		
					}, DelayedActionType.Seconds, 0));	//needed to activate generator		
					// The mode is cleared after scheduling, so a later launch resumes only if
					// pause or quit records a mode again.
					Globals.savegame.resumeGameMode = -1;							//reset game play mode when game is closed
					return;
				} else {
					Globals.savegame.resumeGameMode = -1;
				}
			}		
		} catch (Exception e)
		{
			if (NorvitiaExceptionHandler.Instance != null)
				NorvitiaExceptionHandler.Instance.CrashLog("Crashed on startup-resume game" , e.ToString());
		}
		StartCoroutine(Globals.adminBehavior.DelayedCoroutine(delegate { 		
			Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.None, MenuAdminBehavior.MenuType.Main, 0, true); 		
		}, DelayedActionType.Seconds, 0));
	}
	
	void LogUserGroup()
	{
		// The group goes to Google Analytics as the event value and to Unity Analytics as a string
		// parameter.
		AnalyticsLogEventWithParameters("User group startup","Group", Globals.savegame.userGroup);		
		
		Dictionary<string,object> parameters = new Dictionary<string,object>();
		parameters.Add("Group" , Globals.savegame.userGroup.ToString());
		Globals.adminBehavior.UnityAnalyticsLogEventWithParameters("User Group Startup", parameters);		
	}
	
	public NorvitiaPlatformMonobehaviour SpawnPlatformBehavior()
	{
		// This yields null for an unhandled platform type, and also when the prefab lacks the
		// expected component.
		switch (NorvitiaPlatform.platformType)
		{
			case NorvitiaPlatform.PlatformType.iOS:
				return (Instantiate(prefabPlatformIOS) as Transform).GetComponent<PlatformIOSBehavior>();			
			case NorvitiaPlatform.PlatformType.GooglePlay:
				return (Instantiate(prefabPlatformGooglePlay) as Transform).GetComponent<PlatformGooglePlayBehavior>();
			case NorvitiaPlatform.PlatformType.Desktop:
				return (Instantiate(prefabPlatformDesktop) as Transform).GetComponent<PlatformDesktopBehavior>();
			case NorvitiaPlatform.PlatformType.Amazon:
				return (Instantiate(prefabPlatformAmazon) as Transform).GetComponent<PlatformAmazonBehavior>();
			case NorvitiaPlatform.PlatformType.Blackberry:
				return (Instantiate(prefabPlatformBlackberry) as Transform).GetComponent<PlatformBlackberryBehavior>();
			case NorvitiaPlatform.PlatformType.Samsung:
				return (Instantiate (prefabPlatformSamsung) as Transform).GetComponent<PlatformSamsungBehavior>();
			case NorvitiaPlatform.PlatformType.Nook:
				return (Instantiate (prefabPlatformNook) as Transform).GetComponent<PlatformNookBehavior>();
			case NorvitiaPlatform.PlatformType.MacAppStore:
				return (Instantiate (prefabPlatformMac) as Transform).GetComponent<PlatformMacAppStoreBehavior>();
			case NorvitiaPlatform.PlatformType.WindowsPhone:
				return (Instantiate (prefabPlatformWindowsPhone) as Transform).GetComponent<PlatformWindowsPhoneBehavior>();
			default:
				return null;
		}	
	}
		
	void ButtonNorvitiaDemoBanner()
	{			
		Globals.menuAdminBehavior.StartTransition (MenuAdminBehavior.MenuType.Upgrade,0);
	}		
	
	void ProcessNotifications()
	{				
		EtceteraAndroid.checkForNotifications();
		
		// Times outside 10:00–22:59 become 11:00 today before days are added, while offsets are
		// measured from the real time. For example, at 23:30 the 7-day offset is 6 days 11.5
		// hours, firing at 11:00 a week later.
		DateTime now = DateTime.Now;		
		DateTime start = now;
		if (now.Hour < 10 || now.Hour > 22) now = new DateTime(DateTime.Now.Year,DateTime.Now.Month, DateTime.Now.Day, 11, 0, 0, DateTime.Now.Kind);
		
		TimeSpan offset7 = now.AddDays(7).Subtract (start);
		TimeSpan offset10 = now.AddDays (10).Subtract (start);
		TimeSpan offset14 = now.AddDays (14).Subtract (start);
		
		// Earlier reminders are cancelled by stored id and then all others, so each launch
		// replaces them with the three below. The returned ids are saved for the next launch to
		// cancel.
		if (Globals.savegame.androidWeeklyNotificationId != -1) EtceteraAndroid.cancelNotification (Globals.savegame.androidWeeklyNotificationId);		
		if (Globals.savegame.androidWeeklyNotificationId10 != -1) EtceteraAndroid.cancelNotification(Globals.savegame.androidWeeklyNotificationId10);
		if (Globals.savegame.androidWeeklyNotificationId14 != -1) EtceteraAndroid.cancelNotification(Globals.savegame.androidWeeklyNotificationId14);
		EtceteraAndroid.cancelAllNotifications ();
		
		// The # in the localized text becomes the game name.
		string msg = Globals.textManager.GetText("notification weekly", string.Empty).Replace("#", Globals.GAMENAME);
		Globals.savegame.androidWeeklyNotificationId = EtceteraAndroid.scheduleNotification(
			(long)offset7.TotalSeconds, Globals.GAMENAME, msg ,   msg, "notification weekly", -1);
		
		Globals.savegame.androidWeeklyNotificationId10 = EtceteraAndroid.scheduleNotification(
				(long)offset10.TotalSeconds, Globals.GAMENAME, msg ,   msg, "notification weekly", -1);
			
		Globals.savegame.androidWeeklyNotificationId14 = EtceteraAndroid.scheduleNotification(
				(long)offset14.TotalSeconds, Globals.GAMENAME, msg ,   msg, "notification weekly", -1);
	}
		
	void ProcessNewsMessage()
	{		
		// The message is skipped on a first launch or once UPDATE_VERSION was shown. Full and free
		// registrations get different text.
		if (NorvitiaPlatform.HasUpdateMessage() && !Globals.savegame.firstLaunch  && Globals.savegame.shownUpdateMessage != Globals.UPDATE_VERSION) 
		{
			string update_message = NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full ?
                                    Globals.UPDATE_MESSAGE :
                                    Globals.UPDATE_MESSAGE_FREE;
			if (kTools.IsValidString(update_message, 5))		//only show valid messages
				Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, update_message, Globals.textManager.GetText("OK",string.Empty),string.Empty,null,null,false);					
		}				
			// The version is recorded even when nothing was shown, so a first launch also marks it
			// as seen.
			Globals.savegame.shownUpdateMessage = Globals.UPDATE_VERSION;
	}
	
	void UpdateKeys ()
	{
		// Escape is checked first, so if both keys are released in one frame only the back action
		// runs.
		if (Input.GetKeyUp (KeyCode.Escape))

		{									
			Globals.menuAdminBehavior.BackButtonPressed ();
		}else
		if(Input.GetKeyUp(KeyCode.Menu))
		{			
			Globals.menuAdminBehavior.MenuButtonPressed();
		}
		
	}	
	public void StartFlurry()
	{		
	}
	
	public void AnalyticsLogEvent (string name)
	{		
		AnalyticsLogEventWithParameters("Event", name,0);
		
		Dictionary<string,object> parameters = new Dictionary<string,object>();
		parameters.Add("Event" , name);
		this.UnityAnalyticsLogEventWithParameters("Event",parameters);		
	}
	
	public void AnalyticsLogEventWithParameters (string action, string label, int val = 0)
	{		
		if (googleAnalytics != null)
			googleAnalytics.LogEvent (action.Replace("/","->").Replace("\\","->"), label, val.ToString(),0);
	}
	
	public void UnityAnalyticsLogEventWithParameters(string eventName, Dictionary<string,object> eventParameters)
	{		
		UnityEngine.Cloud.Analytics.AnalyticsResult r;		
		r = UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent(eventName, eventParameters);		
		
		if (r != UnityEngine.Cloud.Analytics.AnalyticsResult.Ok)
			Globals.Log( "Unity Analytics Failed: " + r);				
	}
					
	public void UnlockPurchase()
	{		
		// The flag is saved and PlayerPrefs flushed before the UI is updated.
		NorvitiaNetwork.Instance.SetAdCheckUsage(0);
		Globals.savegame.rast = true;
		Globals.saveManager.Save(false);				
		PlayerPrefs.Save ();		
		Globals.adSystem.HideBannerAd();		
		Globals.menuMain.SetUpgradeButton();
	}			
		
	void Update ()
	{
		UpdateKeys ();			
		UpdateRegistration ();
		UpdateWindowResolution();
	}
	
	public void UpdateWindowResolution()
	{		
	}
	
	public void UpdateRegistration()
	{		
		// The demo timer does not tick while the Upgrade menu is showing.
		if (Globals.menuAdminBehavior.currentMenu != MenuAdminBehavior.MenuType.Upgrade) {
			if (Globals.demoTimer != null)
			{
				Globals.demoTimer.Update();							
				if (Globals.demoTimer.state == KTimer.State.Finished)	
				{
					// Nulling the timer makes expiry handling run once, and the expired state is
					// saved before the nag opens.
					Globals.demoTimer = null;
					Globals.savegame.hasExpired = true;													
					Globals.savegame.demoTimeLeft = 0f;																			
					Globals.saveManager.Save(true);					
					ShowNag(true);
				}
			}
		}
	}	
	
	public void ShowNag(bool isExiting)
	{
		Globals.menuUpgrade.isNag = true;		
		Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Upgrade, 0f);		
	}
	
	void OnOnlineOptionsReturn(bool success)
	{				
		// Equal versions also force the upgrade: at 42 and 42 the box shows, and its OK button
		// quits.
		if (OnlineOptions.forceUpdateVersion >= Globals.VERSIONCODE)
			Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("MUST UPGRADE GAME",string.Empty),Globals.textManager.GetText("OK",string.Empty),string.Empty, OnMustUpgradeGameOK, null, false);		
	}
	
	void OnMustUpgradeGameOK(MessageBoxBehaviour.MSGBOX_RESULT result)
	{			
		Application.Quit();
	}			
		
	void LogDayManager()
	{
	}
	
	void OnApplicationQuit()
	{		
		// Only when a savegame exists is an unfinished puzzle on the gameplay screen saved with
		// its mode; any other state records -1.
		if (Globals.savegame.hasSavegame)
		{
			if (Globals.menuAdminBehavior.currentMenu == MenuAdminBehavior.MenuType.Gameplay && !Globals.gameBehavior.puzzleIsWon)
			{
				Globals.gameBehavior.SaveGameplay();							
				if (Globals.gameBehavior.puzzleSetup.isDailyChallenge)
					Globals.savegame.resumeGameMode = 100000;
				else
					Globals.savegame.resumeGameMode = (int)Globals.gameBehavior.puzzleSetup.sudokuType;
			}else
			{
				Globals.savegame.resumeGameMode = -1;
			}
			Globals.saveManager.Save(false);					
		}	
	}

	public void QuitApplication()
	{		
	}
	
	void OnApplicationPause(bool becamePaused)
	{
		
		// On resume, if at least 5 minutes passed since the stored pause time and showad2 is 1, a
		// resume interstitial is shown. For example, paused at 10:00 and resumed at 10:06 gives 6
		// minutes.
		if (!becamePaused) {
			if (NorvitiaAdmobEvents.ShowingInterstitial) NorvitiaAdmobEvents.ClosedInterstitial ();
			if (Globals.adSystem != null) {
				TimeSpan s = DateTime.Now.Subtract (Globals.adSystem.lastSessionTime);
				if (s.TotalMinutes >= 5 && OnlineOptions.showad2 == 1) Globals.adSystem.ShowFullscreenAd (NorvitiaAdSystem.AD_INTERSTITIAL_RESUME,false);
			}
			NorvitiaNetwork.Instance.CheckFeed();							
		} else
		if (becamePaused) {
			// Pausing saves resume state as quit does, without the hasSavegame check, and stamps
			// the time the next resume measures against.
			isConnectedToServer = false;
			
			if (Globals.menuAdminBehavior.currentMenu == MenuAdminBehavior.MenuType.Gameplay && !Globals.gameBehavior.puzzleIsWon) {
				Globals.gameBehavior.SaveGameplay ();
				if (Globals.gameBehavior.puzzleSetup.isDailyChallenge)
					Globals.savegame.resumeGameMode = 100000;
				else
					Globals.savegame.resumeGameMode = (int)Globals.gameBehavior.puzzleSetup.sudokuType;
			} else {
				Globals.savegame.resumeGameMode = -1;
			}
			Globals.saveManager.Save (false);
			
			if (Globals.adSystem != null)
				Globals.adSystem.lastSessionTime = DateTime.Now;
			
		}
	}
	
	public IEnumerator DelayedCoroutine(Action theAction, DelayedActionType theType, float seconds = 0f)
	{		
		// Every branch yields before the action, so even zero seconds defers it. A null action
		// just ends after the wait.
		switch (theType)
		{
			case DelayedActionType.Seconds: yield return (new WaitForSeconds(seconds));break;
			case DelayedActionType.OneFrame:yield return 0;break;
			case DelayedActionType.EndOfFrame:yield return (new WaitForEndOfFrame());break;
		}
		
		if (theAction != null) 
			theAction();
	}
}
