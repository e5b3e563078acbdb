/*
 * Holds the player's saved settings, progress counters and per-level completion bitsets as public
 * fields, and copies them to and from NorvitiaSave under keys that start with "s.". _Save writes
 * every field, refreshing the demo time and the user group first, and then lets
 * Globals.goalBehavior save its own keys. _Load reads them all back, forwarding checkIcloud to
 * most reads and joining local and cloud bitset strings through SpecialMergeLocalAndCloudStars.
 * After loading, FixBitStores sets any missing completion bits from the per-puzzle times that
 * SavePuzzleTime stores, for up to five successful runs. The class reads and writes shared state
 * on Globals: savegame, demoTimer, goalBehavior and norvitiaPlatform.
 */
using System;

namespace Norvitia
{
	// Class for handling all data we want to keep after exit.
	public class Savegame {

        /// <summary>
        /// Value that LoadPuzzleTime returns when no time is stored for a puzzle; FixBitStoreStep2
        /// treats any other value as a completed puzzle, so a real stored time must never equal it.
        /// </summary>
        public const int TIME_NOT_COMPLETED = 999999;
		/// <summary>
		/// A new object starts at CurrentSaveVersion, which is a const, so the order of these two
		/// declarations does not matter; _Load replaces the value with the stored one, or 0 if the
		/// key is missing.
		/// </summary>
		public int saveVersion = CurrentSaveVersion;
		public const int CurrentSaveVersion = 1;
		/// <summary>
		/// Saved and loaded under "s.CurrentPlayerDID" and "s.CurrentPlayerDID2"; _Load reads both
		/// without the checkIcloud flag and falls back to 0, not to the -1 set here.
		/// </summary>
		public int CurrentPlayerDID = -1;
		public int CurrentPlayerDID2 = -1;
		public bool hasSavegame          = false;
		/// <summary>
		/// Prefix handed to Globals.goalBehavior.Save, so the goal data gets its own key namespace
		/// next to the "s." keys written below.
		/// </summary>
		public const string GoalSaveStringPrefix = "s.goals.";
		
		// part 1: direct saves
		public int score = 0;
		public bool rast = false;
		public string currentClassicGame = "0";
		public string current6x6Game = "0";
		public string currentWordokuGame = "0";
		public string currentKillerGame = "0";
		public string currentDailyGame = "0";
        /// <summary>
        /// Stored under "s.dayOfCurrentDailyGame"; -1 is the value until it is set and the default
        /// that _Load uses when no key exists.
        /// </summary>
        public int dayOfCurrentDailyGame = -1;
		public bool highlightCompleteSet = false;
		public bool highlightInvalidNumbers = false;
		public bool highlightDoubleNumbers = true;
		public bool showTime = true;
		public bool firstLaunch = true;
		public bool firstCloudSync = true;
		public bool rateShow = true;
		public bool showRemainingSum = false;
		public bool fillNotesStart = false;
		public bool inputMethod = false;
		public bool updateNotes = false;
		public bool markNumberButton = false;
		public int rateAskCount = 0;
		/// <summary>
		/// Date fields hold whatever Globals.GetTodaysDateAsInt produces; on a load with no stored
		/// install date, _Load fills in today's value.
		/// </summary>
		public int installDate = -1;
		public int lastPlayedDate = -1;
		public int langId = -1;
		public string registrationKey = String.Empty;
		/// <summary>
		/// Seconds of demo time left; _Save recomputes it from Globals.demoTimer when that timer
		/// exists, and _Load falls back to 3600 when nothing is stored.
		/// </summary>
		public float demoTimeLeft = 3600; // default demo time
		public int numPuzzlesCompleted = 0;
		public int daysPlayed = 0;
		/// <summary>
		/// 0 means no group is assigned yet; _Save calls SetUserGroup in that case, which picks a
		/// value from 1 to 6.
		/// </summary>
		public int userGroup;
		public int androidWeeklyNotificationId = -1;
		public int androidWeeklyNotificationId10 = -1;
		public int androidWeeklyNotificationId14 = -1;
		public int androidDailyNotificationId = -1;
		
		public bool hasExpired = false;
		public string promoCode = String.Empty;
		public bool hasShownHelp9x9 = false;
		public bool hasShownHelp6x6 = false;
		public bool hasShownHelpWordoku = false;
		public bool hasShownHelpKiller = false;
		public bool hasShownLevelSelectHelp = false;
		public int colorSchemeGameplay = 0;
		/// <summary>
		/// Has no initializer, so it stays null until _Load sets it; a missing key loads as
		/// Globals.UPDATE_VERSION.
		/// </summary>
		public string shownUpdateMessage;
		public int resumeGameMode = -1;
		public int currentPlayedDifficulty = 1;
		/// <summary>
		/// The field name and the storage key differ: it is written and read as "s.dailyStreak", so
		/// renaming the key would lose existing values.
		/// </summary>
		public int old_dailyStreak = 0;
		/// <summary>
		/// Counts successful FixBitStores runs; _Load runs the fix only while this is below 5, and
		/// the count is persisted only by the next _Save.
		/// </summary>
		public int hasRunBitstoreFix = 0;
		/// <summary>
		/// Written with SetFloat and read with GetFloat; unlike most fields, its load ignores
		/// checkIcloud.
		/// </summary>
		public float lastShownFullscreenAd = 0.0f;
		
		public bool hasVisitedShareScreen = false;
		public bool hasClickedShareFacebook = false;
		public bool hasClickedShareWebsite = false;
		public bool hasClickedShareNewsletter = false;
		public bool hasClickedShareMoreGames = false;
		public int currentPlayedMode = 0;
		public int currentPlayedLevelClassicEasiest = 0;
		public int currentPlayedLevelClassicEasier = 0;
		public int currentPlayedLevelClassicMedium = 0;
		public int currentPlayedLevelClassicHarder = 0;
		public int currentPlayedLevelClassicHardest = 0;
		public int currentPlayedLevelMiniEasiest = 0;
		public int currentPlayedLevelMiniMedium = 0;
		public int currentPlayedLevelMiniHardest = 0;
		public int currentPlayedLevelWordokuEasiest = 0;
		public int currentPlayedLevelWordokuMedium = 0;
		public int currentPlayedLevelWordokuHardest = 0;
		public int currentPlayedLevelKillerEasiest = 0;
		public int currentPlayedLevelKillerMedium = 0;
		public int currentPlayedLevelKillerHardest = 0;

		// part 2: bitstore saves
		public BitStore bit9x9VeryEasy1 = new BitStore(1000);
		/// <summary>
		/// Each BitStore in this block and the ones that follow has 1000 bits, indexed as
		/// packIndex*100 + level by FixBitStoreStep2, so one store covers ten packs of 100 levels
		/// for one game type and difficulty.
		/// </summary>
		public BitStore bit9x9Easy1 = new BitStore(1000);
		public BitStore bit9x9Medium1 = new BitStore(1000);
		public BitStore bit9x9Hard1 = new BitStore(1000);
		public BitStore bit9x9VeryHard1 = new BitStore(1000);
		public BitStore bit6x6Easy1 = new BitStore(1000);
		public BitStore bit6x6Medium1 = new BitStore(1000);
		public BitStore bit6x6Hard1 = new BitStore(1000);
		public BitStore bitWordEasy1 = new BitStore(1000);
		public BitStore bitWordMedium1 = new BitStore(1000);
		public BitStore bitWordHard1 = new BitStore(1000);
		public BitStore bitKillerEasy1 = new BitStore(1000);
		public BitStore bitKillerMedium1 = new BitStore(1000);
		public BitStore bitKillerHard1 = new BitStore(1000);

		/// <summary>
		/// Second set of stores; FixBitStoreStep2 sets a bit here whenever it sets the matching bit
		/// in the first set, and each store is saved and loaded under its own key ending in "2".
		/// </summary>
		public BitStore bit9x9VeryEasy2 = new BitStore(1000);
		public BitStore bit9x9Easy2 = new BitStore(1000);
		public BitStore bit9x9Medium2 = new BitStore(1000);
		public BitStore bit9x9Hard2 = new BitStore(1000);
		public BitStore bit9x9VeryHard2 = new BitStore(1000);
		public BitStore bit6x6Easy2 = new BitStore(1000);
		public BitStore bit6x6Medium2 = new BitStore(1000);
		public BitStore bit6x6Hard2 = new BitStore(1000);
		public BitStore bitWordEasy2 = new BitStore(1000);
		public BitStore bitWordMedium2 = new BitStore(1000);
		public BitStore bitWordHard2 = new BitStore(1000);
		public BitStore bitKillerEasy2 = new BitStore(1000);
		public BitStore bitKillerMedium2 = new BitStore(1000);
		public BitStore bitKillerHard2 = new BitStore(1000);
		
		/// <summary>
		/// "_P" stores hold the premium pack range, from highestFreePack up to highestPremiumPack,
		/// and are filled by the packSet 1 calls in FixBitStores; each is saved under the matching
		/// key with an "_P" suffix.
		/// </summary>
		public BitStore bit9x9VeryEasy1_P = new BitStore(1000);
		public BitStore bit9x9Easy1_P = new BitStore(1000);
		public BitStore bit9x9Medium1_P = new BitStore(1000);
		public BitStore bit9x9Hard1_P = new BitStore(1000);
		public BitStore bit9x9VeryHard1_P = new BitStore(1000);
		public BitStore bit6x6Easy1_P = new BitStore(1000);
		public BitStore bit6x6Medium1_P = new BitStore(1000);
		public BitStore bit6x6Hard1_P = new BitStore(1000);
		public BitStore bitWordEasy1_P = new BitStore(1000);
		public BitStore bitWordMedium1_P = new BitStore(1000);
		public BitStore bitWordHard1_P = new BitStore(1000);
		public BitStore bitKillerEasy1_P = new BitStore(1000);
		public BitStore bitKillerMedium1_P = new BitStore(1000);
		public BitStore bitKillerHard1_P = new BitStore(1000);

		public BitStore bit9x9VeryEasy2_P = new BitStore(1000);
		public BitStore bit9x9Easy2_P = new BitStore(1000);
		public BitStore bit9x9Medium2_P = new BitStore(1000);
		public BitStore bit9x9Hard2_P = new BitStore(1000);
		public BitStore bit9x9VeryHard2_P = new BitStore(1000);
		public BitStore bit6x6Easy2_P = new BitStore(1000);
		public BitStore bit6x6Medium2_P = new BitStore(1000);
		public BitStore bit6x6Hard2_P = new BitStore(1000);
		public BitStore bitWordEasy2_P = new BitStore(1000);
		public BitStore bitWordMedium2_P = new BitStore(1000);
		public BitStore bitWordHard2_P = new BitStore(1000);
		public BitStore bitKillerEasy2_P = new BitStore(1000);
		public BitStore bitKillerMedium2_P = new BitStore(1000);
		public BitStore bitKillerHard2_P = new BitStore(1000);


		/// <summary>
		/// Writes every persisted field to NorvitiaSave, in three groups: plain values, BitStore
		/// strings, and then the goal data. The demo time and user group are refreshed first, so
		/// the values written are current. The third argument to each Set call is true for most
		/// keys and false for some, such as the current game strings and help flags; keep each
		/// key's value when adding or moving lines. hasSavegame is set only after every write has
		/// run.
		/// </summary>
		public void _Save()
		{
			// Remaining demo time is the phase length minus the seconds already on the clock; for
			// example, 3600 and 600 store 3000. With no timer, the value from the last load is
			// written unchanged.
			if (Globals.demoTimer != null) {
				demoTimeLeft = ((float)Globals.demoTimer.GetCurrentPhaseLength()) - Globals.demoTimer.GetClockSeconds();
			}
			// The check and the assignment both use the Globals.savegame instance, while the
			// SetInt for "s.userGroup" below writes this.userGroup; the two are the same value
			// only when this object is Globals.savegame.
			if (Globals.savegame.userGroup == 0) {
				SetUserGroup();
			}

			// SAVE DIRECT
			NorvitiaSave.SetBool("s.hasSavegame", true, true);
			// The "s.hasSavegame" key has just been written as true, whatever the field holds, so
			// any later load sees that a save exists.
			NorvitiaSave.SetBool("s.firstCloudSync", this.firstCloudSync, true);
			NorvitiaSave.SetInt("s.langId", this.langId, true);
			NorvitiaSave.SetInt("s.saveVersion", this.saveVersion, true);
			NorvitiaSave.SetInt("s.CurrentPlayerDID", this.CurrentPlayerDID, true);
			NorvitiaSave.SetInt("s.CurrentPlayerDID2", this.CurrentPlayerDID2, true);
			NorvitiaSave.SetInt("s.score", this.score, true);
			NorvitiaSave.SetInt("s.rateAskCount", this.rateAskCount, true);
			// The current mode, resume mode, daily-game day and fix counter are written with false
			// as the third argument, unlike most of the integers around them.
			NorvitiaSave.SetInt("s.currentPlayedMode", this.currentPlayedMode, false);
			NorvitiaSave.SetInt("s.resumeGameMode", this.resumeGameMode, false);
			NorvitiaSave.SetInt("s.currentPlayedDifficulty", this.currentPlayedDifficulty, true);
			NorvitiaSave.SetInt("s.numPuzzlesCompleted", this.numPuzzlesCompleted, true);
			NorvitiaSave.SetInt("s.daysPlayed", this.daysPlayed, true);
			NorvitiaSave.SetInt("s.colorSchemeGameplay", this.colorSchemeGameplay, true);
			NorvitiaSave.SetInt("s.userGroup", this.userGroup, true);
			NorvitiaSave.SetInt("s.installDate", this.installDate, true);
			NorvitiaSave.SetInt("s.lastPlayedDate", this.lastPlayedDate, true);
			NorvitiaSave.SetInt("s.dayOfCurrentDailyGame", this.dayOfCurrentDailyGame, false);
			// Writes the old_dailyStreak field under the shorter "s.dailyStreak" key that _Load
			// reads.
			NorvitiaSave.SetInt("s.dailyStreak", this.old_dailyStreak, true);
			NorvitiaSave.SetFloat("s.lastShownFullscreenAd", this.lastShownFullscreenAd, false);
			NorvitiaSave.SetInt("s.currentPlayedLevelClassicEasiest", this.currentPlayedLevelClassicEasiest, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelClassicEasier", this.currentPlayedLevelClassicEasier, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelClassicMedium", this.currentPlayedLevelClassicMedium, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelClassicHarder", this.currentPlayedLevelClassicHarder, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelClassicHardest", this.currentPlayedLevelClassicHardest, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelMiniEasiest", this.currentPlayedLevelMiniEasiest, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelMiniMedium", this.currentPlayedLevelMiniMedium, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelMiniHardest", this.currentPlayedLevelMiniHardest, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelWordokuEasiest", this.currentPlayedLevelWordokuEasiest, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelWordokuMedium", this.currentPlayedLevelWordokuMedium, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelWordokuHardest", this.currentPlayedLevelWordokuHardest, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelKillerEasiest", this.currentPlayedLevelKillerEasiest, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelKillerMedium", this.currentPlayedLevelKillerMedium, true);
			NorvitiaSave.SetInt("s.currentPlayedLevelKillerHardest", this.currentPlayedLevelKillerHardest, true);
			NorvitiaSave.SetInt("s.androidWeeklyNotificationId", this.androidWeeklyNotificationId, true);
			NorvitiaSave.SetInt("s.androidWeeklyNotificationId10", this.androidWeeklyNotificationId10, true);
			NorvitiaSave.SetInt("s.androidWeeklyNotificationId14", this.androidWeeklyNotificationId14, true);
			NorvitiaSave.SetInt("s.androidDailyNotificationId", this.androidDailyNotificationId, true);
			NorvitiaSave.SetInt("s.hasRunBitstoreFix", this.hasRunBitstoreFix, false);

			NorvitiaSave.SetBool("s.highlightCompleteSet", this.highlightCompleteSet, true);
			NorvitiaSave.SetBool("s.highlightInvalidNumbers", this.highlightInvalidNumbers, true);
			NorvitiaSave.SetBool("s.highlightDoubleNumbers", this.highlightDoubleNumbers, true);
			NorvitiaSave.SetBool("s.showTime", this.showTime, true);
			NorvitiaSave.SetBool("s.firstLaunch", this.firstLaunch, true);
			NorvitiaSave.SetBool("s.showRemainingSum", this.showRemainingSum, true);
			NorvitiaSave.SetBool("s.fillNotesStart", this.fillNotesStart, true);
			NorvitiaSave.SetBool("s.hasExpired", this.hasExpired, true);
			NorvitiaSave.SetBool("s.rateShow", this.rateShow, true);
			NorvitiaSave.SetBool("s.rast", this.rast, true);
			NorvitiaSave.SetBool("s.hasShownHelp9x9", this.hasShownHelp9x9, false);
			NorvitiaSave.SetBool("s.hasShownHelp6x6", this.hasShownHelp6x6, false);
			NorvitiaSave.SetBool("s.hasShownHelpWordoku", this.hasShownHelpWordoku, false);
			NorvitiaSave.SetBool("s.hasShownHelpKiller", this.hasShownHelpKiller, false);
			NorvitiaSave.SetBool("s.hasShownLevelSelectHelp", this.hasShownLevelSelectHelp, false);
			NorvitiaSave.SetBool("s.inputMethod", this.inputMethod, true);
			NorvitiaSave.SetBool("s.updateNotes", this.updateNotes, true);
			NorvitiaSave.SetBool("s.markNumberButton", this.markNumberButton, true);
			NorvitiaSave.SetBool("s.hasVisitedShareScreen", this.hasVisitedShareScreen, true);
			NorvitiaSave.SetBool("s.hasClickedShareFacebook", this.hasClickedShareFacebook, true);
			NorvitiaSave.SetBool("s.hasClickedShareWebsite", this.hasClickedShareWebsite, true);
			NorvitiaSave.SetBool("s.hasClickedShareNewsletter", this.hasClickedShareNewsletter, true);
			NorvitiaSave.SetBool("s.hasClickedShareMoreGames", this.hasClickedShareMoreGames, true);
            NorvitiaSave.SetFloat("s.demoTimeLeft", this.demoTimeLeft, true);			
			
			// shownUpdateMessage can be null here if _Load has not run on this object.
			NorvitiaSave.SetString("s.shownUpdateMessage", this.shownUpdateMessage, true);			
			NorvitiaSave.SetString("s.registrationKey", this.registrationKey, true);
			NorvitiaSave.SetString("s.promoCode", this.promoCode, true);
			NorvitiaSave.SetString("s.currentClassicGame", this.currentClassicGame, false);
			NorvitiaSave.SetString("s.current6x6Game", this.current6x6Game, false);
			NorvitiaSave.SetString("s.currentWordokuGame", this.currentWordokuGame, false);
			NorvitiaSave.SetString("s.currentKillerGame", this.currentKillerGame, false);
			NorvitiaSave.SetString("s.currentDailyGame", this.currentDailyGame, false);

            // SAVE BINARY -----------------------------------------------------------------
			NorvitiaSave.SetString("s.bits.9VE1", this.bit9x9VeryEasy1.GetSaveString(), true);
			// Each BitStore is written as the string that GetSaveString returns, under a short
			// key; the key names must stay exactly in step with the ones _Load reads, or progress
			// will load as empty.
			NorvitiaSave.SetString("s.bits.9E1", this.bit9x9Easy1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9M1", this.bit9x9Medium1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9H1", this.bit9x9Hard1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9VH1", this.bit9x9VeryHard1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6E1", this.bit6x6Easy1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6M1", this.bit6x6Medium1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6H1", this.bit6x6Hard1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WE1", this.bitWordEasy1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WM1", this.bitWordMedium1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WH1", this.bitWordHard1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KE1", this.bitKillerEasy1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KM1", this.bitKillerMedium1.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KH1", this.bitKillerHard1.GetSaveString(), true);

			NorvitiaSave.SetString("s.bits.9VE2", this.bit9x9VeryEasy2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9E2", this.bit9x9Easy2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9M2", this.bit9x9Medium2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9H2", this.bit9x9Hard2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9VH2", this.bit9x9VeryHard2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6E2", this.bit6x6Easy2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6M2", this.bit6x6Medium2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6H2", this.bit6x6Hard2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WE2", this.bitWordEasy2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WM2", this.bitWordMedium2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WH2", this.bitWordHard2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KE2", this.bitKillerEasy2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KM2", this.bitKillerMedium2.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KH2", this.bitKillerHard2.GetSaveString(), true);
			
			NorvitiaSave.SetString("s.bits.9VE1_P", this.bit9x9VeryEasy1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9E1_P", this.bit9x9Easy1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9M1_P", this.bit9x9Medium1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9H1_P", this.bit9x9Hard1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9VH1_P", this.bit9x9VeryHard1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6E1_P", this.bit6x6Easy1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6M1_P", this.bit6x6Medium1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6H1_P", this.bit6x6Hard1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WE1_P", this.bitWordEasy1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WM1_P", this.bitWordMedium1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WH1_P", this.bitWordHard1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KE1_P", this.bitKillerEasy1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KM1_P", this.bitKillerMedium1_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KH1_P", this.bitKillerHard1_P.GetSaveString(), true);

			NorvitiaSave.SetString("s.bits.9VE2_P", this.bit9x9VeryEasy2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9E2_P", this.bit9x9Easy2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9M2_P", this.bit9x9Medium2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9H2_P", this.bit9x9Hard2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.9VH2_P", this.bit9x9VeryHard2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6E2_P", this.bit6x6Easy2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6M2_P", this.bit6x6Medium2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.6H2_P", this.bit6x6Hard2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WE2_P", this.bitWordEasy2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WM2_P", this.bitWordMedium2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.WH2_P", this.bitWordHard2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KE2_P", this.bitKillerEasy2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KM2_P", this.bitKillerMedium2_P.GetSaveString(), true);
			NorvitiaSave.SetString("s.bits.KH2_P", this.bitKillerHard2_P.GetSaveString(), true);

			// Goal data is saved only when a goal behaviour exists, and it is written under keys
			// that start with GoalSaveStringPrefix.
			if (Globals.goalBehavior != null) {
				Globals.goalBehavior.Save(GoalSaveStringPrefix);
			}

			// Set at the end, after every NorvitiaSave call has returned; an exception partway
			// through leaves the field unchanged.
			hasSavegame = true;
		}

		/// <summary>
		/// Reads every field back from NorvitiaSave, using the given default when a key is missing,
		/// and replaces whatever the object held. checkIcloud is forwarded to most reads but not to
		/// a few, such as the player IDs, current games, notification IDs and fix counter. The
		/// BitStore keys also pass SpecialMergeLocalAndCloudStars, so their strings are merged from
		/// two sources. After the reads, FixBitStores may run; its exceptions are logged, not
		/// thrown.
		/// </summary>
		public void _Load(bool checkIcloud)
		{
            // Reads "s.hasSavegame" with the literal true in place of checkIcloud, so this read
            // does not follow the caller's flag.
            hasSavegame = NorvitiaSave.GetBool("s.hasSavegame", false, true, true, false);
			// Falls back to 3600 seconds, the same full demo time as the field initializer.
			demoTimeLeft = NorvitiaSave.GetFloat("s.demoTimeLeft", 3600, checkIcloud);
			hasExpired				= NorvitiaSave.GetBool("s.hasExpired", false, checkIcloud, true);
			firstCloudSync 			= NorvitiaSave.GetBool("s.firstCloudSync", true, checkIcloud);
			
			langId = NorvitiaSave.GetInt("s.langId", -1, checkIcloud, true, true);
			saveVersion 			= NorvitiaSave.GetInt("s.saveVersion", 0, checkIcloud, true);
			// These two reads pass only a key and a default, so they use the overloads without the
			// checkIcloud flag.
			CurrentPlayerDID 		= NorvitiaSave.GetInt("s.CurrentPlayerDID", 0);
			CurrentPlayerDID2		= NorvitiaSave.GetInt("s.CurrentPlayerDID2", 0);
			score					= NorvitiaSave.GetInt("s.score", 0, checkIcloud, true);
			rateAskCount 			= NorvitiaSave.GetInt("s.rateAskCount", 0, checkIcloud, true);
			currentPlayedMode		= NorvitiaSave.GetInt("s.currentPlayedMode", 0);
			resumeGameMode			= NorvitiaSave.GetInt("s.resumeGameMode", -1, checkIcloud);
			currentPlayedDifficulty = NorvitiaSave.GetInt("s.currentPlayedDifficulty", 1, checkIcloud);
			numPuzzlesCompleted		= NorvitiaSave.GetInt("s.numPuzzlesCompleted", 0, checkIcloud, true);
			daysPlayed				= NorvitiaSave.GetInt("s.daysPlayed", 0, checkIcloud, true);
			colorSchemeGameplay		= NorvitiaSave.GetInt("s.colorSchemeGameplay", 0, checkIcloud, false, true);
			userGroup				= NorvitiaSave.GetInt("s.userGroup", 0, checkIcloud);
			// With no stored value, the default is today's date, so an install date is always set
			// once _Load has run.
			installDate				= NorvitiaSave.GetInt("s.installDate", Globals.GetTodaysDateAsInt(), checkIcloud);
			lastPlayedDate			= NorvitiaSave.GetInt("s.lastPlayedDate", -1, checkIcloud);
			dayOfCurrentDailyGame	= NorvitiaSave.GetInt("s.dayOfCurrentDailyGame", -1);
            // The "s.dailyStreak" key loads into old_dailyStreak, matching the write in _Save.
            old_dailyStreak			= NorvitiaSave.GetInt("s.dailyStreak", 0, checkIcloud, true);
			hasRunBitstoreFix 		= NorvitiaSave.GetInt("s.hasRunBitstoreFix", 0);
			lastShownFullscreenAd	= NorvitiaSave.GetFloat("s.lastShownFullscreenAd", 0);
			currentPlayedLevelClassicEasiest = NorvitiaSave.GetInt("s.currentPlayedLevelClassicEasiest", 0, checkIcloud);
			currentPlayedLevelClassicEasier = NorvitiaSave.GetInt("s.currentPlayedLevelClassicEasier", 0, checkIcloud);
			currentPlayedLevelClassicMedium = NorvitiaSave.GetInt("s.currentPlayedLevelClassicMedium", 0, checkIcloud);
			currentPlayedLevelClassicHarder = NorvitiaSave.GetInt("s.currentPlayedLevelClassicHarder", 0, checkIcloud);
			currentPlayedLevelClassicHardest = NorvitiaSave.GetInt("s.currentPlayedLevelClassicHardest", 0, checkIcloud);
			currentPlayedLevelMiniEasiest = NorvitiaSave.GetInt("s.currentPlayedLevelMiniEasiest", 0, checkIcloud);
			currentPlayedLevelMiniMedium = NorvitiaSave.GetInt("s.currentPlayedLevelMiniMedium", 0, checkIcloud);
			currentPlayedLevelMiniHardest = NorvitiaSave.GetInt("s.currentPlayedLevelMiniHardest", 0, checkIcloud);
			currentPlayedLevelWordokuEasiest = NorvitiaSave.GetInt("s.currentPlayedLevelWordokuEasiest", 0, checkIcloud);
			currentPlayedLevelWordokuMedium = NorvitiaSave.GetInt("s.currentPlayedLevelWordokuMedium", 0, checkIcloud);
			currentPlayedLevelWordokuHardest = NorvitiaSave.GetInt("s.currentPlayedLevelWordokuHardest", 0, checkIcloud);
			currentPlayedLevelKillerEasiest = NorvitiaSave.GetInt("s.currentPlayedLevelKillerEasiest", 0, checkIcloud);
			currentPlayedLevelKillerMedium = NorvitiaSave.GetInt("s.currentPlayedLevelKillerMedium", 0, checkIcloud);
			currentPlayedLevelKillerHardest = NorvitiaSave.GetInt("s.currentPlayedLevelKillerHardest", 0, checkIcloud);
			androidWeeklyNotificationId 	= NorvitiaSave.GetInt("s.androidWeeklyNotificationId", -1);
			androidWeeklyNotificationId10 	= NorvitiaSave.GetInt("s.androidWeeklyNotificationId10", -1);
			androidWeeklyNotificationId14 	= NorvitiaSave.GetInt("s.androidWeeklyNotificationId14", -1);
			androidDailyNotificationId 		= NorvitiaSave.GetInt("s.androidDailyNotificationId", -1);

			registrationKey			= NorvitiaSave.GetString("s.registrationKey", String.Empty, checkIcloud, true);
			// A missing key yields Globals.UPDATE_VERSION, not null or an empty string.
			shownUpdateMessage		= NorvitiaSave.GetString("s.shownUpdateMessage", Globals.UPDATE_VERSION);
			promoCode 				= NorvitiaSave.GetString("s.promoCode", String.Empty);
			currentClassicGame 		= NorvitiaSave.GetString("s.currentClassicGame", "0");
			current6x6Game 			= NorvitiaSave.GetString("s.current6x6Game", "0");
			currentWordokuGame 		= NorvitiaSave.GetString("s.currentWordokuGame", "0");
			currentKillerGame 		= NorvitiaSave.GetString("s.currentKillerGame", "0");
			currentDailyGame 		= NorvitiaSave.GetString("s.currentDailyGame", "0");

			highlightCompleteSet	= NorvitiaSave.GetBool("s.highlightCompleteSet", true, checkIcloud, true, true);
			highlightInvalidNumbers	= NorvitiaSave.GetBool("s.highlightInvalidNumbers", false, checkIcloud, false, true);
			highlightDoubleNumbers	= NorvitiaSave.GetBool("s.highlightDoubleNumbers", true, checkIcloud, true, true);
			showTime 				= NorvitiaSave.GetBool("s.showTime", true, checkIcloud, true, true);
			showRemainingSum 		= NorvitiaSave.GetBool("s.showRemainingSum", false, checkIcloud, false, true);
			fillNotesStart 			= NorvitiaSave.GetBool("s.fillNotesStart", false, checkIcloud, false, true);
			firstLaunch				= NorvitiaSave.GetBool("s.firstLaunch", true, checkIcloud);
			rateShow				= NorvitiaSave.GetBool("s.rateShow", true, checkIcloud);
			hasShownHelp9x9			= NorvitiaSave.GetBool("s.hasShownHelp9x9", false, checkIcloud, true);
			hasShownHelp6x6			= NorvitiaSave.GetBool("s.hasShownHelp6x6", false, checkIcloud, true);
			hasShownHelpWordoku		= NorvitiaSave.GetBool("s.hasShownHelpWordoku", false, checkIcloud, true);
			hasShownHelpKiller		= NorvitiaSave.GetBool("s.hasShownHelpKiller", false, checkIcloud, true);
			hasShownLevelSelectHelp	= NorvitiaSave.GetBool("s.hasShownLevelSelectHelp", false, checkIcloud, true);
			inputMethod				= NorvitiaSave.GetBool("s.inputMethod", false, checkIcloud, false, true);
			updateNotes				= NorvitiaSave.GetBool("s.updateNotes", false, checkIcloud, false, true);
			markNumberButton		= NorvitiaSave.GetBool("s.markNumberButton", true, checkIcloud, false, true);
			hasVisitedShareScreen	= NorvitiaSave.GetBool("s.hasVisitedShareScreen", false, checkIcloud, true);
			hasClickedShareFacebook	= NorvitiaSave.GetBool("s.hasClickedShareFacebook", false, checkIcloud, true);
			hasClickedShareMoreGames= NorvitiaSave.GetBool("s.hasClickedShareMoreGames", false, checkIcloud, true);
			hasClickedShareNewsletter=NorvitiaSave.GetBool("s.hasClickedShareNewsletter", false, checkIcloud, true);
			hasClickedShareWebsite	= NorvitiaSave.GetBool("s.hasClickedShareWebsite", false, checkIcloud, true);
			
			
			// special merge of local and cloud data.
			bit9x9VeryEasy1.LoadSaveString(NorvitiaSave.GetString("s.bits.9VE1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			// Each store is filled from the string that NorvitiaSave.GetString returns after it
			// has passed the local and cloud copies through SpecialMergeLocalAndCloudStars, which
			// ORs their bits; a missing key gives String.Empty. All four sets follow this pattern
			// with their own keys.
			bit9x9Easy1.LoadSaveString(NorvitiaSave.GetString("s.bits.9E1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Medium1.LoadSaveString(NorvitiaSave.GetString("s.bits.9M1",  String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Hard1.LoadSaveString(NorvitiaSave.GetString("s.bits.9H1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9VeryHard1.LoadSaveString(NorvitiaSave.GetString("s.bits.9VH1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Easy1.LoadSaveString(NorvitiaSave.GetString("s.bits.6E1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Medium1.LoadSaveString(NorvitiaSave.GetString("s.bits.6M1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Hard1.LoadSaveString(NorvitiaSave.GetString("s.bits.6H1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordEasy1.LoadSaveString(NorvitiaSave.GetString("s.bits.WE1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordMedium1.LoadSaveString(NorvitiaSave.GetString("s.bits.WM1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordHard1.LoadSaveString(NorvitiaSave.GetString("s.bits.WH1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerEasy1.LoadSaveString(NorvitiaSave.GetString("s.bits.KE1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerMedium1.LoadSaveString(NorvitiaSave.GetString("s.bits.KM1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerHard1.LoadSaveString(NorvitiaSave.GetString("s.bits.KH1", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			
			bit9x9VeryEasy2.LoadSaveString(NorvitiaSave.GetString("s.bits.9VE2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Easy2.LoadSaveString(NorvitiaSave.GetString("s.bits.9E2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Medium2.LoadSaveString(NorvitiaSave.GetString("s.bits.9M2",  String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Hard2.LoadSaveString(NorvitiaSave.GetString("s.bits.9H2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9VeryHard2.LoadSaveString(NorvitiaSave.GetString("s.bits.9VH2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Easy2.LoadSaveString(NorvitiaSave.GetString("s.bits.6E2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Medium2.LoadSaveString(NorvitiaSave.GetString("s.bits.6M2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Hard2.LoadSaveString(NorvitiaSave.GetString("s.bits.6H2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordEasy2.LoadSaveString(NorvitiaSave.GetString("s.bits.WE2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordMedium2.LoadSaveString(NorvitiaSave.GetString("s.bits.WM2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordHard2.LoadSaveString(NorvitiaSave.GetString("s.bits.WH2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerEasy2.LoadSaveString(NorvitiaSave.GetString("s.bits.KE2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerMedium2.LoadSaveString(NorvitiaSave.GetString("s.bits.KM2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerHard2.LoadSaveString(NorvitiaSave.GetString("s.bits.KH2", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));

			bit9x9VeryEasy1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9VE1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Easy1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9E1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Medium1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9M1_P",  String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Hard1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9H1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9VeryHard1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9VH1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Easy1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.6E1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Medium1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.6M1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Hard1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.6H1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordEasy1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.WE1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordMedium1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.WM1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordHard1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.WH1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerEasy1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.KE1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerMedium1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.KM1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerHard1_P.LoadSaveString(NorvitiaSave.GetString("s.bits.KH1_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			
			bit9x9VeryEasy2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9VE2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Easy2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9E2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Medium2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9M2_P",  String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9Hard2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9H2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit9x9VeryHard2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.9VH2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Easy2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.6E2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Medium2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.6M2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bit6x6Hard2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.6H2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordEasy2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.WE2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordMedium2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.WM2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitWordHard2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.WH2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerEasy2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.KE2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerMedium2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.KM2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			bitKillerHard2_P.LoadSaveString(NorvitiaSave.GetString("s.bits.KH2_P", String.Empty, checkIcloud, true, SpecialMergeLocalAndCloudStars));
			
			// When no value is stored, the default is true only if
			// NorvitiaPlatform.registrationType is Full, and false otherwise.
			rast = NorvitiaSave.GetBool("s.rast", NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full ? true : false, checkIcloud, true);


			// check if we should run the pack fix
			if (hasRunBitstoreFix < 5) {
				// Runs the fix on each load while fewer than five runs have succeeded. The counter
				// goes up only when FixBitStores returns without an exception. For example, a
				// stored value of 4 runs once more and becomes 5, and after the next _Save no
				// further runs happen.
				try {
					FixBitStores();
					hasRunBitstoreFix++;
				} catch (Exception e) {
					// A failure is sent to the crash log and to Globals.Log; the counter is left
					// as it was, so the fix is tried again on the next load.
					NorvitiaExceptionHandler.Instance.CrashLog("Savegame._Load() - Exception in FixBitStores()", e.ToString());
					Globals.Log("Savegame._Load() - Exception in FixBitStores(): " + e.ToString());
				}
			}
		}

		/// <summary>
		/// Calls FixBitStoreStep2 once for every game type and difficulty pair, first on the free
		/// stores and then on the premium "_P" stores. Game types 0 to 3 go with the 9x9, 6x6, Word
		/// and Killer stores. The 9x9 stores use difficulties 1 to 5, while the other three use 1,
		/// 3 and 5. The difficulty numbers must match the ones used when the puzzle times were
		/// saved, or nothing will be found.
		/// </summary>
		private void FixBitStores() {
			// fill the bitset from existing match results for free packs
			FixBitStoreStep2(0, 1, bit9x9VeryEasy1, bit9x9VeryEasy2, 0);
			// The remaining 9x9 difficulties go up in steps of one: Easy is 2, Medium is 3, Hard
			// is 4 and VeryHard is 5.
			FixBitStoreStep2(0, 2, bit9x9Easy1, bit9x9Easy2, 0);
			FixBitStoreStep2(0, 3, bit9x9Medium1, bit9x9Medium2, 0);
			FixBitStoreStep2(0, 4, bit9x9Hard1, bit9x9Hard2, 0);
			FixBitStoreStep2(0, 5, bit9x9VeryHard1, bit9x9VeryHard2, 0);
			// The 6x6, Word and Killer types use only difficulty codes 1, 3 and 5 for easy, medium
			// and hard.
			FixBitStoreStep2(1, 1, bit6x6Easy1, bit6x6Easy2, 0);
			FixBitStoreStep2(1, 3, bit6x6Medium1, bit6x6Medium2, 0);
			FixBitStoreStep2(1, 5, bit6x6Hard1, bit6x6Hard2, 0);
			FixBitStoreStep2(2, 1, bitWordEasy1, bitWordEasy2, 0);
			FixBitStoreStep2(2, 3, bitWordMedium1, bitWordMedium2, 0);
			FixBitStoreStep2(2, 5, bitWordHard1, bitWordHard2, 0);
			FixBitStoreStep2(3, 1, bitKillerEasy1, bitKillerEasy2, 0);
			FixBitStoreStep2(3, 3, bitKillerMedium1, bitKillerMedium2, 0);
			FixBitStoreStep2(3, 5, bitKillerHard1, bitKillerHard2, 0);
			// fill the bitset from existing match results for premium packs
			FixBitStoreStep2(0, 1, bit9x9VeryEasy1_P, bit9x9VeryEasy2_P, 1);
			// Same pairs as the free calls above, but with packSet 1, so only the premium pack
			// range is scanned.
			FixBitStoreStep2(0, 2, bit9x9Easy1_P, bit9x9Easy2_P, 1);
			FixBitStoreStep2(0, 3, bit9x9Medium1_P, bit9x9Medium2_P, 1);
			FixBitStoreStep2(0, 4, bit9x9Hard1_P, bit9x9Hard2_P, 1);
			FixBitStoreStep2(0, 5, bit9x9VeryHard1_P, bit9x9VeryHard2_P, 1);
			FixBitStoreStep2(1, 1, bit6x6Easy1_P, bit6x6Easy2_P, 1);
			FixBitStoreStep2(1, 3, bit6x6Medium1_P, bit6x6Medium2_P, 1);
			FixBitStoreStep2(1, 5, bit6x6Hard1_P, bit6x6Hard2_P, 1);
			FixBitStoreStep2(2, 1, bitWordEasy1_P, bitWordEasy2_P, 1);
			FixBitStoreStep2(2, 3, bitWordMedium1_P, bitWordMedium2_P, 1);
			FixBitStoreStep2(2, 5, bitWordHard1_P, bitWordHard2_P, 1);
			FixBitStoreStep2(3, 1, bitKillerEasy1_P, bitKillerEasy2_P, 1);
			FixBitStoreStep2(3, 3, bitKillerMedium1_P, bitKillerMedium2_P, 1);
			FixBitStoreStep2(3, 5, bitKillerHard1_P, bitKillerHard2_P, 1);
		}
		
		// bitset from times if the bit has not been set (no leftovers)
		private void FixBitStoreStep2(int gametype, int diff, BitStore bs1, BitStore bs2, int packSet = 0) {
			// Sets bits from stored puzzle times: for each pack in the chosen range and each level
			// 0 to 99, a puzzle with a saved time gets its bit set in bs1 and bs2. Bits are only
			// ever set, never cleared. A bit already set in bs1 is skipped, so bs2 gets that bit
			// only through an earlier run.
			int startPack = 0;
			int endPack = 0;
			
			// packSet 0 scans packs from 0 up to, but not including, highestFreePack; any other
			// value scans from highestFreePack up to highestPremiumPack. For example, with 3 free
			// packs, pack indexes 0 to 2 are scanned.
			if (packSet == 0) {
				startPack = 0;
				endPack = Globals.norvitiaPlatform.highestFreePack;
			} else {
				startPack = Globals.norvitiaPlatform.highestFreePack;
				endPack = Globals.norvitiaPlatform.highestPremiumPack;
			}
			
			// i is a 0-based pack index inside the store; its bits start at i*100.
			for(int i = startPack; i < endPack; i++) {
				// Assumes exactly 100 levels per pack, so the ten packs of a 1000-bit store use
				// bits 0 to 999.
				for(int y = 0; y < 100; y++) {
					// Stored pack numbers start at 1, so index i is read as pack i+1. For example,
					// i=2 and y=7 reads pack 3, level 7 and maps to bit 207.
					int ss = Globals.savegame.LoadPuzzleTime(gametype, diff, i+1, y); // pack, level
					if (ss != Savegame.TIME_NOT_COMPLETED) {
						// Only a clear bit in bs1 causes a write, which keeps repeated runs from
						// doing anything new once the bits are set.
						if (bs1.GetBit(i*100+y) == false) {
							bs1.SetBit(i*100+y, true);
							// Written together with bs1, so the two stores gain the same bit in
							// the same step.
							bs2.SetBit(i*100+y, true); // merge with backup
						}
					}
				}
			}
		}

		/// <summary>
		/// Assigns Globals.savegame.userGroup from the current wall-clock second in 10-second
		/// bands: 0–9 gives 1, 10–19 gives 2, and so on up to 50–59, which gives 6. The result is
		/// always between 1 and 6, never 0, so the check in _Save calls this only until a group is
		/// set. DateTime.Now is read again in each test, so a second boundary passed between tests
		/// moves the result to the next band.
		/// </summary>
		public void SetUserGroup() {
			// based on the number of seconds right now
			// not efficient, but who cares
			if (DateTime.Now.Second < 10) {
				// For example, a clock second of 7 stops at the first test and gives group 1.
				Globals.savegame.userGroup = 1;
			} else if (DateTime.Now.Second < 20) {
				Globals.savegame.userGroup = 2;
			} else if (DateTime.Now.Second < 30) {
				Globals.savegame.userGroup = 3;
			} else if (DateTime.Now.Second < 40) {
				Globals.savegame.userGroup = 4;
			} else if (DateTime.Now.Second < 50) {
				Globals.savegame.userGroup = 5;
			} else {
				Globals.savegame.userGroup = 6;
			}
		}
		
		// Use this to merge stars from local and cloud devies
		private string SpecialMergeLocalAndCloudStars(string localSave, string cloudSave) {
		
			// The bits are merged only when both strings pass kTools.IsValidString with 2;
			// otherwise one of the input strings is returned whole.
			if (kTools.IsValidString(localSave, 2) && kTools.IsValidString(cloudSave, 2)) {
				// do the merge
				BitStore bs1 = new BitStore(1000);
				// Decodes each side into its own 1000-bit store, so the two inputs are compared
				// bit by bit over the same index range.
				bs1.LoadSaveString(localSave);
				
				BitStore bs2 = new BitStore(1000);
				bs2.LoadSaveString(cloudSave);
				
				BitStore merged = new BitStore(1000);
				
				// Bitwise OR over all 1000 indexes: a level counts as done if either copy has it.
				// For example, local bit 5 and cloud bit 12 both end up set in the merged result.
				// Because the result is never smaller than either side, repeated merges do not
				// lose progress.
				for(int i = 0; i < 1000; i++) {
					if (bs1.GetBit(i) || bs2.GetBit(i)) {
						merged.SetBit(i, true);
					} else {
						merged.SetBit(i, false);
					}
				}
				
				string tmerge = merged.GetSaveString();
				// An encoded result that fails the same check is replaced by String.Empty and
				// logged, so LoadSaveString then receives an empty string.
				if (kTools.IsValidString(tmerge, 2)) {
					return tmerge;
				} else {
					Globals.Log("Warning SpecialMergeLocalAndCloudStars() - invalid merged string");
					return String.Empty;
				}
			} else {
				// Local wins when only local is valid; in every other case the cloud string is
				// returned, even when it is also invalid.
				if (kTools.IsValidString(localSave, 2)) {
					return localSave;
				} else {
					return cloudSave;
				}
			}
		}
		
		/// <summary>
		/// Stores a puzzle's time under "s.pt.{gameType}.{difficulty}.{levelno}.{packNo}"; note
		/// that the level comes before the pack in the key, the reverse of the parameter order. For
		/// example, gameType 0, difficulty 2, pack 3, level 7 writes "s.pt.0.2.7.3". LoadPuzzleTime
		/// must build the same key.
		/// </summary>
		public void SavePuzzleTime(int gameType, int difficulty, int packNo, int levelno, int time)
		{
			// Negative type, difficulty or level is ignored without any log entry; packNo is not
			// checked.
			if (gameType < 0 || difficulty < 0 || levelno < 0)
				return;
			
			// Rejects calls where the sum of type, difficulty and level reaches 100000, and logs
			// it; LoadPuzzleTime applies the same limit.
			if ((gameType + difficulty + levelno) >= 100000) {
				Globals.Log ("SaveCurrentTime() failed extra check");
				return;
			}

			// The stored time must not equal TIME_NOT_COMPLETED, since FixBitStoreStep2 would then
			// treat the puzzle as not completed.
			NorvitiaSave.SetInt("s.pt."+gameType+"."+difficulty+"."+levelno+"."+packNo, time, true);
		}

		/// <summary>
		/// Returns the stored time, TIME_NOT_COMPLETED when no key exists, or -1 when the arguments
		/// fail the checks. Callers that compare only against TIME_NOT_COMPLETED, as
		/// FixBitStoreStep2 does, would treat -1 as a completed puzzle; its own arguments are never
		/// negative, so it does not get -1.
		/// </summary>
		public int LoadPuzzleTime(int gameType, int difficulty, int packNo, int levelno)
		{
			if (gameType < 0 || difficulty < 0 || levelno < 0)
				return -1;
			
			// The key is built exactly as in SavePuzzleTime, with level before pack.
			if ((gameType + difficulty + levelno) < 100000) {
				return NorvitiaSave.GetInt("s.pt."+gameType+"."+difficulty+"."+levelno+"."+packNo, Savegame.TIME_NOT_COMPLETED, true);
			} else {
				Globals.Log ("SaveCurrentTime() failed extra check");
			}
			// Reached only after the sum check fails and has been logged, so the caller receives
			// -1.
			return -1;
		}

	}
}
