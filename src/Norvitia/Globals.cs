/*
 * A static hub shared across the game. It holds fixed identity and layout constants, references
 * that scene components fill in so they can find each other, a few flags, and small helpers for
 * bundle IDs, paths, mouse position and date numbers. Every component reference starts null and
 * can be used only after its owner has assigned it; for example, GoalBehavior sets goalBehavior in
 * its Awake.
 */
using System;
using UnityEngine;
using Prime31;
namespace Norvitia
{
public static class Globals 
{
	public const int VERSIONCODE = 17;
	public const string VERSION = "2.1.7";
	public const string MAGICVALUE = "58";	
	public const string GAMEID = "sudokuepic2";
	public const string ANDROIDID = "com.norvitia.android.sudokuepic2";
	public const string IOSID = "com.norvitia.ios.sudokuepic";
	public const string BLACKBERRYID = "com.norvitia.blackberry.sudokuepic2";
	public const string MACID = "com.norvitia.mac.sudokuepic";
	public const string MACAPPSTORECATEGORY = "public.app-category.board-games";
	public const string MACAPPSTOREMINOSVERSION = "10.7";
	public const string OSXMINOSVERSION = "10.6";
	public const string GAMENAME = "Sudoku Epic";
	public const string COMPANY = "Norvitia Games";
	public const string BUYLINK = "http://www.norvitia.com/sudokuepic/";
	public const string UPDATE_MESSAGE = "^cFF0FNew in this version:^cFFFF\n\n- Option: Select cell first input.\n- Option: Update manual notes.\n- Feature: Auto fill notes once.\n- And more, enjoy!";
	public const string UPDATE_MESSAGE_FREE = "^cFF0FNew in this version:^cFFFF\n\n- Option: Select cell first input.\n- Option: Update manual notes.\n- Feature: Auto fill notes once.\n- And more, enjoy!";
	public const string UPDATE_VERSION = "b";
	public const float StandardHeight = 960;
	public const float StandardWidth = 640;
	public const string TK2DSYSTEM_1X = "1x";
	public const string TK2DSYSTEM_2X = "2x";
	
	public const string SCENE_MAIN = "Scene Main";
	public const string SCENE_LOADER = "Scene Load";
	
	public static AdminBehavior adminBehavior;
	public static GameBehavior gameBehavior;
	public static MessageBoxBehaviour messageBoxBehavior;
	public static PopupMessageBehaviour popupMessageBehavior;
	public static MenuAdminBehavior menuAdminBehavior;
	public static LoadAdminBehavior loadAdminBehavior;
	public static NorvitiaAdSystem adSystem;
	public static NorvitiaSaveManager saveManager;
	public static GoalBehavior goalBehavior;
	public static DailyManager dailyManager;
	public static Vector3 POSITION_COMPLETELY_HIDDEN = new Vector3(-5000,-5000,0);
	public static int UNITY_LAYER_GUI = 8;
	public static bool gamePaused = false;
	private static int _uniqueGameObjectID = 0;
	/// <summary>
	/// Every read returns a new suffix and advances the counter, first " (0)" and then " (1)", so
	/// even a read made just to inspect the value uses up a number.
	/// </summary>
	public static string uniqueGameObjectID
	{
		get
		{
			return " (" + _uniqueGameObjectID++ + ")";
		}
	}
 	
	public static MenuMain menuMain;
	public static MenuGameplay menuGameplay;
	public static MenuSettings menuSettings;
	public static MenuSelectMode menuSelectMode;
	public static MenuSelectPack menuSelectPack;
	public static MenuSelectLevel menuSelectLevel;
	public static MenuHelpSelectMode menuHelpSelectMode;
	public static MenuHelpGameplay menuHelpGameplay;
	public static MenuGoals menuGoals;
	public static MenuConnect menuConnect;
	public static MenuCredits menuCredits;
	public static MenuUpgrade menuUpgrade;
	
	public static TextManager textManager;
	public static LanguageManager languageManager;
	
	/// <summary>
	/// Created at class load, so a savegame exists before any component registers.
	/// </summary>
	public static Savegame savegame = new Savegame();
	public static NorvitiaPlatform norvitiaPlatform = null;
	
	public static bool HasRunInit = false;
	public static bool ScheduledCloudLoad = false;
	
	public static KTimer demoTimer = null;
	
	public static void Log(System.Object obj)
	{
	}
	
	/// <summary>
	/// Desktop and any unlisted platform share the default branch. Some platforms append a suffix
	/// to the prefix, while others replace the whole string with a fixed ID constant.
	/// </summary>
	public static string GetBundleIdentifier()
	{ 
		string platformID = "com.norvitia.";
		switch(NorvitiaPlatform.platformType)
		{
				case NorvitiaPlatform.PlatformType.Desktop:
				default:													platformID += "pc.sudokuepic2";						break;
				case NorvitiaPlatform.PlatformType.iOS:					platformID = Norvitia.Globals.IOSID;						break; 
				case NorvitiaPlatform.PlatformType.GooglePlay:
				case NorvitiaPlatform.PlatformType.Amazon:				
				case NorvitiaPlatform.PlatformType.Nook:
				case NorvitiaPlatform.PlatformType.Samsung:				platformID = Norvitia.Globals.ANDROIDID;					break;
				case NorvitiaPlatform.PlatformType.ChromeWebStore:
				case NorvitiaPlatform.PlatformType.Web:					platformID += "web.sudokuepic2";					break;
				case NorvitiaPlatform.PlatformType.Kongregate:				platformID += "web.sudokuepic2";					break;
				case NorvitiaPlatform.PlatformType.Facebook:				platformID += "web.sudokuepic2";					break;
				case NorvitiaPlatform.PlatformType.WindowsStore:			platformID += "windowsstore.sudokuepic2";			break;
				case NorvitiaPlatform.PlatformType.WindowsPhone:			platformID += "windowsphone.sudokuepic2";			break;
				case NorvitiaPlatform.PlatformType.Blackberry:				platformID = Norvitia.Globals.BLACKBERRYID;				break;
				case NorvitiaPlatform.PlatformType.MacAppStore:			platformID = Norvitia.Globals.MACID;						break;
		}
				
		return platformID;
	}
	
	public static string ExtractWwwFilename(string www)
	{
		// Splits on both slash kinds and drops empty pieces, so "dir/sub\file.txt" gives
		// "file.txt" and "dir/" gives "dir". Input that is empty or only slashes gives an empty
		// string, and a null argument throws inside Split.
		string[] splittedWWW = www.Split(new string[]{@"\",@"/"}, StringSplitOptions.RemoveEmptyEntries);
		
		if (splittedWWW == null || splittedWWW != null && splittedWWW.Length == 0)
			return string.Empty;
		
		// GetUpperBound(0) is the last index, so the final path segment is returned.
		return splittedWWW[splittedWWW.GetUpperBound(0)];
	}
	
	public static Vector3 GetMousePosition(float customZ)
	{
		// customZ becomes the depth from the camera; adminBehavior and its camera must already be
		// assigned.
		return adminBehavior.tkCamera.camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,customZ));
	}
	
	public static bool ShowAds()
	{
		return false;	
	}
	
	public static int GetTodaysDateAsInt()
	{
		// Packs the local date as yyyymmdd, so month and day never overlap digits and a later day
		// always gives a larger integer.
		return
			(DateTime.Now.Year*10000) +
			(DateTime.Now.Month*100) +
			DateTime.Now.Day;
	}
	
	public static float GetDateTimeNowAsMinutes()
	{
		DateTime start = new DateTime(2014,1,1);
		DateTime now = DateTime.Now;
		TimeSpan diff = now - start;
		// Whole and fractional minutes from a fixed local start point to now; the fraction carries
		// seconds.
		return (float)(diff.TotalMinutes); 
	}
	
	public static bool HasPromoCode()
	{
		return Globals.savegame.promoCode == "appoftheday";
	}
}
}
