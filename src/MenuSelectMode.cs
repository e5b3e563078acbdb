/*
 * Lets the player pick a puzzle type and a difficulty from two pop-up lists, then starts a game,
 * resumes a saved one, opens pack selection or starts a daily challenge. The choice lives in
 * selectedType and selectedDifficulty. OnTransitionToStart restores both from Globals.savegame,
 * and SelectNewMode and SelectNewDifficulty update the labels, tick marks and saved values. The
 * start and see-all buttons copy the choice into the shared Globals.gameBehavior.puzzleSetup.
 * Easier and Harder are kept to the classic type: changing type demotes them, and the difficulty
 * list hides them. Both lists share one dark backdrop; they open with scale and colour tweens and
 * close through CloseCombo.
 */
using UnityEngine;
using Norvitia;

public class MenuSelectMode : MenuBaseBehavior
{
    public tk2dTextMesh textMode;
    public tk2dTextMesh textDifficulty;
    public GameObject goCheckClassic;
    public GameObject goCheckMini;
    public GameObject goCheckWordoku;
    public GameObject goCheckKiller;
    /// <summary>
    /// Tick marks, one per choice in each list; the selection methods turn off all of a list's
    /// marks and then turn on only the chosen one.
    /// </summary>
    public GameObject goCheckEasiest;
    public GameObject goCheckEasier;
    public GameObject goCheckMedium;
    public GameObject goCheckHarder;
    public GameObject goCheckHardest;
    /// <summary>
    /// Roots of the type and difficulty lists. Their activeSelf is what the back button and leaving
    /// the menu test to see whether a list is open.
    /// </summary>
    public Transform transComboMode;
    public Transform transComboDiff;
    /// <summary>
    /// Difficulty buttons, moved or hidden in ButtonComboDifficulty depending on whether classic is
    /// selected.
    /// </summary>
    public Transform transButtonEasiest;
    public Transform transButtonEasier;
    public Transform transButtonMedium;
    public Transform transButtonHarder;
    public Transform transButtonHardest;
    public tk2dTiledSprite spriteComboBlackBack;
    public GuiAnchor anchorSeeAllButton;

	/// <summary>
	/// Both choices are overwritten from the savegame each time the menu opens, so these initial
	/// values only matter before that.
	/// </summary>
	private PuzzleSetup.SudokuType selectedType;
    private PuzzleSetup.Difficulty selectedDifficulty = PuzzleSetup.Difficulty.Easiest;

//-----------------------------------------------------
void Start ()
{
    // Premium builds set the see-all button's anchor y offset to 60 and run Setup on the anchor
    // again; other builds keep the inspector value.
    if (Globals.norvitiaPlatform.IsPremiumVersion()) {
        anchorSeeAllButton.anchorOffset.y = 60;
        anchorSeeAllButton.Setup();
    }
            
}

//-----------------------------------------------------
public override void OnBackButtonPressed()
{
    // Each press closes one layer only. An open message box goes first, then an open type list,
    // then an open difficulty list, and only when none is open does the menu go back to the main
    // menu.
    if (Globals.messageBoxBehavior.isActive) {
        // We are showing a message box - hide it!
        Globals.messageBoxBehavior.Hide();
        return;
    }

    if (transComboMode.gameObject.activeSelf) {
        // A closing list stays active until its shrink tween ends and one more frame passes, so a
        // press during that time calls CloseCombo on it again.
        CloseCombo(transComboMode);
    } else if (transComboDiff.gameObject.activeSelf) {
        CloseCombo(transComboDiff);
    } else {
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectMode, MenuAdminBehavior.MenuType.Main);
    }
}

//-----------------------------------------------------
public override void OnMenuButtonPressed()
{
    if (Globals.messageBoxBehavior.isActive) {
        return;
    }
}

//-----------------------------------------------------
void ButtonBack()
{
    OnBackButtonPressed();
}

//-----------------------------------------------------
void ButtonStartGame()
{
    // The selection is copied into the shared setup before the save check, so either path that
    // follows, a direct transition or a choice in the prompt, starts from this type and
    // difficulty.
    Globals.gameBehavior.puzzleSetup.sudokuType = selectedType;
    Globals.gameBehavior.puzzleSetup.difficulty = selectedDifficulty;
    Globals.gameBehavior.puzzleSetup.packNo = Globals.gameBehavior.puzzleSetup.GetNextLevelPack();
    Globals.gameBehavior.puzzleSetup.levelNo = Globals.gameBehavior.puzzleSetup.GetNextLevel();

    // See if we have a savegame for this puzzle
    bool foundSavegame = false;
    string savegame = null;
    // Each type has its own saved-game string, and only the one matching the selected type is
    // checked; it counts only if it passes IsValidString(10).
    if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku9x9 &&
        Globals.savegame.currentClassicGame.IsValidString(10)) {
        savegame = Globals.savegame.currentClassicGame;
        foundSavegame = true;
    }
    if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6 &&
        Globals.savegame.current6x6Game.IsValidString(10)) {
        savegame = Globals.savegame.current6x6Game;
        foundSavegame = true;
    }
    if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku &&
        Globals.savegame.currentWordokuGame.IsValidString(10)) {
        savegame = Globals.savegame.currentWordokuGame;
        foundSavegame = true;
    }
    if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer &&
        Globals.savegame.currentKillerGame.IsValidString(10)) {
        savegame = Globals.savegame.currentKillerGame;
        foundSavegame = true;
    }
            
    if (foundSavegame) {
        // Get the text prompt for finding a game already in progress
        string text = Globals.textManager.GetText("HAVE PROGRESS");

        // See if we find a type
        if (savegame != null) {
            string typeDiffString = "";
            // The prompt's #PROGRESS-STRING# placeholder becomes the PUZZLE text, then " # 12 ("
            // for level 12, then the difficulty text, all read from the saved game's metadata.
            PuzzleSetup ps = Globals.gameBehavior.ExtractMetaDataFromSavegame(savegame);
            if (ps != null) {
                typeDiffString += Globals.textManager.GetText("PUZZLE") + " # " + ps.GetPuzzleLevelNo();
                typeDiffString += " (" + ps.GetDifficultyText() + ")";
                text = text.Replace("#PROGRESS-STRING#", typeDiffString);
            }
        } else {
            text = text.Replace("#PROGRESS-STRING#", "");
        }

        // The result callback resumes on CONFIRM and starts a new puzzle on any other result; the
        // second callback runs the back handler, which hides the box while it is active.
        Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
                                       text,
                                       Globals.textManager.GetText("YES"),
                                       Globals.textManager.GetText("NO"),
                                       OnMsgCompleteResume,
                                       OnStartGameClickedOutside);
    } else {
        // No saved game of this type exists, so gameplay opens straight away with the setup filled
        // in above.
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectMode,
                                                   MenuAdminBehavior.MenuType.Gameplay);
    }
	
}

//-----------------------------------------------------
void OnStartGameClickedOutside()
{
    OnBackButtonPressed();
}

//-----------------------------------------------------
void OnMsgCompleteResume(MessageBoxBehaviour.MSGBOX_RESULT result)
{
    // See what result we got!
    if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM) {
        // Continue with previous puzzle!
        Globals.gameBehavior.LoadGameplay();

        // The transition starts only after LoadGameplay has been called, and it keeps the type and
        // difficulty copied in ButtonStartGame.
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectMode,
                                                  	MenuAdminBehavior.MenuType.Gameplay);
    } else {
        // Create new puzzle
        Globals.gameBehavior.IncreaseCurrentPlayedLevel();
        // In the free version the played-level counter wraps to 0 once it reaches
        // highestFreeLevel: with a limit of 50, a counter raised to 50 becomes 0.
        if (!Globals.norvitiaPlatform.IsPremiumVersion()) {
            // This is the free version. Check highest available free level!
            if (Globals.gameBehavior.CurrentPlayedLevel >= Globals.norvitiaPlatform.highestFreeLevel) {
                Globals.gameBehavior.CurrentPlayedLevel = 0;
            }
        }

        // A counter of 0 restarts at pack 1, level 0 of level set 0. Any other value asks the
        // setup for the next pack and level and picks the set from the pack: pack 10 or higher
        // gives set 1, and pack 9 gives set 0.
        if (Globals.gameBehavior.CurrentPlayedLevel == 0) {
            Globals.gameBehavior.puzzleSetup.packNo = 1;
            Globals.gameBehavior.puzzleSetup.levelNo = 0;
            Globals.gameBehavior.puzzleSetup.levelSet = 0;
        } else {
            Globals.gameBehavior.puzzleSetup.packNo = Globals.gameBehavior.puzzleSetup.GetNextLevelPack();
            Globals.gameBehavior.puzzleSetup.levelNo = Globals.gameBehavior.puzzleSetup.GetNextLevel();
            if (Globals.gameBehavior.puzzleSetup.packNo > 9) {
                // This is level set one!
                Globals.gameBehavior.puzzleSetup.levelSet = 1;
            } else {
                Globals.gameBehavior.puzzleSetup.levelSet = 0;
            }
        }

        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectMode,
                                                  	MenuAdminBehavior.MenuType.Gameplay);

    }
}

//-----------------------------------------------------
void ButtonComboGameMode()
{
    // Opening grows the list from zero scale to full size in 0.35 s and darkens the backdrop to
    // 80% black in 0.2 s; a list that is already open is left as it is.
    if (!transComboMode.gameObject.activeSelf) {
        transComboMode.gameObject.SetActive(true);
        Go.to(transComboMode, 0.35f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.SineOut));
        spriteComboBlackBack.gameObject.SetActive(true);
        Go.to(spriteComboBlackBack, 0.2f, new GoTweenConfig().colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.8f)));
    }

    // The tick for the current type is turned on here because OnTransitionToStart turns every tick
    // off; ticks for other types are cleared by SelectNewMode, not here.
    switch (selectedType) {
    case  PuzzleSetup.SudokuType.Sudoku9x9:
        goCheckClassic.SetActive(true);
        break;

    case  PuzzleSetup.SudokuType.Sudoku6x6:
        goCheckMini.SetActive(true);
        break;

    case  PuzzleSetup.SudokuType.Wordoku:
        goCheckWordoku.SetActive(true);
        break;

    case  PuzzleSetup.SudokuType.Killer:
        goCheckKiller.SetActive(true);
        break;
        
    default:
        break;
    }
}

//-----------------------------------------------------
void ButtonComboDifficulty()
{
    if (!transComboDiff.gameObject.activeSelf) {
        transComboDiff.gameObject.SetActive(true);
        Go.to(transComboDiff, 0.35f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.SineOut));
        spriteComboBlackBack.gameObject.SetActive(true);
        Go.to(spriteComboBlackBack, 0.2f, new GoTweenConfig().colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.8f)));
    }

    // As with the type list, the current difficulty's tick is turned on each time the list opens.
    switch (selectedDifficulty) {
    case PuzzleSetup.Difficulty.Easiest:
        goCheckEasiest.SetActive(true);
        break;
        
    case PuzzleSetup.Difficulty.Easier:
        goCheckEasier.SetActive(true);
        break;
        
    case PuzzleSetup.Difficulty.Medium:
        goCheckMedium.SetActive(true);
        break;
        
    case PuzzleSetup.Difficulty.Harder:
        goCheckHarder.SetActive(true);
        break;
        
    case PuzzleSetup.Difficulty.Hardest:
        goCheckHardest.SetActive(true);
        break;
        
    default:
        break;
    }

    // Non-classic types hide Easier and Harder and close up the remaining three at y 100, 0 and
    // -100. Classic spreads all five with Easiest at 200 and Hardest at -200, leaving the hidden
    // pair's positions unchanged.
    if (selectedType != PuzzleSetup.SudokuType.Sudoku9x9) {
        // Disable easier and harder!
        transButtonEasiest.SetY(+100);
        transButtonEasier.gameObject.SetActive(false);
        transButtonMedium.SetY(0);
        transButtonHarder.gameObject.SetActive(false);
        transButtonHardest.SetY(-100);
    } else {
        // Enable easier and harder!
        transButtonEasiest.SetY(+200);
        transButtonEasier.gameObject.SetActive(true);
        transButtonMedium.SetY(0);
        transButtonHarder.gameObject.SetActive(true);
        transButtonHardest.SetY(-200);
    }
}

//-----------------------------------------------------
void CloseCombo(Transform transCombo)
{
    // Shrinks the list to zero over 0.35 s after a 0.1 s delay; when that ends, one more frame
    // passes before the list and the shared backdrop are deactivated. The backdrop fades to clear
    // over 0.2 s in parallel, so it is already transparent when it is switched off.
    Go.to(transCombo, 0.35f, new GoTweenConfig().setDelay(0.1f).scale(Vector3.zero).setEaseType(GoEaseType.SineIn).onComplete(delegate() {
        StartCoroutine(Globals.adminBehavior.DelayedCoroutine(delegate() {
            transCombo.gameObject.SetActive(false);
            spriteComboBlackBack.gameObject.SetActive(false);
        }, AdminBehavior.DelayedActionType.OneFrame));
    }));
    Go.to(spriteComboBlackBack, 0.2f, new GoTweenConfig().colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.0f)).setDelay(0.1f));
}

//-----------------------------------------------------
void ButtonClassic()
{
    SelectNewMode(PuzzleSetup.SudokuType.Sudoku9x9);
    // Each list choice first records the selection and then closes the list it came from.
    CloseCombo(transComboMode);
}

//-----------------------------------------------------
void ButtonMini()
{
    SelectNewMode(PuzzleSetup.SudokuType.Sudoku6x6);
    CloseCombo(transComboMode);
}

//-----------------------------------------------------
void ButtonWordoku()
{
    SelectNewMode(PuzzleSetup.SudokuType.Wordoku);
    CloseCombo(transComboMode);
}

//-----------------------------------------------------
void ButtonKiller()
{
    SelectNewMode(PuzzleSetup.SudokuType.Killer);
    CloseCombo(transComboMode);
}

//-----------------------------------------------------
void ButtonDiffEasiest()
{
    SelectNewDifficulty(PuzzleSetup.Difficulty.Easiest);
    CloseCombo(transComboDiff);
}

//-----------------------------------------------------
void ButtonDiffEasier()
{
    // Easier is refused outside classic, and the list stays open because CloseCombo is skipped
    // too; ButtonDiffHarder does the same for Harder.
    if (selectedType != PuzzleSetup.SudokuType.Sudoku9x9) {
        // Not classic, light out Easier mode!
        return;
    }

    SelectNewDifficulty(PuzzleSetup.Difficulty.Easier);
    CloseCombo(transComboDiff);
}

//-----------------------------------------------------
void ButtonDiffMedium()
{
    SelectNewDifficulty(PuzzleSetup.Difficulty.Medium);
    CloseCombo(transComboDiff);
}

//-----------------------------------------------------
void ButtonDiffHarder()
{
    if (selectedType != PuzzleSetup.SudokuType.Sudoku9x9) {
        // Not classic, light out Harder mode!
        return;
    }

    SelectNewDifficulty(PuzzleSetup.Difficulty.Harder);
    CloseCombo(transComboDiff);
}

//-----------------------------------------------------
void ButtonDiffHardest()
{
    SelectNewDifficulty(PuzzleSetup.Difficulty.Hardest);
    CloseCombo(transComboDiff);
}

//-----------------------------------------------------
void SelectNewMode(PuzzleSetup.SudokuType newType)
{
    // All four ticks are cleared, then the label and tick for the chosen type are set; a value
    // outside the four cases leaves the label unchanged and no tick on.
    selectedType = newType;

    // Update UI
    goCheckClassic.SetActive(false);
    goCheckMini.SetActive(false);
    goCheckWordoku.SetActive(false);
    goCheckKiller.SetActive(false);
    
    switch (selectedType) {
    case PuzzleSetup.SudokuType.Sudoku9x9:
        textMode.text = Globals.textManager.GetText("CLASSIC");
        goCheckClassic.SetActive(true);
        break;
        
    case PuzzleSetup.SudokuType.Sudoku6x6:
        textMode.text = Globals.textManager.GetText("MINI");
        goCheckMini.SetActive(true);
        break;
        
    case PuzzleSetup.SudokuType.Wordoku:
        textMode.text = Globals.textManager.GetText("WORDOKU");
        goCheckWordoku.SetActive(true);
        break;
        
    case PuzzleSetup.SudokuType.Killer:
        textMode.text = Globals.textManager.GetText("KILLER");
        goCheckKiller.SetActive(true);
        break;
    }
            
    // Keeps the classic-only rule: moving from classic with Easier to any other type selects
    // Easiest, and Harder becomes Hardest, which SelectNewDifficulty also saves.
    if (selectedType != PuzzleSetup.SudokuType.Sudoku9x9) {
        // Make sure easier and harder is not selected...
        if (selectedDifficulty == PuzzleSetup.Difficulty.Easier) {
            SelectNewDifficulty(PuzzleSetup.Difficulty.Easiest);
        }
        if (selectedDifficulty == PuzzleSetup.Difficulty.Harder) {
            SelectNewDifficulty(PuzzleSetup.Difficulty.Hardest);
        }
    }

    // Saved as an int so OnTransitionToStart can cast it back when the menu opens again.
    Globals.savegame.currentPlayedMode = (int)selectedType;
}

//-----------------------------------------------------
void ButtonSeeAllPuzzles()
{
    // Pack selection reads the type and difficulty from the shared setup for its description text,
    // so both are copied before the transition.
    Globals.gameBehavior.puzzleSetup.sudokuType = selectedType;
    Globals.gameBehavior.puzzleSetup.difficulty = selectedDifficulty;
    Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectMode,
                                                MenuAdminBehavior.MenuType.SelectPack);
}

//-----------------------------------------------------
void SelectNewDifficulty(PuzzleSetup.Difficulty newDifficulty)
{
    // Mirrors SelectNewMode for the five difficulties: all ticks are cleared, the chosen label and
    // tick are set, and the value is saved as an int for the next opening.
    selectedDifficulty = newDifficulty;

    // Update UI
    goCheckEasiest.SetActive(false);
    goCheckEasier.SetActive(false);
    goCheckMedium.SetActive(false);
    goCheckHarder.SetActive(false);
    goCheckHardest.SetActive(false);
    
    switch (selectedDifficulty) {
    case PuzzleSetup.Difficulty.Easiest:
        textDifficulty.text = Globals.textManager.GetText("DIFF EASIEST");
        goCheckEasiest.SetActive(true);
        break;
        
    case PuzzleSetup.Difficulty.Easier:
        textDifficulty.text = Globals.textManager.GetText("DIFF EASIER");
        goCheckEasier.SetActive(true);
        break;
        
    case PuzzleSetup.Difficulty.Medium:
        textDifficulty.text = Globals.textManager.GetText("DIFF MEDIUM");
        goCheckMedium.SetActive(true);
        break;
        
    case PuzzleSetup.Difficulty.Harder:
        textDifficulty.text = Globals.textManager.GetText("DIFF HARDER");
        goCheckHarder.SetActive(true);
        break;
        
    case PuzzleSetup.Difficulty.Hardest:
        textDifficulty.text = Globals.textManager.GetText("DIFF HARDEST");
        goCheckHardest.SetActive(true);
        break;
    }
            
    Globals.savegame.currentPlayedDifficulty = (int)selectedDifficulty;
}

//-----------------------------------------------------
void ButtonDailyChallenge()
{
    // See if we already have a savegame
    if (Globals.savegame.currentDailyGame.IsValidString(10)) {
        // Get the text prompt for finding a game already in progress
        string text = Globals.textManager.GetText("HAVE PROGRESS");

        // See if we find a type
        string typeDiffString = "";
        
        // The daily challenge keeps its own saved game, apart from the per-type ones. When that
        // game passes IsValidString(10), the prompt names only its type text, read from its
        // metadata.
        string savegame = Globals.savegame.currentDailyGame;
        if (savegame != null) {
            PuzzleSetup ps = Globals.gameBehavior.ExtractMetaDataFromSavegame(savegame);
            if (ps != null) {
                typeDiffString += ps.GetTypeText();
                text = text.Replace("#PROGRESS-STRING#", typeDiffString);
            }
        } else {
            text = text.Replace("#PROGRESS-STRING#", "");
        }

        // The result goes to OnMsgCompleteResumeDaily; unlike the normal start prompt, no second
        // callback is given.
        Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
                                        text,
                                        Globals.textManager.GetText("YES"),
                                        Globals.textManager.GetText("NO"),
                                        OnMsgCompleteResumeDaily,
                                        null, true);
    } else {
        // No savegame, just start a new daily challenge!
        AskAboutNewDailyPuzzle();
    }
}

//-----------------------------------------------------
void OnMsgCompleteResumeDaily(MessageBoxBehaviour.MSGBOX_RESULT result)
{
    // See what result we got!
    if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM) {
        // Continue with previous puzzle!
        Globals.messageBoxBehavior.Hide(true);
        CloseCombo(transComboMode);
        // The daily flag, which is cleared each time this menu opens, is set again before
        // LoadGameplay runs.
        Globals.gameBehavior.puzzleSetup.isDailyChallenge = true;
        Globals.gameBehavior.LoadGameplay();
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectMode,
                                                   MenuAdminBehavior.MenuType.Gameplay);
    } else {
        // Declining a resume goes on to the new-puzzle prompt one frame later, through the
        // coroutine runner on adminBehavior, so that prompt is shown after this result callback
        // has returned.
        Globals.adminBehavior.StartCoroutine(Globals.adminBehavior.DelayedCoroutine(delegate() {
            AskAboutNewDailyPuzzle();
        }, AdminBehavior.DelayedActionType.OneFrame));
    }
	
}

//-----------------------------------------------------
void AskAboutNewDailyPuzzle()
{
    string filename = "";
    string text = "";
    PuzzleSetup.SudokuType theType = PuzzleSetup.SudokuType.Sudoku9x9;
    PuzzleSetup.Difficulty theDiff = PuzzleSetup.Difficulty.Easiest;
    int levelno = 0;
    // dailyOptions is reset to 0 before GetDailyPuzzleDetails(-1, ...) fills in the file name,
    // type, difficulty, prompt text and level number used by the prompt and StartDailyPuzzle.
    Globals.gameBehavior.puzzleSetup.dailyOptions = 0;
    Globals.gameBehavior.GetDailyPuzzleDetails(-1, out filename, out theType, out theDiff, out text, out levelno);

    Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
                                    text,
                                    Globals.textManager.GetText("YES"),
                                    Globals.textManager.GetText("NO"),
                                    delegate(MessageBoxBehaviour.MSGBOX_RESULT result){
                                        // The lambda captures the values filled in above; only
                                        // CONFIRM starts the puzzle, and any other result leaves
                                        // this menu as it is.
                                        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM) {
                                            StartDailyPuzzle(filename, theType, levelno, theDiff);
                                        }
                                    }, null, false);
	
}

//-----------------------------------------------------
void StartDailyPuzzle(string filename, PuzzleSetup.SudokuType theType, int levelno, PuzzleSetup.Difficulty theDiff)
{
    CloseCombo(transComboMode);
    
    // We got to make sure level number is 1-based!
    if (levelno > 99) {
        // Level numbers above 99 fall back to 1, so 100 becomes 1, while 99 and below pass through
        // unchanged.
        levelno = 1;
    }
    Globals.gameBehavior.puzzleSetup.dailyFilename = filename;
    Globals.gameBehavior.puzzleSetup.sudokuType = theType;
    Globals.gameBehavior.puzzleSetup.levelNo = levelno;
    // Daily puzzles always use pack 1; the file name, type, difficulty and level come from
    // GetDailyPuzzleDetails.
    Globals.gameBehavior.puzzleSetup.packNo = 1;
    Globals.gameBehavior.puzzleSetup.difficulty = theDiff;
    Globals.gameBehavior.puzzleSetup.isDailyChallenge = true;
    // The day is recorded in the savegame, and the daily manager's new-puzzle call runs before the
    // gameplay transition starts.
    Globals.savegame.dayOfCurrentDailyGame = Globals.gameBehavior.GetDailyDay();
    Globals.dailyManager.StartNewPuzzle();

    Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectMode,
                                                MenuAdminBehavior.MenuType.Gameplay);
}

//-----------------------------------------------------
public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
{
    // Both lists start at zero scale so their opening tween grows them from nothing.
    transComboMode.localScale = Vector3.zero;
    transComboDiff.localScale = Vector3.zero;

	// The stored ints are cast back to enums. Running them through SelectNewMode and
	// SelectNewDifficulty sets the labels, enforces the classic-only rule and writes the values
	// back to the savegame.
	selectedType = (PuzzleSetup.SudokuType)Globals.savegame.currentPlayedMode;
	selectedDifficulty = (PuzzleSetup.Difficulty)Globals.savegame.currentPlayedDifficulty;
	
	// First select the actual modes and difficulty
	SelectNewMode(selectedType);
	SelectNewDifficulty(selectedDifficulty);
	
	// Turn off all checked icons
	goCheckClassic.SetActive(false);
	// All ticks are turned off after the selection calls turned the chosen ones on; opening a list
	// turns the current one back on.
	goCheckMini.SetActive(false);
	goCheckWordoku.SetActive(false);
	goCheckKiller.SetActive(false);
	goCheckEasiest.SetActive(false);
	goCheckEasier.SetActive(false);
	goCheckMedium.SetActive(false);
	goCheckHarder.SetActive(false);
	goCheckHardest.SetActive(false);

    // Cleared on every opening so a normal start from here is not flagged as daily; the daily
    // paths set it again.
    Globals.gameBehavior.puzzleSetup.isDailyChallenge = false;
}

//-----------------------------------------------------
public override void OnTransitionFromStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
{
    // Leaving the menu hides any message box and closes whichever list is still open.
    if (Globals.messageBoxBehavior.isActive) {
        Globals.messageBoxBehavior.Hide();
    }

    if (transComboMode.gameObject.activeSelf) {
        CloseCombo(transComboMode);
    }
    if (transComboDiff.gameObject.activeSelf) {
        CloseCombo(transComboDiff);
    }
}

}
