/*
 * Runs the in-game screen of a sudoku-style puzzle. It reacts to the menu admin's transitions,
 * passes board button presses to the shared game behavior, and drives the pause popup, the
 * gameplay-tools popup and the puzzle-won window. Most handlers return at once while the
 * interstitial flag is set; otherwise they call into the game behavior and refresh the undo and
 * notes button colors. The two popups share one darkened background and have two flags; opening a
 * popup pauses the timer and closing it unpauses the timer. The won window opens in OnPuzzleWon
 * and accepts its buttons only after a delayed callback 1.5 seconds later, and the framerate is
 * raised while things animate and lowered once they settle.
 */
using UnityEngine;
using System;
using PathologicalGames;
using NORVITIA = Norvitia.Globals;

/// <summary>
/// The four OnTransition overrides run around entering and leaving the Gameplay menu type.
/// OnInitNewGame, UpdateUndoButton, UpdateNotesButton, OnPuzzleWon and the combinations-window
/// methods are public entry points for the game behavior.
/// </summary>
public class MenuGameplay: MenuBaseBehavior
{
	public tk2dSlicedSprite 	spriteButtonUndo;
	public tk2dSlicedSprite 	spriteButtonNotes;
	public tk2dSlicedSprite[] 	spriteButtons; 
	/// <summary>
	/// Scaled from zero to one when the pause popup opens, and tweened back to zero before it is
	/// deactivated.
	/// </summary>
	public Transform 			transIngamePopupMenu; 	
	public Transform 			transIngameGameplayMenu;
	public tk2dUIToggleControl 	toggleAutoNotes;
	/// <summary>
	/// Shared by both popups: each open fades it to 0.78 alpha and each close fades it to
	/// transparent, then deactivates it.
	/// </summary>
	public tk2dSlicedSprite 	spriteIngamePopupMenuDarkenedBackground;
	public tk2dTextMesh			textTime;
	public GameObject			goAutoNotesCheck;
	public GameObject			goButtonShowWordoku;
	public Transform			prefabCombinationWindow;
	public tk2dTextMesh			textMenuPuzzleInfo;
	public tk2dTextMesh         textMenuGameplay;
	public tk2dTextMesh         textBestTime;
	public tk2dSlicedSprite 	spriteButtonNextLevel;
	public tk2dSlicedSprite 	spriteButtonReplayLevel;
	public tk2dSlicedSprite 	spriteButtonMainMenu;
	public tk2dSlicedSprite		spriteButtonGetHint;
	public tk2dTextMesh			textToggleAutoNotes;
	public MessageBoxBehaviour	mbQuickHelp;
	/// <summary>
	/// Faded from transparent to 0.8 alpha when the won window opens, and reset to transparent by
	/// HidePuzzleWonWindow.
	/// </summary>
	public tk2dSlicedSprite		spriteWinBackgroundBlack; 
	/// <summary>
	/// Filled at runtime from the pool manager's "Combinations" pool, and only for Killer puzzles
	/// in OnInitNewGame. Until then it is null, which SpawnCombinationsWindow handles through its
	/// catch and DeSpawnCombinationsWindow checks for explicitly.
	/// </summary>
	[NonSerialized] public SpawnPool 		poolCombinations;
    public Transform            transPuzzleWonMessage;
    public Transform            transPuzzleWonMessageContents;
	/// <summary>
	/// Each star has two sprites. The first one (spriteStar1/spriteStar2) is shown statically in
	/// the won window. The "_2" one is either shown at once or, when inactive at reveal time, pops
	/// in later from triple scale in OnPuzzleWonShown.
	/// </summary>
	public tk2dSprite			spriteStar1;
	public tk2dSprite			spriteStar2;
	public tk2dSprite			spriteStar1_2;
	public tk2dSprite			spriteStar2_2;
	public tk2dTextMesh			textHeading;
	public tk2dTextMesh			textWinTime;
	
	/// <summary>
	/// False from the moment a puzzle is won until 1.5 seconds later, when OnPuzzleWonShown runs.
	/// While false, the won window's Next, Replay and Main Menu buttons ignore presses.
	/// </summary>
	private bool  winWindowIsFullyShown;
	/// <summary>
	/// These flags are set when a popup opens and cleared as soon as its close starts, before the
	/// 0.3 second deactivation delay. A close request for a popup that is not open is therefore a
	/// no-op.
	/// </summary>
	private bool _isShowingPopupMenu;
	private bool _isShowingGameplayMenu;
	
	public bool isShowingPopupMenu
	{
		get { return _isShowingPopupMenu; }
	}
	
	public bool isShowingGameplayMenu
	{
		get { return _isShowingGameplayMenu; }
	}
		
	/// <summary>
	/// In this class it is only ever cleared, at the end of the incoming transition and when
	/// leaving the screen.
	/// </summary>
	public bool  isLoadingSaveGame {
		get;
		set;
	}   


	/// <summary>
	/// Runs as the screen starts appearing. Game initialization is deferred by one frame. If Init
	/// returns false, the player is sent back to the Main menu one second later.
	/// </summary>
	public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		winWindowIsFullyShown = false;

		// Returning from Settings, Goals or gameplay help first reloads the game state. Those
		// screens are opened from this one, and leaving this screen saves the game in
		// OnTransitionFromEnd.
		if(from==MenuAdminBehavior.MenuType.Settings || 
		   from==MenuAdminBehavior.MenuType.Goals ||
		   from ==MenuAdminBehavior.MenuType.HelpGameplay
			)
		{
			NORVITIA.gameBehavior.LoadGameplay();
		}
			
		// The one-frame delay lets the reload and the rest of this method finish before Init runs.
		StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(
		               () => {    
				// Start Game
			
				if(!NORVITIA.gameBehavior.Init())
				{
					StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(
									() => {	
										 NORVITIA.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main,0.1f);
									}, 
									AdminBehavior.DelayedActionType.Seconds, 1.0f));
				}
			
			   },
			   AdminBehavior.DelayedActionType.OneFrame, 0f));

		// Passing true keeps the framerate high, because the screen transition is still animating.
		// The call does nothing unless the pause popup was left open.
		CloseIngamePopupMenu(true);	

		// The clock text is visible only when the saved showTime option is on.
		if(NORVITIA.savegame.showTime)
			textTime.gameObject.SetActive(true);
		else
			textTime.gameObject.SetActive(false);

		// When markup mode is already on at entry, the game behavior's notes-button handler is
		// invoked once.
		if(GameOptions.markupModeOn)
		{
			NORVITIA.gameBehavior.ClickedNotesButton();
		}
	}
	
	/// <summary>
	/// Runs once the screen is fully shown. It restarts the timer, offers the quick help for the
	/// current puzzle type once, and drops to the lower framerate.
	/// </summary>
	public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		isLoadingSaveGame = false;

		NORVITIA.gameBehavior.UnpauseTimer();

		// Each puzzle type has its own saved flag. The flag is set right after the box is shown,
		// so the help is offered only once even if the player answers No or leaves. Any other type
		// falls to default and shows nothing.
		switch(NORVITIA.gameBehavior.puzzleSetup.sudokuType)
		{
			case PuzzleSetup.SudokuType.Sudoku9x9:
				
				// Check if help has been shown. only once
				if(!NORVITIA.savegame.hasShownHelp9x9)
				{
					mbQuickHelp.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
									 NORVITIA.textManager.GetText("QUICK HELP 9X9"),
									 NORVITIA.textManager.GetText("YES"),
									 NORVITIA.textManager.GetText("NO"),
									 this.OnHelpMessageAnswer,
					                 null,
					                 false);
					
					NORVITIA.savegame.hasShownHelp9x9 = true;
				}
				break;
			
			case PuzzleSetup.SudokuType.Sudoku6x6:
				
				// Check if help has been shown. only once
				if(!NORVITIA.savegame.hasShownHelp6x6)
				{
					mbQuickHelp.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
									 NORVITIA.textManager.GetText("QUICK HELP 6X6"),
									 NORVITIA.textManager.GetText("YES"),
									 NORVITIA.textManager.GetText("NO"),
									 this.OnHelpMessageAnswer,
					                 null,
					                 false);
					
					NORVITIA.savegame.hasShownHelp6x6 = true;
				}
				break;
				
			case PuzzleSetup.SudokuType.Wordoku:

				// Check if help has been shown. only once
				if(!NORVITIA.savegame.hasShownHelpWordoku)
				{
					mbQuickHelp.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
									 NORVITIA.textManager.GetText("QUICK HELP WORDOKU"),
									 NORVITIA.textManager.GetText("YES"),
									 NORVITIA.textManager.GetText("NO"),
									 this.OnHelpMessageAnswer,
					                 null,
					                 false);
					
					NORVITIA.savegame.hasShownHelpWordoku = true;
				}
				break;
				case PuzzleSetup.SudokuType.Killer:
				
				// Check if help has been shown. only once
				if(!NORVITIA.savegame.hasShownHelpKiller)
				{
					mbQuickHelp.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
									 NORVITIA.textManager.GetText("QUICK HELP KILLER"),
					                 NORVITIA.textManager.GetText("YES"),
					                 NORVITIA.textManager.GetText("NO"),
					                 OnHelpMessageAnswer,
					                 null,
					                 false);
					
					NORVITIA.savegame.hasShownHelpKiller = true;
				}
				break;
				
			default:
				break;
		}

		NORVITIA.norvitiaPlatform.SetLowerFramerate();	
	}
	
	/// <summary>
	/// Opens the help screen only when the player chose Yes in the quick-help box.
	/// </summary>
	void OnHelpMessageAnswer(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			OpenHelpScreen();
		}
	}
		
	void OpenHelpScreen()
	{
		// The heading index picks the section the help screen scrolls to: 0 for 9x9, 6x6 and any
		// other type, 1 for Wordoku, and 2 for Killer.
		int scrollToHeading = 0;
		if(NORVITIA.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
		{
			scrollToHeading = 1;
		}
		if(NORVITIA.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
		{
			scrollToHeading = 2;
		}
		
		// The help transition starts one frame later, after the current callback or button handler
		// has returned.
		StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(
						() => {
							StartCoroutine(NORVITIA.menuHelpGameplay.StartTransitionToSpecial(MenuAdminBehavior.MenuType.Gameplay, scrollToHeading));
						},
		                AdminBehavior.DelayedActionType.OneFrame, 0f));
	}
	
	/// <summary>
	/// Runs as the screen starts leaving. The framerate goes up for the outgoing animation, and the
	/// won flag is reset so no won-window button can act during the exit.
	/// </summary>
	public override void OnTransitionFromStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		NORVITIA.norvitiaPlatform.SetHigherFramerate();
	
		winWindowIsFullyShown = false;
	}
	
	/// <summary>
	/// Runs after the screen has left. A won puzzle is not saved. Autonotes are switched off both
	/// on the toggle and in the game, so the next puzzle starts without them. Then the game
	/// behavior is told the menu was left.
	/// </summary>
	public override void OnTransitionFromEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		// Save game
		if(!NORVITIA.gameBehavior.puzzleIsWon)
		{
			NORVITIA.gameBehavior.SaveGameplay();
		}
			
		// Reset autonotes
		if(toggleAutoNotes.IsOn)
		{
			toggleAutoNotes.IsOn = false;
			NORVITIA.gameBehavior.ToggleAutoNotes( false);
		}
		
		// Set isLoadingSaveGame flag
		NORVITIA.menuGameplay.isLoadingSaveGame = false;	
			
		NORVITIA.gameBehavior.OnLeftGameplayMenu();
	}	
	
	/// <summary>
	/// Puts every part of the won window back into its hidden starting state: stars off and scaled
	/// to zero, texts emptied and committed, contents scaled to zero, and the background
	/// transparent. The next ShowPuzzleWonWindow then animates from a known state.
	/// </summary>
	void HidePuzzleWonWindow()
	{
		spriteStar1.gameObject.SetActive(false);
		spriteStar2.gameObject.SetActive(false);
		spriteStar1_2.transform.localScale = Vector3.zero;
		spriteStar1_2.gameObject.SetActive(false);
		spriteStar2_2.transform.localScale = Vector3.zero;
		spriteStar2_2.gameObject.SetActive(false);
		textWinTime.text 	= "";
		textWinTime.Commit();
		textHeading.text 	= "";
		textHeading.Commit();
		transPuzzleWonMessageContents.localScale = Vector3.zero;
		transPuzzleWonMessage.gameObject.SetActive(false);
		spriteWinBackgroundBlack.color = new Color(0,0,0,0);

		NORVITIA.norvitiaPlatform.SetLowerFramerate();	
	}
	
	/// <summary>
	/// Fills and animates the won window. The text and star layout are set first. The contents then
	/// scale up over 0.7 seconds after a 0.3 second delay, so they are fully grown at 1.0 second.
	/// OnPuzzleWonShown follows at 1.5 seconds.
	/// </summary>
	void ShowPuzzleWonWindow(bool wonStar1, bool wonStar2, bool hasEarnedSecondStarBefore)
	{
		NORVITIA.norvitiaPlatform.SetHigherFramerate();
		
		// Set button widths
		switch(NORVITIA.languageManager.currentLangId)
		{
		// Spanish, Portuguese, German and French get 500-unit-wide buttons, and every other
		// language gets 400. The height of each button is kept.
		case (int) LanguageManager.LanguageCode.es:
		case (int) LanguageManager.LanguageCode.pt:
		case (int) LanguageManager.LanguageCode.de:
		case (int) LanguageManager.LanguageCode.fr:
			spriteButtonNextLevel.dimensions 	= new Vector2(500, spriteButtonNextLevel.dimensions.y);
			spriteButtonReplayLevel.dimensions 	= new Vector2(500, spriteButtonReplayLevel.dimensions.y);
			spriteButtonMainMenu.dimensions 	= new Vector2(500, spriteButtonMainMenu.dimensions.y);
			break;
		default:
			spriteButtonNextLevel.dimensions 	= new Vector2(400, spriteButtonNextLevel.dimensions.y);
			spriteButtonReplayLevel.dimensions 	= new Vector2(400, spriteButtonReplayLevel.dimensions.y);
			spriteButtonMainMenu.dimensions 	= new Vector2(400, spriteButtonMainMenu.dimensions.y);
			break;
		}
		
			
		spriteWinBackgroundBlack.color = new Color(0,0,0,0);
		// The color is reset to transparent on the line before, so the fade always starts from
		// alpha 0 and reaches 0.8 at one second.
		Go.to(spriteWinBackgroundBlack, 0.7f, new GoTweenConfig().colorProp("color",new Color(0f,0f,0f,.8f)).setDelay(0.3f));
				
		if(NORVITIA.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
		{
			// For Wordoku, the "#" in the localized WORD text becomes the solved word in double
			// quotes, and " - " plus the win-time label and clock follow.
			textWinTime.text 	= NORVITIA.textManager.GetText("WORD").Replace("#", "\"" + NORVITIA.gameBehavior.GetWordokuWord() +"\"");
			textWinTime.text 	+= " - " +	NORVITIA.textManager.GetText("WIN TIME", " ") +
									   	NORVITIA.gameBehavior.GetTimerClockString();
		}
		else
		{
			textWinTime.text 	= NORVITIA.textManager.GetText("WIN TIME", " ") +
									   	NORVITIA.gameBehavior.GetTimerClockString();
		}
		textWinTime.Commit();

		if(NORVITIA.gameBehavior.puzzleSetup.isDailyChallenge)
			textHeading.text = NORVITIA.textManager.GetText("DAILY WON");
		else
		{
			// The "#" in the heading is replaced by the level number. Below it, the difficulty
			// label is added on a new line inside single quotes. For level 12 on Medium, this
			// gives the PUZZLE WON text with 12, then a line holding the quoted Medium label. An
			// unknown difficulty is logged and leaves empty quotes.
			textHeading.text = NORVITIA.textManager.GetText("PUZZLE WON").Replace("#", NORVITIA.gameBehavior.puzzleSetup.GetPuzzleLevelNo().ToString());
			
			// Display difficulty
			textHeading.text += "\n'"; // NL
			switch(NORVITIA.gameBehavior.puzzleSetup.difficulty)
			{
			case PuzzleSetup.Difficulty.Easiest:
				textHeading.text += NORVITIA.textManager.GetText("BTN VERY EASY");
				break;
			case PuzzleSetup.Difficulty.Easier:
				textHeading.text += NORVITIA.textManager.GetText("BTN EASY");
				break;
			case PuzzleSetup.Difficulty.Medium:
				textHeading.text += NORVITIA.textManager.GetText("BTN MEDIUM");
				break;
			case PuzzleSetup.Difficulty.Harder:
				textHeading.text += NORVITIA.textManager.GetText("BTN HARD");
				break;
			case PuzzleSetup.Difficulty.Hardest:
				textHeading.text += NORVITIA.textManager.GetText("BTN VERY HARD");
				break;
			default: 
				NORVITIA.Log("Invalid difficulty type");
				break;
			}
			textHeading.text += "'";
		}
		textHeading.Commit();
		
		// If this is a daily challenge always show stars
		if(NORVITIA.gameBehavior.puzzleSetup.isDailyChallenge)
		{
			// In a daily challenge, the passed star flags are ignored. Both stars count as won
			// when the daily manager reports a new day, and neither does otherwise.
			if(NORVITIA.dailyManager.IsThisANewDay())
			{
				wonStar1 = wonStar2 = true;
			}
			else
			{
				wonStar1 = wonStar2 = false;
			}
				
			// Forcing this to true makes the second star use the same branch logic as the first,
			// instead of being shown statically whenever it was not won.
			hasEarnedSecondStarBefore = true;
		}
					
		// Setup stars
		if(!wonStar1)
		{
			// Not won: the "_2" sprite is shown at full size right away and the plain sprite is
			// hidden. Won: the plain sprite is shown, and the inactive "_2" sprite is later popped
			// in by OnPuzzleWonShown.
			spriteStar1_2.transform.localScale = Vector3.one;
			
			spriteStar1_2.gameObject.SetActive(true);		
			spriteStar1.gameObject.SetActive(false);
		}
		else
		{
			spriteStar1_2.transform.localScale = Vector3.zero;
			
			spriteStar1_2.gameObject.SetActive(false);		
			spriteStar1.gameObject.SetActive(true);
		}
		
		// The second star uses its "_2" sprite only when it was not won but had been earned
		// before. In every other case the plain sprite is shown and the "_2" sprite stays
		// inactive, to be revealed later.
		if(!wonStar2 && hasEarnedSecondStarBefore)
		{
			spriteStar2_2.transform.localScale = Vector3.one;
			
			spriteStar2_2.gameObject.SetActive(true);	
			spriteStar2.gameObject.SetActive(false);
		}
		else
		{
			spriteStar2_2.transform.localScale = Vector3.zero;
			
			spriteStar2_2.gameObject.SetActive(false);	
			spriteStar2.gameObject.SetActive(true);
		}
			
		// Show win window
		transPuzzleWonMessageContents.localScale = Vector3.zero;
		transPuzzleWonMessage.gameObject.SetActive(true);
		Go.to(transPuzzleWonMessageContents, 0.7f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.SineOut).setDelay(0.3f));
		// The 1.5 second delay outlasts the 1.0 second grow tween. The won buttons are unlocked
		// only after the window is fully shown.
		StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(
					() => { OnPuzzleWonShown(); },
                       AdminBehavior.DelayedActionType.Seconds, 1.5f));
		
		// Disable next button if this is a daily challenge
		if(NORVITIA.gameBehavior.puzzleSetup.isDailyChallenge)
		{
			// Only the tint changes here; ButtonWonNextLevel itself refuses to act in a daily
			// challenge.
			spriteButtonNextLevel.color = Color.gray;
		}
		else
		{
			spriteButtonNextLevel.color = Color.white;
		}
	}
	
	/// <summary>
	/// The order matters: the won flag is cleared before the window starts its timed reveal, and
	/// the timer is paused after the window is set up. The shown clock text is read before the
	/// pause.
	/// </summary>
	public void OnPuzzleWon(bool wonStar1, bool wonStar2, bool hasEarnedSecondStarBefore)
	{
		winWindowIsFullyShown = false;
		
		// The Killer combinations window is hidden so it does not sit over the won window.
		NORVITIA.gameBehavior.HideCombinationsWindow(true);
		ShowPuzzleWonWindow(wonStar1, wonStar2, hasEarnedSecondStarBefore);
		
		NORVITIA.gameBehavior.PauseTimer();
	}
	
	/// <summary>
	/// Called 1.5 seconds after the win, and unlocks the won buttons. Any star whose "_2" sprite is
	/// still inactive pops in from triple scale over 0.4 seconds; the second star does so 0.5
	/// seconds later and only while it is not disabled. The rating prompt and ad run 1.2 seconds
	/// after this method.
	/// </summary>
	private void OnPuzzleWonShown()
	{
		winWindowIsFullyShown = true;
		
		// Show stars
		if(!spriteStar1_2.gameObject.activeSelf)
		{
			spriteStar1_2.gameObject.SetActive(true);
			spriteStar1_2.transform.localScale = Vector3.one* 3;
			Go.to(spriteStar1_2.transform, 0.4f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.SineOut));
		}
		
		// While the second star is disabled, its sprites are left as ShowPuzzleWonWindow set them,
		// and the plain second star is not hidden at 1.2 seconds either.
		if(!NORVITIA.gameBehavior.secondStarDisabled)
		{
			if(!spriteStar2_2.gameObject.activeSelf)
			{
				StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(() => {
										spriteStar2_2.gameObject.SetActive(true);
										spriteStar2_2.transform.localScale = Vector3.one* 3;
										Go.to(spriteStar2_2.transform, 0.4f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.SineOut));
									},
			               AdminBehavior.DelayedActionType.Seconds, 0.5f));
			}
		}
		
		// Show rate window (1.2secs)
		StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(() => 
					{
						// The plain stars are hidden once the "_2" sprites have had time to pop in
						// over them.
						spriteStar1.gameObject.SetActive(false);
						if(!NORVITIA.gameBehavior.secondStarDisabled)
							spriteStar2.gameObject.SetActive(false);

						if(NorvitiaNetwork.Instance!=null)
						{
							// Only ask rating if no level complete ad is shown
							bool askRate = !NORVITIA.adSystem.showFinishedLevelAd;

							// The rating prompt is shown only when no finished-level ad is due, so
							// the two never appear together.
							NorvitiaNetwork.Instance.AskRate(askRate);
						}

					    if(NORVITIA.adSystem.showFinishedLevelAd)
						{
							// The flag is cleared before the ad is requested, so the ad is shown
							// at most once per flag being set.
							NORVITIA.adSystem.showFinishedLevelAd = false;

							NORVITIA.adSystem.ShowFullscreenAd(NorvitiaAdSystem.AD_INTERSTITIAL_FINISHEDPUZZLE);
						}

					},
			       AdminBehavior.DelayedActionType.Seconds, 1.2f));

		NORVITIA.adSystem.ShowBannerAd(true);
	}
	
	/// <summary>
	/// At most one combinations window exists. An already spawned instance is returned as is, and a
	/// new one is parented to this menu at z = -3 relative to it. If the pool is null, the Count
	/// access throws and the method logs and returns null, so callers must handle null.
	/// </summary>
	public CombinationWindowBehavior SpawnCombinationsWindow()
	{
		try
		{
			if(poolCombinations.Count > 0)
				return poolCombinations[0].GetComponent<CombinationWindowBehavior>();
				
			Transform trans = poolCombinations.Spawn(prefabCombinationWindow);
			trans.parent = transform;	 
			trans.localPosition = new Vector3(0, 0, -3);
			return trans.GetComponent<CombinationWindowBehavior>();
		}
		catch(Exception err)
		{
			NORVITIA.Log("Exception in SpawnCombinationsWindow(): " + err.ToString());
			return null;
		}
	}
	
	/// <summary>
	/// Despawns every window in the pool. It can be called even when the pool was never fetched or
	/// is empty.
	/// </summary>
	public void DeSpawnCombinationsWindow()
	{
		if(poolCombinations != null)
		{
			if(poolCombinations.Count > 0)
				poolCombinations.DespawnAll();
		}
	}
	
	/// <summary>
	/// Ignored during a daily challenge and before the won window is fully shown. Otherwise it
	/// hides the banner and the window, then starts the next level with a fresh, running timer.
	/// </summary>
	void ButtonWonNextLevel()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		if(NORVITIA.gameBehavior.puzzleSetup.isDailyChallenge)
		{
			return;
		}
		
		if(!winWindowIsFullyShown)
			return;
		
		NORVITIA.adSystem.HideBannerAd();
		
		HidePuzzleWonWindow();
		NORVITIA.gameBehavior.StartNextLevel();
		// The timer is initialized after the new level starts, then unpaused, because OnPuzzleWon
		// left it paused.
		NORVITIA.gameBehavior.InitTimer();
		
		NORVITIA.gameBehavior.UnpauseTimer();
	}
	
	void ButtonHelp()
	{
		OpenHelpScreen();
	}
	
	/// <summary>
	/// Unlike ButtonHelp, this also hides the won window and checks the interstitial flag before
	/// opening help.
	/// </summary>
	void ButtonHelpFromMenu()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		HidePuzzleWonWindow();
		OpenHelpScreen();	
	}
	
	void ButtonWonReplayLevel()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;

		if(!winWindowIsFullyShown)
			return;
		
		// The level counter is stepped back before RestartPuzzle. Below zero it wraps to the
		// highest level of the current tier: with counter 0 it becomes -1, then
		// highestPremiumLevel in the premium version or highestFreeLevel otherwise.
		NORVITIA.gameBehavior.CurrentPlayedLevel--;
		
		if(NORVITIA.gameBehavior.CurrentPlayedLevel < 0)
		{
			int maxlevel = NORVITIA.norvitiaPlatform.highestFreeLevel;
			if(NORVITIA.norvitiaPlatform.IsPremiumVersion())
			{
				maxlevel = NORVITIA.norvitiaPlatform.highestPremiumLevel;
			}
			NORVITIA.gameBehavior.CurrentPlayedLevel = maxlevel;
		}
		
		NORVITIA.adSystem.HideBannerAd();
		HidePuzzleWonWindow();
		NORVITIA.gameBehavior.RestartPuzzle();
	}
	
	/// <summary>
	/// Also reached from the back button after a win. It does nothing until the won window is fully
	/// shown.
	/// </summary>
	void ButtonWonMainMenu()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		if(!winWindowIsFullyShown)
			return;
			
		HidePuzzleWonWindow();
		
		NORVITIA.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay,
											  		MenuAdminBehavior.MenuType.Main);
		
		NORVITIA.adSystem.ShowBannerAd(true);
	}
	
	/// <summary>
	/// Settings and Goals hide the won window first. Coming back from either screen reloads the
	/// gameplay in OnTransitionToStart.
	/// </summary>
	void ButtonSettings()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		HidePuzzleWonWindow();
		
		NORVITIA.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay,
											  		MenuAdminBehavior.MenuType.Settings);
	}
	
	void ButtonGoals()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		HidePuzzleWonWindow();
		
		NORVITIA.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay,
											  		MenuAdminBehavior.MenuType.Goals);
	}
	
	// Game
	public void OnInitNewGame()
	{
		// 6x6 boards use the six-cell stretch helper, and every other type uses the nine-cell one.
		// Killer puzzles also fetch the combinations pool, but only the first time.
		if(NORVITIA.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
		{
			NORVITIA.gameBehavior.helperBoardStretch6.Setup();
		}
		else
		{
			NORVITIA.gameBehavior.helperBoardStretch9.Setup();
			
			if(NORVITIA.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
			{
				if(poolCombinations == null)
				{
					// Spawn combinations pool
					poolCombinations = PoolManager.Pools["Combinations"];
				}
			}
		}
		
		// Fill Visual board before game
		NORVITIA.gameBehavior.FillVisualBoardBeforePlay();
		
		// Autonotes?
		toggleAutoNotes.IsOn = GameOptions.enableAutoMarkup;
		
		// Undo
		UpdateUndoButton();
		// The undo and notes buttons are tinted to match the new game before play starts.
		UpdateNotesButton();
	}

	/// <summary>
	/// White when the game reports undos available and gray otherwise. It must be called after
	/// anything that changes the undo list, as Undo and restart do here.
	/// </summary>
	public void UpdateUndoButton()
	{
		if(NORVITIA.gameBehavior.hasUndos)
		{
			spriteButtonUndo.color = Color.white;
		}
		else
		{
			spriteButtonUndo.color = Color.gray;
		}			
	}
	
	/// <summary>
	/// Three states: gray when manual notes are not allowed, red when notes mode is on, and white
	/// otherwise.
	/// </summary>
	public void UpdateNotesButton()
	{
		if(GameOptions.allowManualMarkup)
		{
			if(GameOptions.markupModeOn)
            {
                   spriteButtonNotes.color = Color.red;
             }
			else
				spriteButtonNotes.color = Color.white;
		}
		else
			spriteButtonNotes.color = Color.gray;
	}
	
	/// <summary>
	/// When autonotes are on, the toggle is switched off first and passed to the toggle handler.
	/// Outside a daily challenge this turns them off in the game, so the auto-filled notes do not
	/// come back after clearing.
	/// </summary>
	void  ButtonClearAllNotes ()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		if(toggleAutoNotes.IsOn)
		{
			toggleAutoNotes.IsOn = false;
			ButtonToggleAutonotes();
		}
		
		NORVITIA.gameBehavior.ClearAllMarkups();
	}
	
	void ButtonShowWordokuWord()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		// While the second star is still available, revealing the word asks for confirmation
		// first. Once it is disabled, the word is revealed at once.
		if(!NORVITIA.gameBehavior.secondStarDisabled)
		{
			NORVITIA.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
										NORVITIA.textManager.GetText("ASK GET HINT"), 
	        	                 		NORVITIA.textManager.GetText("YES"), 
	        	                 		NORVITIA.textManager.GetText("NO"),
			                     		this.OnGetWordokuAnswer);
		}
		else // second star is destroyed!!
		{
			OnGetWordokuAnswer(MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM);
		}
	}
	
	/// <summary>
	/// On confirm, the word is revealed and the pause popup is closed.
	/// </summary>
	void OnGetWordokuAnswer(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			NORVITIA.gameBehavior.RevealWordokuWord();
			
			CloseIngamePopupMenu();
		}
	}
	
	/// <summary>
	/// Leaves for the Main menu without the won-window checks and shows the banner ad.
	/// </summary>
	void ButtonBackToMenu()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		NORVITIA.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay, 
											  		MenuAdminBehavior.MenuType.Main);	
		
		NORVITIA.adSystem.ShowBannerAd(true);
	}

	void ButtonRestart()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		// The pause popup is closed before the confirmation box opens, so the box is not shown
		// over it.
		CloseIngamePopupMenu();
		
		NORVITIA.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
									NORVITIA.textManager.GetText("ASK RESTART"),                                   
        	                 		NORVITIA.textManager.GetText("YES"), 
        	                 		NORVITIA.textManager.GetText("NO"),
									OnCompleteRestartChoice);
	}
	
	/// <summary>
	/// After a confirmed restart, the undo button is refreshed, since restarting can change whether
	/// undos exist.
	/// </summary>
	void OnCompleteRestartChoice(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			NORVITIA.gameBehavior.RestartPuzzle();		
			
			UpdateUndoButton();
		}
	}
	
	/// <summary>
	/// Hints are refused in daily challenges and after the puzzle is won. The full path is a yes/no
	/// box (only while the second star is available), then an OK box, then reveal mode on the
	/// board.
	/// </summary>
	void ButtonGetHint()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;

		if(NORVITIA.gameBehavior.puzzleSetup.isDailyChallenge)
			return;
		
		if(NORVITIA.gameBehavior.puzzleIsWon)
			return;
		
		if(!NORVITIA.gameBehavior.secondStarDisabled)
		{
			NORVITIA.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
										NORVITIA.textManager.GetText("ASK GET HINT"), 
	        	                 		NORVITIA.textManager.GetText("YES"), 
	        	                 		NORVITIA.textManager.GetText("NO"),
			                     		this.OnGetHintAnswer, null, true);
		}
		else // second star is destroyed!!
		{
			// With the second star already gone, the yes/no step is skipped and only the OK box is
			// shown, one frame later.
			StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(
				() => {	
					NORVITIA.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
			                     	NORVITIA.textManager.GetText("ASK REVEAL CELL"),
		        	                 		NORVITIA.textManager.GetText("OK"), 
		        	                 		"",
					OnRevealCellAnswer);
				}, 
				AdminBehavior.DelayedActionType.OneFrame, 0f));
		}
	}
	
	void OnGetHintAnswer(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			// The OK box is opened one frame later, after the yes/no box's own callback has
			// returned.
			StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(
				() => {	
					NORVITIA.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
			                     	NORVITIA.textManager.GetText("ASK REVEAL CELL"),
		        	                 		NORVITIA.textManager.GetText("OK"), 
		        	                 		"",
					                     	OnRevealCellAnswer);
				}, 
				AdminBehavior.DelayedActionType.OneFrame, 0f));
		}
		else
		{
			NORVITIA.messageBoxBehavior.Hide(true);
		}
	}
	
	/// <summary>
	/// Before reveal mode starts, notes mode is switched off through ButtonNotes so the next tap is
	/// not taken as a note. The gameplay menu is then closed.
	/// </summary>
	void OnRevealCellAnswer(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			if(GameOptions.markupModeOn)
				ButtonNotes();
			
			NORVITIA.gameBehavior.EnableReveal();
			
			CloseIngameGameplayMenu();
		}
	}
	
	/// <summary>
	/// Enabling autonotes costs the second star, so it needs a confirmation. Disabling needs none.
	/// In a daily challenge the toggle is inverted and the game is left unchanged.
	/// </summary>
	void ButtonToggleAutonotes()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		if(NORVITIA.gameBehavior.puzzleSetup.isDailyChallenge)
		{
			toggleAutoNotes.IsOn = !toggleAutoNotes.IsOn;
			return;
		}
		
		if(toggleAutoNotes.IsOn)
		{
			// When IsOn is true here, it is set back to false until the player confirms.
			// OnToggleAutoNotesAnswer then inverts it to true again.
			toggleAutoNotes.IsOn = !toggleAutoNotes.IsOn;

			// Check if second star is still active
			if(!NORVITIA.gameBehavior.secondStarDisabled)
			{
				NORVITIA.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
												  NORVITIA.textManager.GetText("ASK ENABLE AUTONOTES"),
			                 					  NORVITIA.textManager.GetText("YES"), 
			                 					  NORVITIA.textManager.GetText("NO"),
			                 					  OnToggleAutoNotesAnswer);
			}
			else
			{
				// Toggle Autonotes NOW if second star is destroyed!!!
				OnToggleAutoNotesAnswer(MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM);
			}
		}
		else
		{
			// When IsOn is already false, autonotes are switched off in the game right away.
			NORVITIA.gameBehavior.ToggleAutoNotes(toggleAutoNotes.IsOn);	
		}
	}
	
	/// <summary>
	/// On confirm, the toggle goes from false to true, and the game enables autonotes and disables
	/// the second star. Undo entries for note moves are then removed.
	/// </summary>
	void OnToggleAutoNotesAnswer(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			toggleAutoNotes.IsOn = !toggleAutoNotes.IsOn;
			NORVITIA.gameBehavior.ToggleAutoNotes(toggleAutoNotes.IsOn);
		
			NORVITIA.gameBehavior.secondStarDisabled = true;
			
			// Remove markup moves from undo
			NORVITIA.gameBehavior.RemoveMarkupUndos();
		}
	}
	
	/// <summary>
	/// Fills notes once only when automatic notes are disabled in the options. Otherwise the press
	/// does nothing and the menu stays open.
	/// </summary>
	void ButtonFillNotesOnce()
	{
		if(!GameOptions.enableAutoMarkup)
		{
			NORVITIA.gameBehavior.FillNotesOnStart(false);
			
			CloseIngameGameplayMenu();
		}
	}
	
	void ButtonCloseIngameGameplayMenu()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		CloseIngameGameplayMenu();
	}
	
	void ButtonCloseIngamePopupMenu()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		CloseIngamePopupMenu();
	}
	
	/// <summary>
	/// Shrinks the popup and fades the background over 0.2 seconds, and deactivates both 0.3
	/// seconds later. The flag is cleared and the timer unpaused right away. Passing true keeps the
	/// higher framerate, for closes that happen during a screen transition.
	/// </summary>
	void CloseIngamePopupMenu(bool dontLowerFramerate=false)
	{
		if(!_isShowingPopupMenu)
			return;
		
		// Close window
		float	tweenTime = 0.2f;

		Go.to(transIngamePopupMenu, tweenTime, new GoTweenConfig().scale(0f)
																		  .setEaseType(GoEaseType.SineIn));
		Go.to(spriteIngamePopupMenuDarkenedBackground, 0.2f, new GoTweenConfig().colorProp("color",new Color(0f,0f,0f,0f)));
		StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(() => { 
			transIngamePopupMenu.gameObject.SetActive(false);
			spriteIngamePopupMenuDarkenedBackground.gameObject.SetActive(false);
			
			if(!dontLowerFramerate)
			{
				NORVITIA.norvitiaPlatform.SetLowerFramerate();	
			}
			
			}, AdminBehavior.DelayedActionType.Seconds, tweenTime*1.5f));

		_isShowingPopupMenu = false;
		NORVITIA.gameBehavior.UnpauseTimer();
	}
	
	/// <summary>
	/// The same close sequence as CloseIngamePopupMenu, but for the gameplay-tools popup and its
	/// flag.
	/// </summary>
	void CloseIngameGameplayMenu(bool dontLowerFramerate=false)
	{
		if(!_isShowingGameplayMenu)
			return;
		
		// Close window
		float	tweenTime = 0.2f;

		Go.to(transIngameGameplayMenu, tweenTime, new GoTweenConfig().scale(0f)
																		  .setEaseType(GoEaseType.SineIn));
		Go.to(spriteIngamePopupMenuDarkenedBackground, 0.2f, new GoTweenConfig().colorProp("color",new Color(0f,0f,0f,0f)));
		StartCoroutine(NORVITIA.adminBehavior.DelayedCoroutine(() => { 
			transIngameGameplayMenu.gameObject.SetActive(false);
			spriteIngamePopupMenuDarkenedBackground.gameObject.SetActive(false);
			
			if(!dontLowerFramerate)
			{
				NORVITIA.norvitiaPlatform.SetLowerFramerate();	
			}
			
			}, AdminBehavior.DelayedActionType.Seconds, tweenTime*1.5f));
			
		_isShowingGameplayMenu = false;
		NORVITIA.gameBehavior.UnpauseTimer();
	}
	
	/// <summary>
	/// Opens the pause popup. Reveal mode is switched off so a later board tap is not taken as a
	/// reveal. The info line reads either the daily challenge text or the PUZZLE text with " # "
	/// and the level number, then the difficulty in parentheses, for example PUZZLE # 12 (Medium
	/// label).
	/// </summary>
	void ButtonMenu()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		NORVITIA.norvitiaPlatform.SetHigherFramerate();

		NORVITIA.gameBehavior.DisableReveal();
		
		// Show ingame window
		if(NORVITIA.gameBehavior.puzzleSetup.isDailyChallenge)
			textMenuPuzzleInfo.text = NORVITIA.textManager.GetText("DAILY CHALLENGE");
		else
		{
			textMenuPuzzleInfo.text = NORVITIA.textManager.GetText("PUZZLE") + " # ";
			textMenuPuzzleInfo.text += NORVITIA.gameBehavior.puzzleSetup.GetPuzzleLevelNo();
		}
		textMenuPuzzleInfo.text += " (";	
		switch(NORVITIA.gameBehavior.puzzleSetup.difficulty)
		{
			case PuzzleSetup.Difficulty.Easiest:
				textMenuPuzzleInfo.text += NORVITIA.textManager.GetText("BTN VERY EASY");
				break;
			case PuzzleSetup.Difficulty.Easier:
				textMenuPuzzleInfo.text += NORVITIA.textManager.GetText("BTN EASY");
				break;
			case PuzzleSetup.Difficulty.Medium:
				textMenuPuzzleInfo.text += NORVITIA.textManager.GetText("BTN MEDIUM");
				break;
			case PuzzleSetup.Difficulty.Harder:
				textMenuPuzzleInfo.text += NORVITIA.textManager.GetText("BTN HARD");
				break;
			case PuzzleSetup.Difficulty.Hardest:
				textMenuPuzzleInfo.text += NORVITIA.textManager.GetText("BTN VERY HARD");
				break;
			default: 
				NORVITIA.Log("Invalid difficulty type");
				break;
		}
		textMenuPuzzleInfo.text += ")";
		
		textMenuPuzzleInfo.Commit();
		
		// The popup grows from zero to full size over 0.3 seconds with a BackOut ease. The
		// background is activated and faded to 0.78 alpha over 0.2 seconds.
		transIngamePopupMenu.localScale = Vector3.zero;
		transIngamePopupMenu.gameObject.SetActive(true);							    
		Go.to(transIngamePopupMenu, 0.3f, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut));
		
		// Darken background
		spriteIngamePopupMenuDarkenedBackground.gameObject.SetActive(true);
		Go.to(spriteIngamePopupMenuDarkenedBackground, 0.2f, new GoTweenConfig().colorProp("color",new Color(0f,0f,0f,.78f)));
		
		_isShowingPopupMenu = true;
		NORVITIA.gameBehavior.PauseTimer();
	}
	
	/// <summary>
	/// Opens the gameplay-tools popup. In a daily challenge, the hint button and the autonotes
	/// label are grayed, matching the handlers that refuse those actions there. The tip text
	/// depends on whether the puzzle is Killer.
	/// </summary>
	void ButtonGameplayMenu()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		NORVITIA.norvitiaPlatform.SetHigherFramerate();
		
		NORVITIA.gameBehavior.DisableReveal();
		
		if(NORVITIA.gameBehavior.puzzleSetup.isDailyChallenge)
		{
			// Grey out hint button
			spriteButtonGetHint.color = Color.gray;
            textToggleAutoNotes.color = Color.gray;
		}
		else
		{
			// Allow hints
			spriteButtonGetHint.color = Color.white;
            textToggleAutoNotes.color = Color.white;
		}
			
		// Get tip text depending on sudoku type
		if(NORVITIA.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
			textMenuGameplay.text = NORVITIA.textManager.GetText("GAMETIP KILLER 1");
		else
			textMenuGameplay.text = NORVITIA.textManager.GetText("GAMETIP OVERALL 1");
		
		// maxChars is set to the tip's length before Commit, so the whole tip is built in the
		// mesh.
		if(textMenuGameplay.text != null)
			textMenuGameplay.maxChars = textMenuGameplay.text.Length;		
		textMenuGameplay.Commit();
		
		transIngameGameplayMenu.localScale = Vector3.zero;
		transIngameGameplayMenu.gameObject.SetActive(true);							    
		Go.to(transIngameGameplayMenu, 0.3f, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut));
		
		// Darken background
		spriteIngamePopupMenuDarkenedBackground.gameObject.SetActive(true);
		Go.to(spriteIngamePopupMenuDarkenedBackground, 0.2f, new GoTweenConfig().colorProp("color",new Color(0f,0f,0f,.78f)));
		
		_isShowingGameplayMenu = true;
		NORVITIA.gameBehavior.PauseTimer();
	}
	
	/// <summary>
	/// Handles the back key in priority order: an open message box, the pause popup, the tools
	/// popup, a won puzzle (exit to Main), the quick-help box, and otherwise opening the pause
	/// popup.
	/// </summary>
	public override void OnBackButtonPressed ()
	{ 
		if(NORVITIA.messageBoxBehavior.isActive)
		{
			NORVITIA.messageBoxBehavior.Hide();
		}
		else if(_isShowingPopupMenu)
		{
			// Close menu
			CloseIngamePopupMenu();
		}
		else if(_isShowingGameplayMenu)
		{
			// Close menu
			CloseIngameGameplayMenu();
		}
		else if(NORVITIA.gameBehavior.puzzleIsWon)
		{
			// Exit to MainMenu WON
			ButtonWonMainMenu();
		}
		else if(mbQuickHelp.isActive)
		{
			mbQuickHelp.Hide();
		}
		else
		{
			// Show Menu
			ButtonMenu();
		}
	}

	/// <summary>
	/// Ignored after a win and while either message box is open. Otherwise it opens the pause
	/// popup, or closes it if it is showing.
	/// </summary>
	public override void OnMenuButtonPressed ()
	{
		if(!NORVITIA.gameBehavior.puzzleIsWon && !mbQuickHelp.isActive && !NORVITIA.messageBoxBehavior.isActive)
		{
			if(!_isShowingPopupMenu)
			{
				ButtonMenu();
			}
			else
			{
				CloseIngamePopupMenu();
			}
		}
	}
	
	/// <summary>
	/// Reveal mode is switched off first. Notes mode can only be switched when manual notes are
	/// allowed.
	/// </summary>
	void ButtonNotes ()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		NORVITIA.gameBehavior.DisableReveal();
		
		if(GameOptions.allowManualMarkup)
			NORVITIA.gameBehavior.ClickedNotesButton();
	}
	
	/// <summary>
	/// Every number press switches off reveal mode before the game handles the index.
	/// </summary>
	void ClickedNumberButton(int index)
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		NORVITIA.gameBehavior.DisableReveal();
		
		NORVITIA.gameBehavior.ClickedNumberButton(index);
	}
	
	void ButtonUndo ()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		NORVITIA.gameBehavior.DisableReveal();
		
		if(!NORVITIA.gameBehavior.hasUndos)
			return;
		
		NORVITIA.gameBehavior.Undo();
		
		UpdateUndoButton();
	}
	
	/// <summary>
	/// Index 0 clears a cell. If notes mode is on, it is switched off first, so the clear applies
	/// to the cell value and not to a note.
	/// </summary>
	void ButtonX()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		if(GameOptions.markupModeOn)
			NORVITIA.gameBehavior.ClickedNotesButton();
		
		ClickedNumberButton(0);
	}
	
	/// <summary>
	/// Button1 to Button9 each pass their own digit as the index to ClickedNumberButton.
	/// </summary>
	void Button1()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		ClickedNumberButton(1);
	}
	
	void Button2()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		ClickedNumberButton(2);
	}
	
	void Button3()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		ClickedNumberButton(3);
	}
	
	void Button4()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		ClickedNumberButton(4);
	}
	
	void Button5()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		ClickedNumberButton(5);
	}
	
	void Button6()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		ClickedNumberButton(6);
	}
	
	void Button7()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		ClickedNumberButton(7);
	}
	
	void Button8()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		ClickedNumberButton(8);
	}
	
	void Button9()
	{
		if(NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		ClickedNumberButton(9);
	}
}
