/*
 * Runs one sudoku game for four variants: classic 9x9, 6x6, letter-based wordoku, and killer with
 * summed cages. A puzzle is loaded from a level text file or a saved string into a CurrentPuzzle,
 * which holds the original, correct and current digits plus per-cell note flags, and is mirrored
 * into reused tk2d text meshes. Taps, long presses, drags and a polled mouse fallback feed
 * InsertNumber, and each change ends in UpdatePuzzleBoard, which refreshes notes, colours and the
 * win check that leads to PuzzleWon. Init needs the model to exist first, and Awake publishes the
 * instance as Globals.gameBehavior, which many methods use to reach their own state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Norvitia;
using PathologicalGames;
/// <summary>
/// One instance drives the whole board. Cells are addressed as [x, y] with x as the column and y as
/// the row, and that order holds in every grid, text-mesh array and save string in this class.
/// </summary>
public class GameBehavior : NorvitiaMonoBehaviour
{
    // Constants
    public const int MaxNumColumns = 9;
    public const int MaxNumRows = 9;
    /// <summary>
    /// 81 cells, the size of the largest board. The text-mesh grids are always built at this size
    /// even when a 6x6 puzzle is shown.
    /// </summary>
    private const int TotalNumNumbers = MaxNumColumns * MaxNumRows;
    private const float PuzzlePixelWidth = 640.0f;
    private const float PuzzlePixelHeight = 640.0f;
    /// <summary>
    /// 640 / 9, about 71.11 pixels. In this class it and its half (about 35.56) are used only to
    /// place killer cage sum labels.
    /// </summary>
    private const float CellPixelSize = PuzzlePixelWidth / MaxNumColumns;
    private const float HalfCellPixelSize = CellPixelSize / 2.0f;
	public const string LEADERBOARDS_ID = "YOUR_LEADERBOARD_ID";
	public const string LEADERBOARDS_GAMESERVICES_ID = "XXX";

    // Variables
    public Transform prefabNumber;
    public Transform prefabMarkup;
    public Transform prefabKillerSum;
    public Transform transPuzzle;
    public Transform transPuzzle6x6;
    public Transform transMarkups;
    public Transform transNumbersObject;
    public Transform transKillerSumsParent;

    // Aspect ratio helpers
    public HelperBoardStretch helperBoardStretch9;
    public HelperBoardStretch helperBoardStretch6;

    // Cell selection transforms
    public Transform transCellSelection;
    public Transform transCellSelectionHor1;
    public Transform transCellSelectionHor2;
    public Transform transCellSelectionVer1;
    public Transform transCellSelectionVer2;
    // Cell selection sprites
    public tk2dTiledSprite spriteCellSelectionHor1;
    public tk2dTiledSprite spriteCellSelectionHor2;
    public tk2dTiledSprite spriteCellSelectionVer1;
    public tk2dTiledSprite spriteCellSelectionVer2;

    /// <summary>
    /// Indexed by button number minus one, so index 0 holds the button for 1. Built once in Init
    /// from tempNumberButtons and kept for later games.
    /// </summary>
    private NumberButton[] numberButtons;
    /// <summary>
    /// Collects buttons as they register through AddNumberButton, in any order. Init sorts them
    /// into numberButtons the first time it runs.
    /// </summary>
    private List<NumberButton> tempNumberButtons = new List<NumberButton>();

    public bool puzzleIsWon { get; private set; }
    /// <summary>
    /// True between EnableReveal and the next tap or DisableReveal. While it is set, a tap on an
    /// empty cell fills in the answer instead of the selected number.
    /// </summary>
    private bool isSelectingCellForReveal;

    /// <summary>
    /// -1 means no number is selected. In cell-first input mode it is set only for the length of
    /// one board refresh, so that cells holding that number get the highlight colour.
    /// </summary>
    public int currentSelectedNumber { get; private set; }
    /// <summary>
    /// (-1, -1) means no cell is selected. Only cell-first input mode sets it, through SelectCell.
    /// </summary>
    public Vector2 currentSelectedCell { get; private set; }
    private WordokuGameData currentWordoku;
    /// <summary>
    /// Stops the finished-level ad from being prepared more than once per puzzle. It is reset by
    /// Init, RestartPuzzle and StartNextLevel.
    /// </summary>
    private bool hasCachedAd;

    /// <summary>
    /// Set by a long press so that the tap the gesture system reports when the finger lifts is
    /// swallowed once in OnTap.
    /// </summary>
    private bool hasLongPressed;
    /// <summary>
    /// The cell whose cage combinations are on screen, or (-1, -1). ShowCombinationsWindow compares
    /// against it to avoid rebuilding the same window for a repeated tap.
    /// </summary>
    private Vector2 currentCombinationShowing = new Vector2(-1, -1);
    CombinationWindowBehavior currentCombinationWindow;
    /// <summary>
    /// Id of the cage currently tinted for the combinations window, or -1. It is used to restore
    /// that cage's normal colours when another cage is picked or the window closes.
    /// </summary>
    int prevCombinationsCageId = -1;

    /// <summary>
    /// Counts inserts since the last forced save. InsertNumber writes the save every fifth one.
    /// </summary>
    int forceSaveCounter;

    /// <summary>
    /// Note text meshes, one per cell of a full 9x9 grid, indexed [column, row]. They are created
    /// once in Init and reused by every later puzzle.
    /// </summary>
    private tk2dTextMesh[,] textMarkupCells;
    private Transform[,] transMarkupCells;
    /// <summary>
    /// Pool for the killer sum labels. It is fetched the first time a killer level loads, and all
    /// its labels are despawned before the next killer level or when the gameplay menu is left.
    /// </summary>
    private SpawnPool poolKillerSums;
    /// <summary>
    /// Digit or letter text meshes for all 81 cells, indexed [column, row]. A 6x6 puzzle uses only
    /// the top-left 6x6 block.
    /// </summary>
    private Transform[,] transNumbers;
    private tk2dTextMesh[,] textNumbers;
    /// <summary>
    /// Time of the last seen press. With DidTap and hasProcessedTap, it lets UpdateExtraTap and the
    /// tap gesture handler share one tap without handling it twice.
    /// </summary>
    float LastTapTime;
    private bool DidTap;
    private bool hasProcessedTap;

    private CurrentPuzzle currentPuzzle;
    /// <summary>
    /// Set false at the start of Init and true at its end. ReceivePuzzleClick refuses board input
    /// while it is false.
    /// </summary>
    private bool isPuzzleInitialized;
    /// <summary>
    /// Recounted by each UpdatePuzzleBoard. For non-killer puzzles it counts cells whose current
    /// value matches the answer; a killer puzzle only reaches the full count once CheckKillerWon
    /// succeeds.
    /// </summary>
    private int numCorrectCells;

    Norvitia.KTimer timerGame = new Norvitia.KTimer();
    /// <summary>
    /// Set by PuzzleWon for daily challenges: true when the daily manager reports a new completion,
    /// which also grants two extra stars.
    /// </summary>
    public bool completedNewDailyPuzzle { get; private set; }

    [HideInInspector]
    public Color ColorKillerSum = new Color(0.1f, 0f, 0.75f);
    [HideInInspector]
    public Color ColorKillerSumNegative = Color.red;
    [HideInInspector]
    public Color ColorOriginalNumber = Color.black;
    [HideInInspector]
    public Color ColorIllogicalNumbers = Color.red;
    [HideInInspector]
    public Color ColorWrongNumbers = Color.red;
    [HideInInspector]
    public Color ColorHighlightComplete = Color.green;
    [HideInInspector]
    public Color ColorCellExistingNumber = new Color(245f/255f, 1, 45f/255f);
    [HideInInspector]
    public Color ColorSelectedCage = new Color(200f/255f,115f/255f,1);
	[System.NonSerialized]
	public Color ColorCellSelectedColor = RGB(255, 120, 30);

	/// <summary>
	/// Converts 0–255 channel values to Unity's 0–1 range, for example 255 becomes 1.0 and 30
	/// becomes about 0.118. Alpha is left at Color's default.
	/// </summary>
	static private Color RGB(float r, float g, float b)
	{
		return new Color(r/255.0f, g/255.0f, b/255.0f);
	}
	/// <summary>
	/// Colour for digits the player entered. Killer puzzles reuse the given-digit colour, so player
	/// digits look like givens there; every other variant uses a fixed blue-teal.
	/// </summary>
	public Color ColorManualNumber
    {
        get {
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
            {
                return ColorOriginalNumber;
            }
            return new Color(0.1f, 0.4f, 0.55f, 1f);
        }
    }

    /// <summary>
    /// When true, a win gives only the first star, and the second-star bit is left unset. It is set
    /// by helper options outside daily challenges and by using a reveal, and is stored in the
    /// gameplay save.
    /// </summary>
    public bool secondStarDisabled { get; set; }

    /// <summary>
    /// False both before Init first creates the stack and when it is empty. The undo button state
    /// depends on this.
    /// </summary>
    public bool hasUndos
    {
        get
        {
            return undoStack != null && undoStack.Count > 0;
        }
    }

    /// <summary>
    /// Newest entry last. Entries whose lastStep is false are undone together with the entry below
    /// them, so one Undo can revert a digit and the notes it removed.
    /// </summary>
    private List<UndoItem> undoStack;
    [HideInInspector]
    public KillerPuzzle currentKiller;

    [HideInInspector]
    public PuzzleSetup puzzleSetup = new PuzzleSetup();
    
    /// <summary>
    /// Publishes this instance through Globals and clears the selections to their "none" values
    /// before any other script's Start runs.
    /// </summary>
    void Awake ()
    {
        // Set a reference in globals to this game behavior
        Globals.gameBehavior = this;

        currentSelectedNumber = -1;
        currentSelectedCell = new Vector2(-1, -1);
    }

    /// <summary>
    /// Each button calls this as it starts up. Init later places it at index number - 1, so two
    /// buttons with the same number would overwrite each other.
    /// </summary>
    public void AddNumberButton(NumberButton button)
    {
        tempNumberButtons.Add(button);
    }

    /// <summary>
    /// Reads or writes the savegame counter for the active type and difficulty, so the same
    /// property means a different stored value whenever puzzleSetup changes.
    /// </summary>
    public int CurrentPlayedLevel
    {
        get
        {
            return GetCurrentPlayedLevel();
        }
        set
        {
            SetCurrentPlayedLevel(value);
        }
    }

    /// <summary>
    /// Picks one of fourteen savegame counters: five difficulties for 9x9 and only Easiest, Medium
    /// and Hardest for the other three types. Any other pairing, such as 6x6 with Easier, falls
    /// through to the log line and returns 0.
    /// </summary>
    private int GetCurrentPlayedLevel()
    {
        switch (puzzleSetup.sudokuType)
        {
            case PuzzleSetup.SudokuType.Sudoku9x9:
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return Globals.savegame.currentPlayedLevelClassicEasiest;
                    case PuzzleSetup.Difficulty.Easier:
                        return Globals.savegame.currentPlayedLevelClassicEasier;
                    case PuzzleSetup.Difficulty.Medium:
                        return Globals.savegame.currentPlayedLevelClassicMedium;
                    case PuzzleSetup.Difficulty.Harder:
                        return Globals.savegame.currentPlayedLevelClassicHarder;
                    case PuzzleSetup.Difficulty.Hardest:
                        return Globals.savegame.currentPlayedLevelClassicHardest;
                    default:
                        break;
                }
                break;
            case PuzzleSetup.SudokuType.Sudoku6x6:
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return Globals.savegame.currentPlayedLevelMiniEasiest;
                    case PuzzleSetup.Difficulty.Medium:
                        return Globals.savegame.currentPlayedLevelMiniMedium;
                    case PuzzleSetup.Difficulty.Hardest:
                        return Globals.savegame.currentPlayedLevelMiniHardest;
                    default:
                        break;
                }
                break;
            case PuzzleSetup.SudokuType.Wordoku:
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return Globals.savegame.currentPlayedLevelWordokuEasiest;
                    case PuzzleSetup.Difficulty.Medium:
                        return Globals.savegame.currentPlayedLevelWordokuMedium;
                    case PuzzleSetup.Difficulty.Hardest:
                        return Globals.savegame.currentPlayedLevelWordokuHardest;
                    default:
                        break;
                }
                break;
            case PuzzleSetup.SudokuType.Killer:
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return Globals.savegame.currentPlayedLevelKillerEasiest;
                    case PuzzleSetup.Difficulty.Medium:
                        return Globals.savegame.currentPlayedLevelKillerMedium;
                    case PuzzleSetup.Difficulty.Hardest:
                        return Globals.savegame.currentPlayedLevelKillerHardest;
                    default:
                        break;
                }
                break;
        }
        // Reached for a type and difficulty pair with no counter. Returning 0 makes callers treat
        // the level as the first one.
        Norvitia.Globals.Log("GameBehavior.CurrentPlayedLevel: invalid game mode");
        return 0;
    }
    
    /// <summary>
    /// Mirror of GetCurrentPlayedLevel. A pairing without a counter is ignored silently, with no
    /// log, so the value is lost.
    /// </summary>
    private void SetCurrentPlayedLevel(int theValue)
    {
        switch (puzzleSetup.sudokuType)
        {
            case PuzzleSetup.SudokuType.Sudoku9x9:
                switch (puzzleSetup.difficulty)
	            {
                    case PuzzleSetup.Difficulty.Easiest:
                        Globals.savegame.currentPlayedLevelClassicEasiest = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Easier:
                        Globals.savegame.currentPlayedLevelClassicEasier = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Medium:
                        Globals.savegame.currentPlayedLevelClassicMedium = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Harder:
                        Globals.savegame.currentPlayedLevelClassicHarder = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Hardest:
                        Globals.savegame.currentPlayedLevelClassicHardest = theValue;
                        break;
                }
	            break;
            case PuzzleSetup.SudokuType.Sudoku6x6:
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        Globals.savegame.currentPlayedLevelMiniEasiest = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Medium:
                        Globals.savegame.currentPlayedLevelMiniMedium = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Hardest:
                        Globals.savegame.currentPlayedLevelMiniHardest = theValue;
                        break;
                }
	            break;
            case PuzzleSetup.SudokuType.Wordoku:
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        Globals.savegame.currentPlayedLevelWordokuEasiest = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Medium:
                        Globals.savegame.currentPlayedLevelWordokuMedium = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Hardest:
                        Globals.savegame.currentPlayedLevelWordokuHardest = theValue;
                        break;
                }
	            break;
            case PuzzleSetup.SudokuType.Killer:
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        Globals.savegame.currentPlayedLevelKillerEasiest = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Medium:
                        Globals.savegame.currentPlayedLevelKillerMedium = theValue;
                        break;
                    case PuzzleSetup.Difficulty.Hardest:
                        Globals.savegame.currentPlayedLevelKillerHardest = theValue;
                        break;
                }
	            break;
        }
    }

    /// <summary>
    /// Turns note mode on or off and switches every number button's look to match. Button 0's
    /// highlight is cleared first when it was the selected number.
    /// </summary>
    public void ClickedNotesButton()
    {
        if (currentSelectedNumber == 0)
        {
            Globals.menuGameplay.spriteButtons[0].color = Color.white;
        }
        GameOptions.markupModeOn = !GameOptions.markupModeOn;
        for (int i = 0; i < numberButtons.Length; i++)
			{
                if (GameOptions.markupModeOn)
                {
                    numberButtons[i].SetNotesMode();
                }
                else
                {
                    numberButtons[i].SetNumberMode();
                }
			}

        // Runs after the toggle so the notes button shows the new mode.
        Globals.menuGameplay.UpdateNotesButton();
    }

    // Functionality for revealing a single cell
    public void EnableReveal()
    {
        // The flag goes up before the colouring, so the next OnTap is routed to the reveal branch.
        // Only cells with a current value of 0 turn green, because only those can be revealed.
        isSelectingCellForReveal = true;
        // Color squares that are white
        for (int x = 0; x < puzzleSetup.width; x++)
        {
            for (int y = 0; y < puzzleSetup.height; y++)
            {
                if (currentPuzzle.current[x, y] == 0)
                {
                    ColorCellReveal(x, y);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing to colours unless reveal mode was on. Each empty cell is restored to its normal
    /// colour, then given the selection tint again if it lies in the selected cell's row, column or
    /// region, so cell-first mode keeps its cross-hair.
    /// </summary>
    public void DisableReveal()
    {
        if (isSelectingCellForReveal)
        {
            // Revert the selection colors
            for (int x = 0; x < puzzleSetup.width; x++)
            {
                for (int y = 0; y < puzzleSetup.height; y++)
                {
                    if (currentPuzzle.current[x, y] == 0)
                    {
                        ColorCellNormal(x, y);
                        if (Globals.savegame.inputMethod)
                        {
                            CheckRevertToCellSelectionColors(x, y);
                        }
                    }
                }
            }
        }
        isSelectingCellForReveal = false;
    }

    /// <summary>
    /// Repaints one cell in the selection colour if it shares a row, column or 3x3 or 3x2 region
    /// with the selected cell. With no selected cell it leaves the cell as it is.
    /// </summary>
    public void CheckRevertToCellSelectionColors(int x, int y)
    {
        if (Globals.gameBehavior.currentSelectedCell.x < 0 ||
            Globals.gameBehavior.currentSelectedCell.y < 0)
        {
            return;
        }
        // Check row
        if (x == Globals.gameBehavior.currentSelectedCell.x || y == Globals.gameBehavior.currentSelectedCell.y)
        {
            ColorCellSelected(x, y);
        }
        else
        {
            // Check region
            int cellX = 0, cellY = 0;
            // NOTE: The '-1' is to minus the 0-index
            Globals.gameBehavior.GetRegionStartPos(Globals.gameBehavior.GetRegion((int)Globals.gameBehavior.currentSelectedCell.x, (int)Globals.gameBehavior.currentSelectedCell.y) - 1, out cellX, out cellY);
            // GetRegion is 1-based and GetRegionStartPos 0-based, hence the -1. For a selected
            // cell (4, 7) on 9x9, region 8 becomes index 7, which starts at (3, 6), so x 3–5 and y
            // 6–8 qualify.
            if (x >= cellX && x < cellX + Globals.gameBehavior.puzzleSetup.regionWidth &&
                y >= cellY && y < cellY + Globals.gameBehavior.puzzleSetup.regionHeight)
            {
                ColorCellSelected(x, y);
            }
        }
    }

    /// <summary>
    /// Builds the level file path and hands it to the loader for the active type, then starts a
    /// paused timer on success. A daily challenge uses the stored daily file name and level number;
    /// otherwise the path comes from the set, type and difficulty, for example pack 3 classic
    /// Medium gives "Puzzles/1_9_M" and a level number from GetCurrentLevelNo.
    /// </summary>
    public bool StartLoadLevel()
    {
        string levelPack = "Puzzles/";
        int puzzleNo = 0;
        // DAILY CHALLENGE
        if (puzzleSetup.isDailyChallenge)
        {
            puzzleNo = Globals.gameBehavior.puzzleSetup.levelNo;
            levelPack += Globals.gameBehavior.puzzleSetup.dailyFilename;
        }
        else
        {
            // Packs above 9 belong to the second level set
            if (puzzleSetup.packNo > 9) 
            {
                // levelSet is recomputed here and later chooses both the file prefix and, in
                // GetCurrentBitStore, which bit stores record stars, so packNo must be set before
                // this call.
                puzzleSetup.levelSet = 1;
            }
            else
            {
                puzzleSetup.levelSet = 0;
            }

            if (puzzleSetup.levelSet == 0)
            {
                levelPack += "1";
            }
            else
            {
                levelPack += "2";
            }

            // Packs 10 and up live in the second file, where GetCurrentLevelNo subtracts 900 so
            // numbering restarts, for example pack 10 level 3 gives 903 - 900 = 3.
            puzzleNo = GetCurrentLevelNo();

            switch (puzzleSetup.sudokuType)
            {
                case PuzzleSetup.SudokuType.Sudoku6x6:
                    levelPack += "_6";
                    break;
                case PuzzleSetup.SudokuType.Sudoku9x9:
                    levelPack += "_9";
                    break;
                case PuzzleSetup.SudokuType.Wordoku:
                    levelPack += "_w9";
                    break;
                case PuzzleSetup.SudokuType.Killer:
                    levelPack += "_k9";
                    break;
                default:
                    if (NorvitiaExceptionHandler.Instance != null)
                        NorvitiaExceptionHandler.Instance.CrashLog("Error loading level.", "Invalid sudoku type: " + puzzleSetup.sudokuType);
                    return false;
            }
            switch (puzzleSetup.difficulty)
            {
                case PuzzleSetup.Difficulty.Easiest:
                    levelPack += "_VE";
                    break;
                case PuzzleSetup.Difficulty.Easier:
                    levelPack += "_E";
                    break;
                case PuzzleSetup.Difficulty.Medium:
                    levelPack += "_M";
                    break;
                case PuzzleSetup.Difficulty.Harder:
                    levelPack += "_H";
                    break;
                case PuzzleSetup.Difficulty.Hardest:
                    levelPack += "_VH";
                    break;
                default:
                    if (NorvitiaExceptionHandler.Instance != null)
                        NorvitiaExceptionHandler.Instance.CrashLog("Error loading level.", "Invalid difficulty: " + puzzleSetup.difficulty);
                    return false;
            }
        }

        levelPack += "";
        bool didLoadSucceed = false;
        // Each loader replaces currentPuzzle. A failed load can leave it half filled, which is why
        // the caller must stop on false instead of carrying on to Init's drawing.
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
        {
            didLoadSucceed = this.LoadWordokuLevel(levelPack, puzzleNo);
        }
        else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
        {
            didLoadSucceed = this.LoadKillerLevel(levelPack, puzzleNo);
        }
        else
        {
            didLoadSucceed = this.LoadLevel(levelPack, puzzleNo);
        }

        // The timer starts paused; callers such as the menus unpause it once the board is shown.
        if (didLoadSucceed)
        {
			Globals.gameBehavior.InitTimer();
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Hands out the live arrays, not copies, so callers moving these transforms move the board's
    /// own cell meshes.
    /// </summary>
    public Transform[,] GetNumbersTrans()
    {
        return transNumbers;
    }

    public Transform[,] GetMarkupsTrans()
    {
        return transMarkupCells;
    }

    /// <summary>
    /// Prepares the board for the puzzle in currentPuzzle and returns false only when a fresh level
    /// fails to load. Order matters: state is reset first, the level is loaded unless a save was
    /// restored by LoadGameplay, the reused meshes and number buttons are prepared, the board for
    /// the type is shown, and isPuzzleInitialized is raised last so no tap reaches a half-built
    /// board.
    /// </summary>
    public bool Init()
    {
        bool fillNotesAtStart = false;
        // Pause input while initializing
        isPuzzleInitialized = false;

        puzzleIsWon = false;
        hasCachedAd = false;
        numCorrectCells = 0;
        prevCombinationsCageId = -1;

        currentSelectedCell = new Vector2(-1, -1);
        transCellSelection.gameObject.SetActive(false);
        transCellSelection.SetY(160f);

        // IF not loading a gameplay save
        if (!Globals.menuGameplay.isLoadingSaveGame)
        {
            // Load the level
            if (!Globals.gameBehavior.StartLoadLevel())
            {
                // On a load failure the error box is shown and isPuzzleInitialized stays false, so
                // the board keeps refusing taps.
                Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
                    Globals.textManager.GetText("ERROR OCCURED"), Globals.textManager.GetText("OK"), string.Empty, null, null, false);
                return false;
            }
            // If about to play on higlight invalid colors, let stars not be awarded.
            if (Globals.savegame.highlightInvalidNumbers || GameOptions.enableAutoMarkup)
            {
                // The second star is withheld when invalid-number highlighting or auto notes are
                // on, except in daily challenges. When a save is being restored this block is
                // skipped and the flag keeps the value LoadGameplay read.
                if (!puzzleSetup.isDailyChallenge)
                {
                    secondStarDisabled = true;
                }
                else
                {
                    secondStarDisabled = false;
                }
            }
            else
            {
                secondStarDisabled = false;
            }
            // Starting notes apply only to fresh puzzles; a restored save already carries its own
            // note flags.
            fillNotesAtStart = Globals.savegame.fillNotesStart;
        }
        // IF it is Daily challenge set numPack to 1 so it shows daily challenge not special offer on won screen
        if (Globals.gameBehavior.puzzleSetup.isDailyChallenge)
        {
            Globals.gameBehavior.puzzleSetup.packNo = 1;
        }

        isSelectingCellForReveal = false;
        // Clears a number left selected from the previous game, by calling ClickedNumberButton
        // with -1, before the buttons are re-initialized.
        if (currentSelectedNumber > 0)
        {
            ClickedNumberButton(-1);
        }

        // Setup number buttons        
        if (numberButtons == null)
        {
            // Each button goes to the slot for its own number minus one. This needs every
            // registered button to carry a distinct number from 1 up to the number of buttons, or
            // the array gets gaps or an index error.
            numberButtons = new NumberButton[tempNumberButtons.Count];
            for (int i = 0; i < tempNumberButtons.Count; i++)
			{
                numberButtons[(tempNumberButtons[i].number - 1)] = tempNumberButtons[i];
			}
        }
        for (int i = 0; i < numberButtons.Length; i++)
        {
            numberButtons[i].InitBeforeGame();
        }

        // Setup 9x9 number board
        Transform newTrans;
        // The 81 number meshes are instantiated only on the first Init and reused after that.
        // ClearComplete9x9Board then empties all of them, including cells outside a 6x6 board, so
        // nothing from a previous game stays visible.
        if (transNumbers == null)
        {
            textNumbers = new tk2dTextMesh[GameBehavior.MaxNumColumns, GameBehavior.MaxNumRows];
            transNumbers = new Transform[GameBehavior.MaxNumColumns, GameBehavior.MaxNumRows];
            for (int row = 0; row < GameBehavior.MaxNumRows; row++)
            {
                for (int col = 0; col < GameBehavior.MaxNumColumns; col++)
                {
                    newTrans = Instantiate(prefabNumber) as Transform;
                    transNumbers[col, row] = newTrans;
                    textNumbers[col, row] = transNumbers[col, row].GetComponent<tk2dTextMesh>();
                    transNumbers[col, row].parent = transNumbersObject;
                    CellNumberSetNumber(col, row);
                    CellNumberCommit(col, row);
                    transNumbers[col, row].localScale = Vector3.one;
                }
            }
        }
        ClearComplete9x9Board();

        // Initialize markup cells
        if (textMarkupCells == null)
        {
            // Same one-time creation for the note meshes, each starting with empty text.
            textMarkupCells = new tk2dTextMesh[GameBehavior.MaxNumColumns, GameBehavior.MaxNumRows];
            transMarkupCells = new Transform[GameBehavior.MaxNumColumns, GameBehavior.MaxNumRows];
            for (int row = 0; row < GameBehavior.MaxNumRows; row++)
            {
                for (int col = 0; col < GameBehavior.MaxNumColumns; col++)
                {
                    newTrans = Instantiate(prefabMarkup) as Transform;
                    newTrans.parent = transMarkups;
                    transMarkupCells[col, row] = newTrans;
                    transMarkupCells[col, row].localScale = Vector3.one;
                    textMarkupCells[col, row] = newTrans.GetComponent<tk2dTextMesh>();
                    textMarkupCells[col, row].text = string.Empty;
                    textMarkupCells[col, row].Commit();
                }
            }
        }

        // Chooses the 9x9 or 6x6 board sprite and the matching marking set on every button. For
        // 6x6 the buttons for 7, 8 and 9 are hidden; the other three types share the 9x9 setup.
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku9x9)
        {
            transPuzzle.gameObject.SetActive(true);
            transPuzzle6x6.gameObject.SetActive(false);
            for (int i = 0; i < 6; i++)
            {
                numberButtons[i].transMarkings6x6.gameObject.SetActive(false);
            }
            for (int i = 0; i < 9; i++)
            {
                numberButtons[i].transMarkings.gameObject.SetActive(true);
            }
            for (int i = 6; i < 9; i++)
            {
                numberButtons[i].gameObject.SetActive(true);
            }
        }
        else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            transPuzzle.gameObject.SetActive(false);
            transPuzzle6x6.gameObject.SetActive(true);
            for (int i = 0; i < 6; i++)
            {
                numberButtons[i].transMarkings6x6.gameObject.SetActive(true);
            }
            for (int i = 0; i < 9; i++)
            {
                numberButtons[i].transMarkings.gameObject.SetActive(false);
            }
			for (int i = 6; i < 9; i++)
			{
				numberButtons[i].gameObject.SetActive(false);
			}
        }
        else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
        {
            transPuzzle.gameObject.SetActive(true);
            transPuzzle6x6.gameObject.SetActive(false);
            for (int i = 0; i < 6; i++)
            {
                numberButtons[i].transMarkings6x6.gameObject.SetActive(false);
            }
            for (int i = 0; i < 9; i++)
            {
                numberButtons[i].transMarkings.gameObject.SetActive(true);
            }
            for (int i = 6; i < 9; i++)
            {
                numberButtons[i].gameObject.SetActive(true);
            }
        }
        else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
        {
            transPuzzle.gameObject.SetActive(true);
            transPuzzle6x6.gameObject.SetActive(false);
            for (int i = 0; i < 6; i++)
            {
                numberButtons[i].transMarkings6x6.gameObject.SetActive(false);
            }
            for (int i = 0; i < 9; i++)
            {
                numberButtons[i].transMarkings.gameObject.SetActive(true);
            }
            for (int i = 6; i < 9; i++)
            {
                numberButtons[i].gameObject.SetActive(true);
            }
        }

        // Runs after the board and buttons exist, because FillNotesOnStart writes note text and,
        // for killer, cell numbers.
        if (fillNotesAtStart)
        {
            FillNotesOnStart();
        }
        // Forced so every cell's note text is rebuilt from the model. On 6x6 this also blanks all
        // 81 note meshes, removing leftovers from a larger board.
        UpdateMarkupTextFields(true);
        // A fresh stack per game, so Undo can never reach into a previous puzzle.
        undoStack = null;
        undoStack = new List<UndoItem>();

        Norvitia.Globals.menuGameplay.OnInitNewGame();
        HideCombinationsWindow();

        // Applies the invalid-highlight rule again after a save was restored, so turning the
        // option on before resuming still costs the second star outside daily challenges.
        if (Globals.savegame.highlightInvalidNumbers && !puzzleSetup.isDailyChallenge)
        {
            secondStarDisabled = true;
        }
        isPuzzleInitialized = true;
        return true;
    }

    /// <summary>
    /// Fills every empty cell's notes with its legal candidates. In killer mode, when
    /// insertKillerNumbers is true, each cell left with exactly one candidate is given that digit
    /// and the notes are recomputed once more around the new digits.
    /// </summary>
    public void FillNotesOnStart(bool insertKillerNumbers = true)
    {
        DoAutoMarkup();
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer && insertKillerNumbers)
        {
            bool onlyResolveBottomUp = true;
            for (int x = 0; x < currentPuzzle.width; x++)
            {
                for (int y = 0; y < currentPuzzle.height; y++)
                {
                    bool foundOne = false;
                    int numFound = 0;
                    // Scans the nine note flags. numFound ends as the single marked digit, or 0
                    // when none or several are marked, for example flags only at index 3 give 4,
                    // while flags at 3 and 5 give 0.
                    for (int i = 0; i < 9; i++)
                    {
                        if (currentPuzzle.markup[x, y, i] == 1)
                        {
                            if (foundOne)
                            {
                                numFound = 0;
                                break;
                            }
                            else
                            {
                                numFound = i + 1;
                                foundOne = true;
                            }
                        }
                    }
                    // Only the model and the text are set here, with no undo entry and no win
                    // check. The board refresh comes later in the caller's flow.
                    if (numFound > 0)
                    {
                        currentPuzzle.current[x, y] = numFound;
                        CellNumberSetNumber(x, y, numFound);
                    }
                }
            }
            // Always true here, so the notes are always recomputed around the digits that were
            // just placed.
            if (onlyResolveBottomUp)
            {
                DoAutoMarkup();
            }
        }
    }

    /// <summary>
    /// Closes the combinations window without lowering the frame rate, and returns every killer sum
    /// label to its pool so none stays on screen over other menus.
    /// </summary>
    public void OnLeftGameplayMenu()
    {
        HideCombinationsWindow(true);
        if (poolKillerSums != null)
        {
            poolKillerSums.DespawnAll();
        }
    }

    /// <summary>
    /// Returns the savegame bit store for the active level set, type and difficulty. starNo 0
    /// selects the first-star store and any other value the second. Pairings without a store, for
    /// example 6x6 with Easier, fall through to the log lines and return null.
    /// </summary>
    public BitStore GetCurrentBitStore(int starNo = 0)
    {
        if (puzzleSetup.levelSet == 0)
        {
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku9x9)
            {
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return (starNo == 0) ? Globals.savegame.bit9x9VeryEasy1 : Globals.savegame.bit9x9VeryEasy2;
                    case PuzzleSetup.Difficulty.Easier:
                        return (starNo == 0) ? Globals.savegame.bit9x9Easy1 : Globals.savegame.bit9x9Easy2;
                    case PuzzleSetup.Difficulty.Medium:
                        return (starNo == 0) ? Globals.savegame.bit9x9Medium1 : Globals.savegame.bit9x9Medium2; ;
                    case PuzzleSetup.Difficulty.Harder:
                        return (starNo == 0) ? Globals.savegame.bit9x9Hard1 : Globals.savegame.bit9x9Hard2;
                    case PuzzleSetup.Difficulty.Hardest:
                        return (starNo == 0) ? Globals.savegame.bit9x9VeryHard1 : Globals.savegame.bit9x9VeryHard2;
                }
            }
            else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
            {
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return (starNo == 0) ? Globals.savegame.bit6x6Easy1 : Globals.savegame.bit6x6Easy2;
                    case PuzzleSetup.Difficulty.Medium:
                        return (starNo == 0) ? Globals.savegame.bit6x6Medium1 : Globals.savegame.bit6x6Medium2;
                    case PuzzleSetup.Difficulty.Hardest:
                        return (starNo == 0) ? Globals.savegame.bit6x6Hard1 : Globals.savegame.bit6x6Hard2;
                }
            }
            else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
            {
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return (starNo == 0) ? Globals.savegame.bitWordEasy1 : Globals.savegame.bitWordEasy2;
                    case PuzzleSetup.Difficulty.Medium:
                        return (starNo == 0) ? Globals.savegame.bitWordMedium1 : Globals.savegame.bitWordMedium2;
                    case PuzzleSetup.Difficulty.Hardest:
                        return (starNo == 0) ? Globals.savegame.bitWordHard1 : Globals.savegame.bitWordHard2;
                }
            }
            else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
            {
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return (starNo == 0) ? Globals.savegame.bitKillerEasy1 : Globals.savegame.bitKillerEasy2;
                    case PuzzleSetup.Difficulty.Medium:
                        return (starNo == 0) ? Globals.savegame.bitKillerMedium1 : Globals.savegame.bitKillerMedium2;
                    case PuzzleSetup.Difficulty.Hardest:
                        return (starNo == 0) ? Globals.savegame.bitKillerHard1 : Globals.savegame.bitKillerHard2;
                }
            }
        }
        else if (puzzleSetup.levelSet == 1)
        {
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku9x9)
            {
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return (starNo == 0) ? Globals.savegame.bit9x9VeryEasy1_P : Globals.savegame.bit9x9VeryEasy2_P;
                    case PuzzleSetup.Difficulty.Easier:
                        return (starNo == 0) ? Globals.savegame.bit9x9Easy1_P : Globals.savegame.bit9x9Easy2_P;
                    case PuzzleSetup.Difficulty.Medium:
                        return (starNo == 0) ? Globals.savegame.bit9x9Medium1_P : Globals.savegame.bit9x9Medium2_P; ;
                    case PuzzleSetup.Difficulty.Harder:
                        return (starNo == 0) ? Globals.savegame.bit9x9Hard1_P : Globals.savegame.bit9x9Hard2_P;
                    case PuzzleSetup.Difficulty.Hardest:
                        return (starNo == 0) ? Globals.savegame.bit9x9VeryHard1_P : Globals.savegame.bit9x9VeryHard2_P;
                }
            }
            else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
            {
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return (starNo == 0) ? Globals.savegame.bit6x6Easy1_P : Globals.savegame.bit6x6Easy2_P;
                    case PuzzleSetup.Difficulty.Medium:
                        return (starNo == 0) ? Globals.savegame.bit6x6Medium1_P : Globals.savegame.bit6x6Medium2_P;
                    case PuzzleSetup.Difficulty.Hardest:
                        return (starNo == 0) ? Globals.savegame.bit6x6Hard1_P : Globals.savegame.bit6x6Hard2_P;
                }
            }
            else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
            {
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return (starNo == 0) ? Globals.savegame.bitWordEasy1_P : Globals.savegame.bitWordEasy2_P;
                    case PuzzleSetup.Difficulty.Medium:
                        return (starNo == 0) ? Globals.savegame.bitWordMedium1_P : Globals.savegame.bitWordMedium2_P;
                    case PuzzleSetup.Difficulty.Hardest:
                        return (starNo == 0) ? Globals.savegame.bitWordHard1_P : Globals.savegame.bitWordHard2_P;
                }
            }
            else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
            {
                switch (puzzleSetup.difficulty)
                {
                    case PuzzleSetup.Difficulty.Easiest:
                        return (starNo == 0) ? Globals.savegame.bitKillerEasy1_P : Globals.savegame.bitKillerEasy2_P;
                    case PuzzleSetup.Difficulty.Medium:
                        return (starNo == 0) ? Globals.savegame.bitKillerMedium1_P : Globals.savegame.bitKillerMedium2_P;
                    case PuzzleSetup.Difficulty.Hardest:
                        return (starNo == 0) ? Globals.savegame.bitKillerHard1_P : Globals.savegame.bitKillerHard2_P;
                }
            }
        }

        // Callers such as PuzzleWon use the result without a null check, so a new type or
        // difficulty needs a store added here.
        Norvitia.Globals.Log("Add bitstore for mode");
        Norvitia.Globals.Log("Error, no bitstore found");
        return null;
    }
    
    /// <summary>
    /// The best time is keyed by type, difficulty, pack and level, all taken from puzzleSetup at
    /// the moment of the call.
    /// </summary>
    private void SaveCurrentTime()
    {
        int gameType = (int)Globals.gameBehavior.puzzleSetup.sudokuType;
        int difficulty = (int)Globals.gameBehavior.puzzleSetup.difficulty;
        Norvitia.Globals.savegame.SavePuzzleTime(gameType, difficulty, Globals.gameBehavior.puzzleSetup.packNo, Globals.gameBehavior.puzzleSetup.levelNo, timerGame.GetClockSeconds());
    }

    /// <summary>
    /// Same key as SaveCurrentTime. PuzzleWon treats a result below 1 as no time stored yet.
    /// </summary>
    private int LoadCurrentTime()
    {
        int gameType = (int)Globals.gameBehavior.puzzleSetup.sudokuType;
        int difficulty = (int)Globals.gameBehavior.puzzleSetup.difficulty;
        return Norvitia.Globals.savegame.LoadPuzzleTime(gameType, difficulty, Globals.gameBehavior.puzzleSetup.packNo, Globals.gameBehavior.puzzleSetup.levelNo);
    }

    /// <summary>
    /// Uses the active type and difficulty but any pack and level, so listing screens can show
    /// stored times for levels other than the one being played.
    /// </summary>
    public int LoadLevelTime(int pack, int level)
    {
        int gameType = (int)Globals.gameBehavior.puzzleSetup.sudokuType;
        int difficulty = (int)Globals.gameBehavior.puzzleSetup.difficulty;
        return Norvitia.Globals.savegame.LoadPuzzleTime(gameType, difficulty, pack, level);
    }

    /// <summary>
    /// Zero-based pack times 100 plus level, for example pack 3 level 42 gives 242. In the second
    /// set 900 is subtracted, so pack 12 level 5 gives 1105 - 900 = 205.
    /// </summary>
    public int GetCurrentLevelNo() // 1-899
    {
        int currentLevelNo = ((puzzleSetup.packNo - 1) * 100 + puzzleSetup.levelNo);
        if (puzzleSetup.levelSet == 1)
        {
            currentLevelNo -= 900;
        }
        return currentLevelNo;
    }

    // puzzleNo should be from 0-99
    private bool LoadWordokuLevel(string levelPack, int puzzleNo)
    {
        // Reads the file, takes the puzzleNo-th ';'-separated record and splits it on ','. Field 0
        // holds the letters, field 1 the answer digits and field 2 the given digits. It then
        // builds a nine-letter alphabet so that the answer digits on the main diagonal spell the
        // given word. It returns false on a short file, a short record, too few letters or any
        // exception.
        bool success = false;
        try
        {
            int pWidth = puzzleSetup.width;
            int pHeight = puzzleSetup.height;

            currentWordoku = new WordokuGameData();

            string contentOfFiles = Globals.norvitiaPlatform.ReadFile(levelPack);
            // Files of 100 characters or fewer are rejected before parsing. The same minimum is
            // used for killer files.
            if (contentOfFiles == null || contentOfFiles.Length < 100)
            {
                if (NorvitiaExceptionHandler.Instance != null)
                    NorvitiaExceptionHandler.Instance.CrashLog("Error loading wordoku level: " + levelPack + "-" + puzzleNo, "File contents is not large enough to be a valid level file: " + ((contentOfFiles == null) ? " null." : contentOfFiles.Length.ToString()));
                return false;
            }

            // A fresh model sized from puzzleSetup replaces the old one even if parsing fails
            // later, so a false result leaves currentPuzzle in a new but unfilled state.
            currentPuzzle = new CurrentPuzzle();
            currentPuzzle.width = pWidth;
            currentPuzzle.height = pHeight;
            currentPuzzle.regionWidth = puzzleSetup.regionWidth;
            currentPuzzle.regionHeight = puzzleSetup.regionHeight;

            currentPuzzle.original = new int[currentPuzzle.width, currentPuzzle.height];
            currentPuzzle.correct = new int[currentPuzzle.width, currentPuzzle.height];
            currentPuzzle.current = new int[currentPuzzle.width, currentPuzzle.height];
            currentPuzzle.markup = new int[currentPuzzle.width, currentPuzzle.height, currentPuzzle.numberCount];
            currentPuzzle.wasMarkupChanged = new bool[currentPuzzle.width, currentPuzzle.height];

            // Empty entries are dropped, so ";;" does not count as a record, and record numbers
            // follow only the non-empty ones.
            string[] lines = contentOfFiles.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines != null && lines.Length > puzzleNo)
            {
                string line = lines[puzzleNo];
                if (line != null && line.Length > 10)
                {
                    string[] members = line.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Index 1 and 2 are read without a length check; a record with fewer fields
                    // throws and is reported through the catch block.
                    string wordokuLetters = members[0];
                    string wordokuCorrect = members[1];
                    string wordokuOriginal = members[2];


                    int i = 0;
                    char currentChar = ' ';
                    int x = 0, y = 0;
                    // Reads height * width digits column by column: y runs down the first column,
                    // then x moves right. For 9x9, characters 0–8 fill column 0 and character 9
                    // starts column 1. Any non-digit throws.
                    do
                    {
                        currentChar = wordokuCorrect[i];
                        if (char.IsNumber(currentChar))
                        {
                            currentPuzzle.correct[x, y] = currentChar - 48;
                        }
                        else
                        {
                            throw new Exception("This is not a valid number");
                        }

                        y++;
                        if (y >= currentPuzzle.height)
                        {
                            y = 0;
                            x++;
                        }

                        i++;
                    } while (x < currentPuzzle.width && y < currentPuzzle.height);

                    i = 0;
                    x = y = 0;
                    do
                    {
                        currentChar = wordokuOriginal[i];
                        if (char.IsNumber(currentChar))
                        {
                            currentPuzzle.original[x, y] = currentChar - 48;
                            currentPuzzle.current[x, y] = currentChar - 48;
                        }
                        else
                        {
                            throw new Exception("This is not a valid number");
                        }

                        y++;
                        if (y >= currentPuzzle.height)
                        {
                            y = 0;
                            x++;
                        }

                        i++;
                    } while (x < currentPuzzle.width && y < currentPuzzle.height);

                    
                    
                    // The letters need at least the length IsValidString checks for. Otherwise
                    // success stays false and the method returns false without an exception.
                    if (kTools.IsValidString(wordokuLetters, 3))
                    {
                        wordokuLetters = wordokuLetters.Trim();
                        int maxLength = 9;
                        currentWordoku.letters = new char[maxLength];
                        currentWordoku.numbers = new int[maxLength];

                        // Copies the word's letters in order and skips repeats, so "LETTER" gives
                        // L, E, T, R with effectiveLength 4. Unused slots still hold '\0' and
                        // never match a real letter.
                        int effectiveLength = 0;
                        for (int k = 0; k < wordokuLetters.Length; k++)
                        {
                            bool foundAlready = false;
                            for (int f = 0; f < currentWordoku.letters.Length; f++)
                            {
                                if (wordokuLetters[k] == currentWordoku.letters[f])
                                {
                                    foundAlready = true;
                                    break;
                                }
                            }
                            if (!foundAlready)
                            {
                                currentWordoku.letters[effectiveLength] = wordokuLetters[k];
                                effectiveLength++;
                            }
                        }

                        // Seeded with the puzzle's first answer digit, so the same puzzle always
                        // receives the same filler letters on every load.
                        System.Random rand = new System.Random(currentPuzzle.correct[0,0]);
                        if (effectiveLength < maxLength)
                        {
                            bool usedAlready = false;
                            char nextChar = ' ';
                            // Fills the remaining slots with random lowercase letters from 'a' to
                            // 'z' (character codes 97–122), drawing again whenever a letter
                            // already appears.
                            for (int k = effectiveLength; k < maxLength; k++)
                            {
                                do
                                {
                                    usedAlready = false;
                                    nextChar = Convert.ToChar(rand.Next(97, 123));
                                    for (int j = 0; j < effectiveLength; j++)
                                    {
                                        if (nextChar == currentWordoku.letters[j])
                                        {
                                            usedAlready = true;
                                            break;
                                        }
                                    }
                                } while (usedAlready);
                                currentWordoku.letters[effectiveLength] = nextChar;
                                effectiveLength++;
                            }
                        }

                        // Random the currentWordoku letters here
                        char[] lettersTemp = new char[maxLength];
                        // Snapshot of the alphabet before it is cleared to '.' and redistributed.
                        // '.' marks both empty target slots and letters already placed.
                        for (int k = 0; k < maxLength; k++)
                        {
                            lettersTemp[k] = currentWordoku.letters[k];
                        }

                        effectiveLength = 0;
                        for (int k = 0; k < maxLength; k++)
                        {
                            currentWordoku.letters[k] = '.';
                        }

                        // For word position j, the matching letter is placed at the slot for the
                        // digit in answer cell (j, j), so the diagonal spells the word in order.
                        // For example, if correct[0,0] is 7 and the word starts with 'p',
                        // letters[6] becomes 'p'. Each letter is used once, since it is replaced
                        // by '.' once placed.
                        for (int j = 0; j < maxLength; j++)
                        {
                            for (int k = 0; k < maxLength; k++)
                            {
                                if (wordokuLetters[j] == lettersTemp[k] && lettersTemp[k] != '.')
                                {
                                    currentWordoku.letters[currentPuzzle.correct[j, j] - 1] = lettersTemp[k];
                                    lettersTemp[k] = '.';
                                    effectiveLength++;
                                }
                            }
                        }
                        
                        // Slots still holding '.' take the leftover filler letters in order, so
                        // all nine digits end up with a letter.
                        for (int j = 0; j < maxLength; j++)
                        {
                            if (currentWordoku.letters[j] == '.')
                            {
                                for (int k = 0; k < maxLength; k++)
                                {
                                    if (lettersTemp[k] != '.')
                                    {
                                        currentWordoku.letters[j] = lettersTemp[k];
                                        lettersTemp[k] = '.';
                                        break;
                                    }
                                }
                            }
                        }
                        success = true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            if (NorvitiaExceptionHandler.Instance != null)
                NorvitiaExceptionHandler.Instance.CrashLog("Error loading wordoku level: " + levelPack + "-" + puzzleNo, e.ToString().Substring(0, 150));
            return false;
        }
        if (success)
        {
	        return true;
        }
        return false;
    }

    // puzzleNo should be from 0-99
    private bool LoadKillerLevel(string levelPack, int puzzleNo)
    {
        // Reads the puzzleNo-th ';' record with ','-separated fields, where field 1 holds the
        // answer digits, field 2 a cage code per cell and field 3 two sum digits per cell. It
        // rebuilds the cage list by flood fill and spawns one sum label per cage, then lets the
        // killer model index cells and work out combinations.
        bool success = false;
        try
        {
            int pWidth = puzzleSetup.width;
            int pHeight = puzzleSetup.height;

            string contentOfFiles = Globals.norvitiaPlatform.ReadFile(levelPack);
            if (contentOfFiles == null || contentOfFiles.Length < 100)
            {
                if (NorvitiaExceptionHandler.Instance != null)
                    NorvitiaExceptionHandler.Instance.CrashLog("Error loading killer level: " + levelPack + "-" + puzzleNo, "File contents is not large enough to be a valid level file: " + ((contentOfFiles == null) ? " null." : contentOfFiles.Length.ToString()));
                return false;
            }

            currentPuzzle = new CurrentPuzzle();
            currentPuzzle.width = pWidth;
            currentPuzzle.height = pHeight;
            currentPuzzle.regionWidth = puzzleSetup.regionWidth;
            currentPuzzle.regionHeight = puzzleSetup.regionHeight;

            currentPuzzle.original = new int[currentPuzzle.width, currentPuzzle.height];
            currentPuzzle.correct = new int[currentPuzzle.width, currentPuzzle.height];
            currentPuzzle.current = new int[currentPuzzle.width, currentPuzzle.height];
            currentPuzzle.markup = new int[currentPuzzle.width, currentPuzzle.height, currentPuzzle.numberCount];
            currentPuzzle.wasMarkupChanged = new bool[currentPuzzle.width, currentPuzzle.height];
            
            // Unlike the wordoku and classic loaders, this file stores cells row by row, with x
            // advancing first.
            string[] lines = contentOfFiles.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines != null && lines.Length > puzzleNo)
            {
                string line = lines[puzzleNo];
                if (line != null && line.Length > 5)
                {
                    string[] members = line.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    if (members != null && members.Length > 1)
                    {
                        currentKiller = new KillerPuzzle();
                        string numbersText = members[1];
                        string cagesText = members[2];
                        string sumsText = members[3];

                        int i = 0;
                        int x = 0, y = 0;

                        // Row-major: character i fills (i % width, i / width), so on 9x9 character
                        // 10 goes to (1, 1).
                        for (i = 0; i < numbersText.Length; i++)
                        {
                            currentPuzzle.correct[x, y] = kTools.TryParseInt(numbersText[i].ToString());
                            x++;
                            if (x >= puzzleSetup.width)
                            {
                                x = 0;
                                y++;
                            }
                        }

                        // Load cages
                        int[,] cages = new int[MaxNumColumns,MaxNumRows];
                        // Cage codes use the same row-major order. Cells past the text's end keep
                        // 0, which is itself a valid code here.
                        x = y = 0;
                        currentKiller.cages = new List<Cage>();
                        for (i = 0; i < cagesText.Length; i++)
                        {
                            cages[x,y] = kTools.TryParseInt(cagesText[i].ToString());
                            x++;
                            if (x >= puzzleSetup.width)
                            {
                                x = 0;
                                y++;
                            }
                        }

                        // The pool is looked up once and kept. On later killer loads the old
                        // labels are despawned first so the previous puzzle's sums do not remain.
                        if (poolKillerSums == null)
                        {
                            poolKillerSums = PoolManager.Pools["Killer Sums"];

                        }
                        else
                        {
                            poolKillerSums.DespawnAll();
                        }

                        int cagesCreated = 0;
                        // Scanning row by row means each cage is found, and gets its id and label,
                        // at its first cell in reading order, the top row then leftmost. That is
                        // where the label is drawn.
                        for (y = 0; y < MaxNumRows; y++)
			            {
			                for (x = 0; x < MaxNumColumns; x++)
			                {
                                // -1 marks cells already claimed by a cage, so each cell joins
                                // exactly one cage.
                                if (cages[x, y] > -1)
                                {
                                    List<int[]> queue = new List<int[]>();
                                    int curx = x;
                                    int cury = y;
                                    int colorCode = cages[x, y];
                                    Cage cage = new Cage();
                                    cage.cells = new List<CageCell>();

                                    cage.id = cagesCreated;
                                    cagesCreated++;

                                    cage.color = GetKillerColor(colorCode);
                                    // The +1 and -1 cancel out, leaving two characters per cell:
                                    // for (2, 1) on 9x9 the index is (9 * 1 + 2) * 2 = 22, so the
                                    // sum is read from characters 22 and 23.
                                    int cellNumber = puzzleSetup.width * cury + curx + 1;
                                    cellNumber--;
                                    cellNumber *= 2;
                                    {
                                        string sumDigits = "" + sumsText[cellNumber] + sumsText[cellNumber + 1];
                                        cage.sum = kTools.TryParseInt(sumDigits, 0);
                                    }
                                    // The label is drawn in the cage's first cell, offset toward
                                    // its top-left. For x = 0, y = 0: floor(-319 + 0 + 35.56) - 33
                                    // = -317 and floor(319 - 35.56) + 27 = 310.
                                    Transform spawned = poolKillerSums.Spawn(prefabKillerSum);
                                    spawned.parent = transKillerSumsParent;
                                    spawned.localScale = Vector3.one;
                                    KillerSumBehavior sum = spawned.GetComponent<KillerSumBehavior>();
                                    sum.textSum.text = cage.sum.ToString();
                                    sum.textSum.Commit();
                                    sum.trans.localPosition = new Vector3(Mathf.Floor(-319f + x * CellPixelSize + HalfCellPixelSize) - 33, Mathf.Floor(319f - y * CellPixelSize - HalfCellPixelSize) + 27, 0f);
                                    // z = -1 keeps the label in front of the cell graphics.
                                    sum.trans.SetZ(-1);
                                    sum.cellx = x;
                                    sum.celly = y;

                                    cage.sumObject = sum;

                                    // Breadth-first fill from the first cell over up, right, down
                                    // and left neighbours sharing the colour code. A cage is
                                    // therefore the connected area of one code, and two touching
                                    // cages with the same code would merge into one.
                                    queue.Add(new int[] { curx, cury });
                                    cages[curx, cury] = -1;

                                    while (queue.Count > 0)
                                    {
                                        curx = queue[0][0];
                                        cury = queue[0][1];
                                        cage.cells.Add(new CageCell(curx, cury));

                                        // Each neighbour test re-reads the queue head, because
                                        // curx and cury are shifted by each test before the next
                                        // one.
                                        cury--;
                                        if (cury >= 0 && cury < puzzleSetup.height && cages[curx, cury] == colorCode)
                                        {
                                            queue.Add(new int[] { curx, cury });
                                            cages[curx, cury] = -1;
                                        }

                                        curx = queue[0][0];
                                        cury = queue[0][1];
                                        curx++;
                                        if (curx >= 0 && curx < puzzleSetup.width && cages[curx, cury] == colorCode)
                                        {
                                            queue.Add(new int[] { curx, cury });
                                            cages[curx, cury] = -1;
                                        }

                                        curx = queue[0][0];
                                        cury = queue[0][1];
                                        cury++;
                                        if (cury >= 0 && cury < puzzleSetup.height && cages[curx, cury] == colorCode)
                                        {
                                            queue.Add(new int[] { curx, cury });
                                            cages[curx, cury] = -1;
                                        }

                                        curx = queue[0][0];
                                        cury = queue[0][1];
                                        curx--;
                                        if (curx >= 0 && curx < puzzleSetup.width && cages[curx, cury] == colorCode)
                                        {
                                            queue.Add(new int[] { curx, cury });
                                            cages[curx, cury] = -1;
                                        }

                                        // Removing the head only after all four tests keeps
                                        // queue[0] valid for them.
                                        queue.RemoveAt(0);
                                    }
                                    currentKiller.cages.Add(cage);
                                }
			                }
			            }
                        // Runs once all cages exist, so every cell's cage lookup and every cage's
                        // combination list match the finished list.
                        currentKiller.UpdateCageIndices();
                        currentKiller.CalculateCombinations();
                        success = true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            if (NorvitiaExceptionHandler.Instance != null)
                NorvitiaExceptionHandler.Instance.CrashLog("Error loading wordoku level: " + levelPack + "-" + puzzleNo, e.ToString().Substring(0, 150));
            return false;
        }
        if (success)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps a cage code from the level file to a tint using the gameplay colour scheme. Scheme 0
    /// has two orderings depending on the input method, while schemes 1 and 2 ignore it. Codes
    /// outside 1–7, including 0, fall through.
    /// </summary>
    Color GetKillerColor(int colorCode)
    {
        if (Globals.savegame.colorSchemeGameplay == 0)
        {
            if (Globals.savegame.inputMethod)
            {
                switch (colorCode)
                {
                    case 1:
                        return kTools.RGBA(230, 210, 185, 255);
                    case 2:
                        return kTools.RGBA(140, 205, 255, 255);
                    case 3:
                        return kTools.RGBA(120, 160, 20, 255);
                    case 4:
                        return kTools.RGBA(200, 150, 70, 255);
                    case 5:
                        return kTools.RGBA(150, 200, 150, 255);
                    case 6:
                        return kTools.RGBA(100, 100, 200, 255);
                    case 7:
                        return kTools.RGBA(100, 100, 100, 255);
                }
            }
            else
            {
                switch (colorCode)
                {
                    case 1:
                        return kTools.RGBA(200, 150, 70, 255);
                    case 2:
                        return kTools.RGBA(230, 210, 185, 255);
                    case 3:
                        return kTools.RGBA(235, 150, 0, 255);
                    case 4:
                        return kTools.RGBA(120, 160, 20, 255);
                    case 5:
                        return kTools.RGBA(150, 200, 150, 255);
                    case 6:
                        return kTools.RGBA(100, 100, 200, 255);
                    case 7:
                        return kTools.RGBA(100, 100, 100, 255);
                }
            }
        }
        else if (Globals.savegame.colorSchemeGameplay == 1)
        {
            switch (colorCode)
            {
                case 1:
                    return kTools.RGBA(135, 130, 100, 255);
                case 2:
                    return kTools.RGBA(245, 240, 195, 255);
                case 3:
                    return kTools.RGBA(225, 195, 110, 255);
                case 4:
                    return kTools.RGBA(195, 120, 65, 255);
                case 5:
                    return kTools.RGBA(160, 160, 160, 255);
                case 6:
                    return kTools.RGBA(100, 100, 200, 255);
                case 7:
                    return kTools.RGBA(100, 100, 100, 255);
            }
        }
        else if (Globals.savegame.colorSchemeGameplay == 2)
        {
            switch (colorCode)
            {
                case 1:
                    return kTools.RGBA(195, 180, 130, 255);
                case 2:
                    return kTools.RGBA(150, 140, 80, 255);
                case 3:
                    return kTools.RGBA(225, 220, 200, 255);
                case 4:
                    return kTools.RGBA(180, 155, 180, 255);
                case 5:
                    return kTools.RGBA(185, 145, 70, 255);
                case 6:
                    return kTools.RGBA(100, 100, 200, 255);
                case 7:
                    return kTools.RGBA(100, 100, 100, 255);
            }
        }
        // Unknown codes get a random colour, so that cage looks different on every load.
        Globals.Log("Warning, too high or invalid color code in GetKillerColor()");
        return new Color(kTools.Random(0, 255) / 255.0f, kTools.Random(0, 255) / 255.0f, kTools.Random(0, 255) / 255.0f);
    }

    /// <summary>
    /// Loads a classic 9x9 or 6x6 puzzle. It finds the text "puzzleNo " in the file, reads width *
    /// height answer digits column by column, skips a separator, then reads the given digits the
    /// same way. Any character other than a digit or A–F throws and the method returns false.
    /// </summary>
    private bool LoadLevel(string levelPack, int puzzleNo)
    {
        bool success = false;
        try
        {
            int pWidth = puzzleSetup.width;
            int pHeight = puzzleSetup.height;

            string contentOfFiles = Globals.norvitiaPlatform.ReadFile(levelPack);
            if (contentOfFiles == null || contentOfFiles.Length < 10)
            {
                if (NorvitiaExceptionHandler.Instance != null)
                    NorvitiaExceptionHandler.Instance.CrashLog("Error loading sudoku level: " + levelPack + "-" + puzzleNo, "File contents is not large enough to be a valid level file: " + ((contentOfFiles == null) ? " null." : contentOfFiles.Length.ToString()));
                return false;
            }

            currentPuzzle = new CurrentPuzzle();
            currentPuzzle.width = pWidth;
            currentPuzzle.height = pHeight;
            currentPuzzle.regionWidth = puzzleSetup.regionWidth;
            currentPuzzle.regionHeight = puzzleSetup.regionHeight;

            currentPuzzle.original = new int[currentPuzzle.width, currentPuzzle.height];
            currentPuzzle.correct = new int[currentPuzzle.width, currentPuzzle.height];
            currentPuzzle.current = new int[currentPuzzle.width, currentPuzzle.height];
            currentPuzzle.markup = new int[currentPuzzle.width, currentPuzzle.height, currentPuzzle.numberCount];
            currentPuzzle.wasMarkupChanged = new bool[currentPuzzle.width, currentPuzzle.height];

            // IndexOf returns the first match, and the label's length is added to land on the
            // first answer character. For puzzle 7 the search text is "7 " (2 characters).
            int iStartCorrect = contentOfFiles.IndexOf(puzzleNo + " ");
            // + puzzle no + 1 for the number and string marker
            iStartCorrect += (puzzleNo + " ").Length;
            char currentChar = ' ';
            int x = 0, y = 0;
            // A–F are accepted but not stored, so such a cell keeps 0 in the model.
            do
            {
                currentChar = contentOfFiles[iStartCorrect];
                if (char.IsNumber(currentChar))
                {
                    currentPuzzle.correct[x, y] = currentChar - 48;
                }
                else if (currentChar == 'A' || currentChar == 'B' || currentChar == 'C' || currentChar == 'D' || currentChar == 'E' || currentChar == 'F')
                {
                    Debug.Log("Need to fill in abcdef letters");
                }
                else
                {
                    throw new Exception("This is not a valid number: " + currentChar);
                }

                y++;
                if (y >= currentPuzzle.height)
                {
                    y = 0;
                    x++;
                }

                iStartCorrect++;
            } while (x < currentPuzzle.width && y < currentPuzzle.height);


            // After the answer grid, the label length plus two more characters are skipped to
            // reach the givens: 4 characters for puzzle 7, 5 for puzzle 42.
            iStartCorrect += (puzzleNo + " ").Length + 2;
            x = y = 0;
            do
            {
                currentChar = contentOfFiles[iStartCorrect];
                if (char.IsNumber(currentChar))
                {
                    currentPuzzle.original[x, y] = currentChar - 48;
                    currentPuzzle.current[x, y] = currentChar - 48;
                }
                else if (currentChar == 'A' || currentChar == 'B' || currentChar == 'C' || currentChar == 'D' || currentChar == 'E' || currentChar == 'F')
                {
                    Globals.Log("Need to fill in abcdef letters");
                }
                else
                {
                    throw new Exception("This is not a valid number: " + currentChar);
                }

                y++;
                if (y >= currentPuzzle.height)
                {
                    y = 0;
                    x++;
                }

                iStartCorrect++;
            } while (x < currentPuzzle.width && y < currentPuzzle.height); 
            success = true;
        }
        catch (Exception e)
        {
            if (NorvitiaExceptionHandler.Instance != null)
                NorvitiaExceptionHandler.Instance.CrashLog("Error loading wordoku level: " + levelPack + "-" + puzzleNo, e.ToString().Substring(0, 150));
            return false;
        }
        if (success)
        {
            return true;
        }
        return false;
	}

    /// <summary>
    /// Draws the model onto the text meshes: givens in the normal colour, player digits in
    /// ColorManualNumber, and empty text elsewhere. It then runs a full board update so highlights
    /// and the win check match the loaded state.
    /// </summary>
    public void FillVisualBoardBeforePlay()
    {
        for (int y = 0; y < currentPuzzle.height; y++)
        {
            for (int x = 0; x < currentPuzzle.width; x++)
            {
                // Only non-given cells can hold a player digit, and only those get the player
                // colour.
                if (currentPuzzle.original[x, y] == 0)
                {
                    if (currentPuzzle.current[x, y] != 0)
					{
						CellNumberSetNumber(x, y, currentPuzzle.current[x, y]);
						CellNumberColor(x, y, ColorManualNumber);
					}
					else
					{
						CellNumberSetNumber(x, y);
					}
                }
                else
                {
                    CellNumberSetNumber(x, y, currentPuzzle.original[x, y]);
                }
                CellNumberCommit(x, y);
            }
        }
		
		// Runs with its defaults, so a restored board that is already solved is treated as won at
		// once.
		UpdatePuzzleBoard();
    }

    /// <summary>
    /// Empties all 81 meshes, not just the active board, so switching from 9x9 to 6x6 leaves no
    /// stale digits outside the 6x6 area.
    /// </summary>
    public void ClearComplete9x9Board()
    {
        for (int y = 0; y < MaxNumRows; y++)
        {
            for (int x = 0; x < MaxNumColumns; x++)
            {
                CellNumberSetNumber(x, y);
                CellNumberCommit(x, y);
            }
        }
    }

    /// <summary>
    /// Moves on to the next puzzle: it clears the board, turns auto notes off, resets the free
    /// version's counter once it reaches the free limit, asks PuzzleSetup for the next pack and
    /// level, recomputes the level set and runs Init.
    /// </summary>
    public void StartNextLevel()
    {
        hasCachedAd = false;
		ClearAllMarkups();
		ClearComplete9x9Board();
        ToggleAutoNotes(false);
        // In the free version, a counter at or past highestFreeLevel wraps back to 0 before the
        // next level is chosen.
        if (!Globals.norvitiaPlatform.IsPremiumVersion() && Globals.gameBehavior.CurrentPlayedLevel >= Globals.norvitiaPlatform.highestFreeLevel)
        {
            Globals.gameBehavior.CurrentPlayedLevel = 0;
        }
        puzzleSetup.packNo = puzzleSetup.GetNextLevelPack();
        puzzleSetup.levelNo = puzzleSetup.GetNextLevel();

        if (puzzleSetup.packNo > 9)
        {
            puzzleSetup.levelSet = 1;
        }
        else
        {
            puzzleSetup.levelSet = 0;
        }
        // Init loads the new level, because isLoadingSaveGame is expected to be false on this
        // path.
        this.Init();
    }

    /// <summary>
    /// Resets the current puzzle to its givens. It clears won state, notes and undo history,
    /// re-applies the second-star rule and the starting-notes option, then starts a fresh timer
    /// running.
    /// </summary>
    public void RestartPuzzle()
    {
        puzzleIsWon = false;
        numCorrectCells = 0;
        prevCombinationsCageId = -1;
        hasCachedAd = false;
        if (Globals.savegame.highlightInvalidNumbers || GameOptions.enableAutoMarkup)
        {
            if (!puzzleSetup.isDailyChallenge)
            {
                secondStarDisabled = true;
            }
            else
            {
                secondStarDisabled = false;
            }
        }
        else
        {
            secondStarDisabled = false;
        }

        if (Globals.gameBehavior.undoStack != null)
        {
            Globals.gameBehavior.undoStack.Clear();
        }
        ClearAllMarkups();

        for (int y = 0; y < currentPuzzle.height; y++)
        {
            for (int x = 0; x < currentPuzzle.width; x++)
            {
                // Copying the givens back means any player digit disappears and its cell becomes
                // empty.
                currentPuzzle.current[x, y] = currentPuzzle.original[x, y];
                if (currentPuzzle.original[x, y] == 0)
                {
					CellNumberSetNumber(x, y);
                }
                else
                {
                    CellNumberSetNumber(x, y, currentPuzzle.original[x, y]);
                }
                CellNumberCommit(x, y);
            }
        }

        if (Globals.savegame.fillNotesStart)
        {
            FillNotesOnStart();
        }

        UpdatePuzzleBoard();
        // InitTimer leaves the timer paused, so it is unpaused straight away here, unlike the
        // first start.
        this.InitTimer();
        this.UnpauseTimer();
    }

    /// <summary>
    /// Only switching on triggers a refresh. Switching off leaves the computed notes on the board.
    /// </summary>
    public void ToggleAutoNotes(bool isOn)
    {
        GameOptions.enableAutoMarkup = isOn;
        if (isOn)
        {
            UpdatePuzzleBoard();
        }
    }

    /// <summary>
    /// Steps the number selection forward and wraps 9 to 0 (6 to 0 on 6x6). From no selection it
    /// jumps to 1. The result goes through ClickedNumberButton like a button press.
    /// </summary>
    public void IncreaseSelectedNumber()
    {
        int newNumberInt = currentSelectedNumber + 1;
        if (currentSelectedNumber == -1)
        {
            newNumberInt = 1;
        }
        else
        {
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
            {
                if (newNumberInt > 6)
                {
                    newNumberInt = 0;
                }
            }
            else
            {
                if (newNumberInt > 9)
                {
                    newNumberInt = 0;
                }
            }
        }
        ClickedNumberButton(newNumberInt);
    }

    /// <summary>
    /// Steps back and wraps 0 to 9 (0 to 6 on 6x6). From no selection it also goes to 1, the same
    /// as the increase.
    /// </summary>
    public void DecreaseSelectedNumber()
    {
        int newNumberInt = currentSelectedNumber - 1;
        if (currentSelectedNumber == -1)
        {
            newNumberInt = 1;
        }
        else
        {
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
            {
                if (newNumberInt < 0)
                {
                    newNumberInt = 6;
                }
            }
            else
            {
                if (newNumberInt < 0)
                {
                    newNumberInt = 9;
                }
            }
        }
        ClickedNumberButton(newNumberInt);
    }

    /// <summary>
    /// Lower-cases the typed letter and selects the digit whose slot holds it, for example if
    /// letters[4] is 'r', typing 'R' selects 5. Letters not in the alphabet do nothing.
    /// </summary>
    public void PressedLetterInWordoku(char letter)
    {
        letter = char.ToLower(letter);
        for (int i = 0; i < currentWordoku.letters.Length; i++)
        {
            if (letter == currentWordoku.letters[i])
            {
                ClickedNumberButton(i + 1);
            }
        }
    }

    /// <summary>
    /// Handles a number button or key. In cell-first input mode it enters the number into the
    /// selected cell right away. Otherwise it toggles the number as the active one to place on
    /// later taps. -1 or any other negative clears the selection.
    /// </summary>
    public void ClickedNumberButton(int number)
    {
        // Can not select a number above 6 in a 6x6 game
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6 && number > 6)
            return;

        // In cell-first mode nothing happens without a valid selected cell, since the number would
        // have nowhere to go.
        if (Globals.savegame.inputMethod)
        {
            if (currentSelectedCell.x < 0 || currentSelectedCell.y < 0 
                || currentSelectedCell.x >= puzzleSetup.width || currentSelectedCell.y >= puzzleSetup.height)
            {
                return;
            }
        }

        // Turn off the previously selected button
        if (currentSelectedNumber > -1 && currentSelectedNumber - 1 < Norvitia.Globals.menuGameplay.spriteButtons.Length)
        {
            {
                // Index 0 is a real button here, so number 0 has its own highlight, unlike
                // numberButtons, where slot 0 holds button 1.
                Norvitia.Globals.menuGameplay.spriteButtons[currentSelectedNumber].color = Color.white;
            }
        }

        // Turn on the button
        if (number > -1 && number - 1 < Norvitia.Globals.menuGameplay.spriteButtons.Length)
        {
            // Givens cannot be overwritten; only cells whose original value is below 1 accept the
            // number.
            if (Globals.savegame.inputMethod)
            {
                if (currentPuzzle.original[(int)currentSelectedCell.x, (int)currentSelectedCell.y] < 1)
                {
                    if (currentSelectedCell.x >= 0 && currentSelectedCell.y >= 0 && currentSelectedCell.x < puzzleSetup.width && currentSelectedCell.y < puzzleSetup.height)
                    {
                        InsertNumber((int)currentSelectedCell.x, (int)currentSelectedCell.y, number);
                        // The selection is set only for the refresh and then cleared, so cells
                        // holding that digit flash the highlight once without keeping a number
                        // selected. registerWon is false here, which suppresses the win from this
                        // refresh; InsertNumber's own refresh handles it.
                        currentSelectedNumber = number;
                        UpdatePuzzleBoard(false, false);
                        currentSelectedNumber = -1;
                    }
                }
                
            }
            else
            {
                // Pressing the selected number again deselects it. Any other number becomes
                // selected and its button turns red.
                if (currentSelectedNumber == number)
                {
                    currentSelectedNumber = -1;
                }
                else
                {
                    currentSelectedNumber = number;
                    Norvitia.Globals.menuGameplay.spriteButtons[currentSelectedNumber].color = Color.red;

                }
                UpdatePuzzleBoard();
            }
        }
        else
        {
            currentSelectedNumber = -1;
        }
    }

    /// <summary>
    /// Checks whether the 0-based region holds the number anywhere except the ignored cell. The
    /// ignore applies only when both ignoreX and ignoreY are set, so a single -1 disables it.
    /// </summary>
    public bool CheckRegionContains(int number, int region, int ignoreX = -1, int ignoreY = -1)
    {
        // NOTE: region is expected to be 0-indexed, as GetRegionStartPos() takes it
        int startPosX = 0, startPosY = 0;
        GetRegionStartPos(region, out startPosX, out startPosY);

        for (int x = startPosX; x < startPosX + currentPuzzle.regionWidth; x++)
        {
            for (int y = startPosY; y < startPosY + currentPuzzle.regionHeight; y++)
            {
                if (currentPuzzle.current[x, y] == number)
                {
                    if (ignoreX != -1 && ignoreY != -1)
                    {
                        if (x == ignoreX && y == ignoreY)
                        {
                            continue;
                        }
                    }
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Board input is accepted only while no popup or gameplay menu is open, a puzzle exists, Init
    /// has finished and the puzzle is not won.
    /// </summary>
    public bool ReceivePuzzleClick() 
    {
        return !Norvitia.Globals.menuGameplay.isShowingPopupMenu && !Norvitia.Globals.menuGameplay.isShowingGameplayMenu
            && this.currentPuzzle != null && isPuzzleInitialized && !this.puzzleIsWon;
    }
                
    /// <summary>
    /// True when the number does not already appear elsewhere in the cell's row, column or region.
    /// The cell's own value is ignored, so a cell can be tested while it already holds the number,
    /// and 0 is never placeable.
    /// </summary>
    public bool CanNumberBePlaced(int thex, int they, int number)
    {
        if (number == 0)
        {
            return false;
        }


        // Check for row
        for (int i = 0; i < currentPuzzle.width; i++)
		{
            // if same row, but not the same cell containing number
            if (i != thex && currentPuzzle.current[i, they] == number)
            {
                return false;
            }
		}

		// Check for column
		for (int i = 0; i < currentPuzzle.height; i++)
        {
            // if same column, but not the same cell
			if (i != they && currentPuzzle.current[thex, i] == number)
			{
				return false;
			}
		}

        // Check the region
        if (CheckRegionContains(number, GetRegion(thex, they) - 1, thex, they))
            return false;

        return true;
    }

    /// <summary>
    /// Opens or refreshes the killer combinations list for the cage under a tap. Each stored
    /// combination is listed; those that no longer fit the cage's filled cells or cannot be placed
    /// are wrapped in the text mesh's colour markup. The cage's cells are tinted, and any error
    /// simply closes the window.
    /// </summary>
    private void ShowCombinationsWindow(Vector2 tapPosition, bool updateOnly = false)
    {
        if (!ReceivePuzzleClick())
        {
            return;
        }
        if (puzzleSetup.sudokuType != PuzzleSetup.SudokuType.Killer)
        {
            return;
        }
        if (puzzleIsWon)
        {
            return;
        }
        try
        {
            // The frame rate is raised while the window is open; HideCombinationsWindow lowers it
            // again.
            Globals.norvitiaPlatform.SetHigherFramerate();

            // With updateOnly the tap position is ignored and the cage comes from
            // prevCombinationsCageId, which lets InsertNumber refresh the open list after each
            // entry.
            int posx = GetCellTapX(tapPosition.x);
            int posy = GetCellTapY(tapPosition.y);
            if (updateOnly || (posx > -1 && posy > -1))
            {
                int foundCageId = 0;
                if (updateOnly)
                {
                    foundCageId = prevCombinationsCageId;
                }
                else
                {
                    foundCageId = currentKiller.GetCageId(posx, posy);
                    if (foundCageId < 0)
                    {
                        return;
                    }
                }

                // Before tinting a new cage, the previous cage's cells get their normal colour
                // back, plus the selection tint where it applies in cell-first mode.
                if (prevCombinationsCageId > -1 && prevCombinationsCageId != foundCageId && prevCombinationsCageId < currentKiller.cages.Count)
                {
                    for (int c = 0; c < currentKiller.cages[prevCombinationsCageId].cells.Count; c++)
                    {
                        ColorCellNormal(currentKiller.cages[prevCombinationsCageId].cells[c].x, currentKiller.cages[prevCombinationsCageId].cells[c].y);
                        if (Globals.savegame.inputMethod)
                        {
                            CheckRevertToCellSelectionColors(currentKiller.cages[prevCombinationsCageId].cells[c].x, currentKiller.cages[prevCombinationsCageId].cells[c].y);
                        }
                    }
                }

                // A repeated tap on the same cell skips the rebuild, but still marks the existing
                // window as shown at the end.
                if (currentCombinationShowing != new Vector2(posx, posy) || updateOnly)
                {
                    if (foundCageId < currentKiller.cages.Count)
                    {
                        currentCombinationWindow = Globals.menuGameplay.SpawnCombinationsWindow();
                        currentCombinationWindow.textCombinations.text = string.Empty;
                        // A combination counts as valid when each of its numbers that the cage
                        // does not already hold fits at least one cage cell, and every filled cage
                        // cell holds a number from the combination. For a two-cell sum-5 cage with
                        // a 3 entered, {1,4} is greyed because 3 is not in it, while {2,3} stays
                        // plain if 2 fits somewhere in the cage.
                        for (int j = 0; j < currentKiller.cages[foundCageId].combinations.Count; j++)
                        {
                            string nextCombination = string.Empty;
                            bool isValidCombination = true;
                            // Check if ANY of the numbers of the combination can be placed
                            for (int s = 0; s < currentKiller.cages[foundCageId].combinations[j].Length; s++)
                            {
                                if (isValidCombination)
                                {
                                    int number = currentKiller.cages[foundCageId].combinations[j][s];
                                    // Check if CURRENT number is already filled in for another cell
                                    if (number != 0 && !currentKiller.cages[foundCageId].CheckContainsNumber(number))
                                    {
                                        // Any one cage cell suffices. CanNumberBePlaced checks
                                        // only row, column and region, not the cage sum.
                                        bool canThisBePlaced = false;
                                        for (int i = 0; i < currentKiller.cages[foundCageId].cells.Count; i++)
                                        {
                                            if (CanNumberBePlaced(currentKiller.cages[foundCageId].cells[i].x, currentKiller.cages[foundCageId].cells[i].y, number))
                                            {
                                                canThisBePlaced = true;
                                                break;
                                            }
                                        }
                                        if (!canThisBePlaced)
                                        {
                                            isValidCombination = false;
                                        }
                                    }
                                    if (isValidCombination)
                                    {
                                        for (int m = 0; m < currentKiller.cages[foundCageId].cells.Count; m++)
                                        {
                                            // Check if MATCHING on CURRENT number i already filled in
                                            bool matched = false;
                                            // Empty cells fit every combination; only filled cells
                                            // can rule one out.
                                            if (currentKiller.cages[foundCageId].cells[m].cellValueInt > 0)
                                            {
                                                for (int p = 0; p < currentKiller.cages[foundCageId].combinations[j].Length; p++)
                                                {
                                                    if (currentKiller.cages[foundCageId].combinations[j][p] == currentKiller.cages[foundCageId].cells[m].cellValueInt)
                                                    {
                                                        matched = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Not filled in - Viable!
                                                matched = true;
                                            }

                                            if (!matched)
                                            {
                                                isValidCombination = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // The text is built even after the combination has failed, so
                                // greyed entries still show all their numbers.
                                nextCombination += currentKiller.cages[foundCageId].combinations[j][s].ToString();
                                if (s < currentKiller.cages[foundCageId].combinations[j].Length - 1)
                                {
                                    nextCombination += ",";
                                }
                            }

                            // Paint the ones that arent compatible in grey
                            if (isValidCombination)
                            {
                                currentCombinationWindow.textCombinations.text += nextCombination + "\n";
                            }
                            else
                            {
                                currentCombinationWindow.textCombinations.text += "^c777F" + nextCombination + "^cFFFF\n";
                            }
                        }
                        currentCombinationWindow.textCombinations.Commit();
                        currentCombinationWindow.UpdateSize();
                        // Only a tap records the shown cell; a refresh keeps the old one, so the
                        // next tap on that cell is still recognised as a repeat.
                        if (!updateOnly)
                        {
                            currentCombinationShowing = new Vector2(posx, posy);
                        }
                        for (int i = 0; i < currentKiller.cages[foundCageId].cells.Count; i++)
                        {
                            ColorCellCage(currentKiller.cages[foundCageId].cells[i].x, currentKiller.cages[foundCageId].cells[i].y);
                        }

                        // Remembered so the next tap, refresh or close can restore this cage's
                        // colours.
                        prevCombinationsCageId = foundCageId;
                    }
                }
                // Runs on both the rebuild and the repeat-tap paths, so a window hidden earlier is
                // shown again.
                currentCombinationWindow.isShown = true;
            }
        }
        catch (Exception)
        {
            HideCombinationsWindow();
        }
    }

    /// <summary>
    /// Closes the combinations window and restores normal and selection colours on the tinted cage.
    /// Then it clears the tracking state and lowers the frame rate unless told not to.
    /// </summary>
    public void HideCombinationsWindow(bool dontLowerFramerate = false)
    {
        if (currentCombinationWindow != null)
        {
            currentCombinationWindow.isShown = false;
        }
        Globals.menuGameplay.DeSpawnCombinationsWindow();
        currentCombinationShowing = new Vector2(-1, -1);
        // Reads currentKiller only when a cage was tinted, which can only happen in killer mode.
        if (prevCombinationsCageId > -1)
        {
            for (int i = 0; i < currentKiller.cages[prevCombinationsCageId].cells.Count; i++)
            {
                ColorCellNormal(currentKiller.cages[prevCombinationsCageId].cells[i].x, currentKiller.cages[prevCombinationsCageId].cells[i].y);
                if (Globals.savegame.inputMethod)
                {
                    CheckRevertToCellSelectionColors(currentKiller.cages[prevCombinationsCageId].cells[i].x, currentKiller.cages[prevCombinationsCageId].cells[i].y);
                }
            }
        }

        prevCombinationsCageId = -1;
        currentCombinationWindow = null;
        if (!dontLowerFramerate)
        {
            Globals.norvitiaPlatform.SetLowerFramerate();
        }
    }

    /// <summary>
    /// Lets the player drag the combinations window. A drag that begins over the window's collider
    /// marks the pointer as over it, and the end of the drag clears that. Movement is scaled from
    /// screen pixels to the window's layout units.
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
        if (currentCombinationWindow == null)
        {
            return;
        }
        // The start of the drag is checked with a forward ray from the world point under the
        // finger, so only a drag beginning on the window grabs it.
        if (gesture.State == GestureRecognitionState.Started)
        {
            if (currentCombinationWindow != null)
            {
                Vector3 screenPos = new Vector3(gesture.Position.x, gesture.Position.y, 0f);
                Vector3 worldPos = Norvitia.Globals.adminBehavior.GameCamera.ScreenToWorldPoint(screenPos);
                RaycastHit hit;
                if (Physics.Raycast(worldPos, Vector3.forward, out hit) && hit.collider == currentCombinationWindow.collider)
                {
                    currentCombinationWindow.OnPointerEnter();
                }
            }
        }
        else if (gesture.State == GestureRecognitionState.Ended && currentCombinationWindow.mouseOver)
        {
            currentCombinationWindow.OnPointerExit();
        }

        if (currentCombinationWindow.mouseOver)
        {
            // The scale depends on the screen class: 1 for iPad, 0.5 for iPad Retina, and
            // otherwise the ratio of the original layout size to the actual screen size (height
            // for the narrower class, width for the rest). For example, a width ratio of 640 /
            // 1280 moves the window by half the finger's pixel delta.
            float dragScale = 1f;
            if (Globals.norvitiaPlatform.screenVariation == Norvitia.NorvitiaPlatform.ScreenVariation.iPad)
            {
                dragScale = 1f;
            }
            else if (Globals.norvitiaPlatform.screenVariation == Norvitia.NorvitiaPlatform.ScreenVariation.LessThan2_3)
            {
                dragScale = Globals.norvitiaPlatform.OriginalScreenHeight / Globals.norvitiaPlatform.ScreenHeight;
            }
            else if (Globals.norvitiaPlatform.screenVariation == Norvitia.NorvitiaPlatform.ScreenVariation.iPadRetina)
            {
                dragScale = 0.5f;
            }
            else
            {
                dragScale = Globals.norvitiaPlatform.OriginalScreenWidth / Globals.norvitiaPlatform.ScreenWidth;
            }
            currentCombinationWindow.Drag(new Vector3(gesture.DeltaMove.x, gesture.DeltaMove.y, 0f) * dragScale);
        }
    }

    /// <summary>
    /// A long press opens the combinations window unless the finger is over the open window. Either
    /// way it sets hasLongPressed, so the tap reported on release is not treated as a cell entry.
    /// </summary>
    private void OnLongPress(LongPressGesture gesture)
    {
        if (currentCombinationWindow == null || !currentCombinationWindow.mouseOver)
        {
            ShowCombinationsWindow(gesture.Position, false);
        }
        hasLongPressed = true;
    }

    /// <summary>
    /// Gesture entry point; the same handling is reached from the polled mouse fallback through the
    /// Vector2 overload.
    /// </summary>
    private void OnTap(TapGesture gesture)
    {
        OnTap(gesture.Position);
    }

    /// <summary>
    /// Turns a screen position into a board action: a reveal in reveal mode, a cell selection in
    /// cell-first mode, or entering the selected number into a non-given cell. It is ignored while
    /// an interstitial ad, a message box, a menu or a GUI element is under the tap.
    /// </summary>
    private void OnTap(Vector2 position)
    {
        if (NorvitiaChartboostEvents.ShowingInterstitial)
        {
            return;
        }
        // Recording the time and clearing DidTap before anything else stops UpdateExtraTap from
        // firing a second OnTap for this same press.
        LastTapTime = Time.time;
        DidTap = false;
        // Set when UpdateExtraTap has already handled this press, so the matching gesture event is
        // dropped. It is cleared again by the next press.
        if (hasProcessedTap)
        {
            return;
        }
        if (!ReceivePuzzleClick())
        {
            return;
        }
        if (Globals.messageBoxBehavior.isActive)
        {
            return;
        }
        // Consumes the release that follows a long press once.
        if (hasLongPressed)
        {
            hasLongPressed = false;
            return;
        }

        Vector3 screenPos = new Vector3(position.x, position.y, 0f);
        Vector3 worldPos = Norvitia.Globals.adminBehavior.tkCamera.ScreenCamera.ScreenToWorldPoint(screenPos);
        // Uses the GUI camera's world point so taps on buttons drawn over the board never reach a
        // cell.
        if (DidHitGuiCollider(worldPos, false))
        {
            return;
        }

        int cellX = GetCellTapX(position.x);
        int cellY = GetCellTapY(position.y);
        if (cellX > -1 && cellY > -1)
        {
            // A reveal fills only an empty cell, costs the second star and always ends reveal
            // mode, even when a filled cell was tapped.
            if (isSelectingCellForReveal)
            {
                if (currentPuzzle.current[cellX, cellY] == 0)
                {
                    InsertNumber(cellX, cellY, currentPuzzle.correct[cellX, cellY]);
                    secondStarDisabled = true;
                }
                Globals.gameBehavior.DisableReveal();
            }
            else if (Globals.savegame.inputMethod)
            {
                SelectCell(cellX, cellY);
            }
            else if (currentSelectedNumber > -1 && currentPuzzle.original[cellX, cellY] == 0)
            {
                InsertNumber(cellX, cellY, currentSelectedNumber);
            }
        }
    }

    /// <summary>
    /// Selects a cell for cell-first input and places the four border sprites around it. Tapping
    /// the selected cell again clears the selection. A board refresh then tints its row, column and
    /// region and highlights cells holding the same digit.
    /// </summary>
    private void SelectCell(int x, int y)
    {
        // Tapping the selected cell again deselects it
        if (currentSelectedCell.x == x && currentSelectedCell.y == y)
        {
            currentSelectedCell = new Vector2(-1, -1);
            UpdatePuzzleBoard(false, true);
            transCellSelection.gameObject.SetActive(false);
            return;
        }

        currentSelectedCell = new Vector2(x, y);
        transCellSelection.gameObject.SetActive(true);
        // Fixed layout sizes, not the stretch helper: 71 px cells on 9x9 and 107 on 6x6, within a
        // 640 px board centred on the origin.
        int cellSize = 71;
        int boardSize = 640;
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            cellSize = 107;
        }
        spriteCellSelectionHor1.dimensions = new Vector2(cellSize + 12, 9);
        spriteCellSelectionHor2.dimensions = new Vector2(cellSize + 12, 9);
        spriteCellSelectionVer1.dimensions = new Vector2(9, cellSize + 12);
        spriteCellSelectionVer2.dimensions = new Vector2(9, cellSize + 12);

        // The origin is the board centre and y grows upward, so the row is counted from the
        // bottom. For (2, 0) on 9x9: posX = 142 - 320 = -178 and posY = 9 * 71 - 320 = 319. The
        // top bar goes at (-143, 321), the bottom at (-143, 246) and the sides at x -180 and -105,
        // y 284.
        int posX = x * cellSize;
        posX -= boardSize / 2;
        int posY = (puzzleSetup.height - y) * cellSize;
        posY -= boardSize / 2;
        transCellSelectionHor1.localPosition = new Vector3(posX + cellSize / 2, posY + 2, transCellSelectionHor1.localPosition.z);
        transCellSelectionHor2.localPosition = new Vector3(posX + cellSize / 2, posY - cellSize - 2, transCellSelectionHor2.localPosition.z);
        transCellSelectionVer1.localPosition = new Vector3(posX - 2, posY - cellSize / 2, transCellSelectionVer1.localPosition.z);
        transCellSelectionVer2.localPosition = new Vector3(posX + cellSize + 2, posY - cellSize / 2, transCellSelectionVer2.localPosition.z);

        // The selected cell's value is borrowed as the selected number for one refresh, so every
        // cell with the same digit is highlighted; 0 highlights nothing.
        currentSelectedNumber = CellNumberGetNumberInt(x, y);
        UpdatePuzzleBoard(false, true);
        currentSelectedNumber = -1;
    }

    /// <summary>
    /// True when a forward ray from the point hits anything on the GUI layer. Infinite distance
    /// means depth does not matter.
    /// </summary>
    private bool DidHitGuiCollider(Vector3 position, bool excludeGameGui)
    {
        RaycastHit hit;
        if (Physics.Raycast(position, Vector3.forward, out hit, float.PositiveInfinity, 1 << Globals.UNITY_LAYER_GUI))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The stretch helper turns a screen y into a fractional row for the active board. Truncating
    /// gives the row, and anything outside 0 to height gives -1. Wordoku and killer share the 9x9
    /// helper.
    /// </summary>
    private int GetCellTapY(float tapy)
    {
        float cellY = 0f;
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku9x9 || puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku || puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
        {
            cellY = Globals.gameBehavior.helperBoardStretch9.GetClickCellY(tapy);
        }
        else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            cellY = Globals.gameBehavior.helperBoardStretch6.GetClickCellY(tapy);
        }
        if (cellY >= 0f && cellY < currentPuzzle.height)
        {
            return (int)cellY;
        }
        return -1;
    }

    /// <summary>
    /// Same as GetCellTapY for columns, for example a helper result of 4.8 gives column 4.
    /// </summary>
    private int GetCellTapX(float tapx)
    {
        float cellX = 0f;
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku9x9 || puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku || puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
        {
            cellX = Globals.gameBehavior.helperBoardStretch9.GetClickCellX(tapx);
        }
        else if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            cellX = Globals.gameBehavior.helperBoardStretch6.GetClickCellX(tapx);
        }
        if (cellX >= 0f && cellX < currentPuzzle.width)
        {
            return (int)cellX;
        }
        return -1;
    }

    /// <summary>
    /// Fills the empty main-diagonal cells with their answers, which spells the hidden word. The
    /// second star is lost only if a cell was actually filled.
    /// </summary>
    public void RevealWordokuWord()
    {
        for (int i = 0; i < currentPuzzle.numberCount; i++)
        {
            if (currentPuzzle.current[i, i] == 0)
            {
                InsertNumber(i, i, currentPuzzle.correct[i, i]);
                secondStarDisabled = true;
            }
        }
    }
    
    /// <summary>
    /// Central entry for changing a cell. In note mode a number toggles that note; otherwise it
    /// toggles the digit, so entering the cell's digit again clears it, and 0 always leaves the
    /// cell empty. Every change pushes an undo entry, and every fifth one forces a save.
    /// </summary>
    private void InsertNumber(int x, int y, int number)
    {
        if (currentPuzzle.original[x, y] > 0)
        {
            return;
        }
        if (puzzleIsWon)
        {
            return;
        }
        // Manual note edits are blocked while auto notes are on, since the next refresh would
        // overwrite them.
        if (GameOptions.markupModeOn && GameOptions.enableAutoMarkup)
        {
            return;
        }
        // Starts as a plain "was empty, no notes" entry. The fields below fill in the cell's notes
        // and previous value so Undo can restore both.
        UndoItem nextUndo = new UndoItem();
        nextUndo.x = x;
        nextUndo.y = y;
        nextUndo.previousNumber = 0;
        nextUndo.markups = null;

        // Notes are saved for undo only while the auto-notes toggle is off; with it on, notes are
        // recomputed anyway.
        if (!Globals.menuGameplay.toggleAutoNotes.IsOn)
        {
            for (int i = 0; i < currentPuzzle.numberCount; i++)
            {
                if (currentPuzzle.markup[x, y, i] == 1)
                {
                    if (nextUndo.markups == null)
                    {
                        nextUndo.markups = new bool[currentPuzzle.numberCount];
                    }
                    nextUndo.markups[i] = true;
                }
            }
        }
        
        // Note mode with 0 falls through to the digit branch, so 0 clears the cell's digit even in
        // note mode.
        if (GameOptions.markupModeOn && number > 0)
        {
            nextUndo.markupOnly = true;
            if (currentPuzzle.markup[x, y, number - 1] == 1)
            {
                currentPuzzle.markup[x, y, number - 1] = 0;
            }
            else
            {
                currentPuzzle.markup[x, y, number - 1] = 1;
            }
            UpdateMarkupTextField(x, y);
        }
        else
        {
            nextUndo.previousNumber = currentPuzzle.current[x, y];
            // Toggle rule: the same digit again empties the cell, and a different digit replaces
            // it.
            if (currentPuzzle.current[x, y] == number)
            {
                currentPuzzle.current[x, y] = 0;
            }
            else
            {
                currentPuzzle.current[x, y] = number;
            }
            if (currentPuzzle.current[x, y] > 0)
            {
                CellNumberSetNumber(x, y, number);
                if (Globals.savegame.highlightCompleteSet)
                {
                    CheckRegionComplete(x, y);
                }
            }
            else
            {
                CellNumberSetNumber(x, y);
            }

            CellNumberCommit(x, y);
            // Entering or clearing a digit wipes the cell's own notes; the undo entry above keeps
            // them.
            ClearMarkups(x, y, true);
            // Keeps an open combinations list in step with the new entry without moving it to
            // another cage.
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer && currentCombinationWindow != null && currentCombinationWindow.isShown)
            {
                ShowCombinationsWindow(currentCombinationShowing, true);
            }

            // The new digit is removed from notes in its row, column and region only when the cell
            // really holds it, auto notes are off, and this is not a daily with options set to 1.
            // The entry is chained into the removed notes' undo entries so one Undo reverts all of
            // them.
            if (Globals.savegame.updateNotes  && CellNumberGetNumberInt(x, y) == number && !GameOptions.enableAutoMarkup)
                if (!puzzleSetup.isDailyChallenge || puzzleSetup.dailyOptions != 1)
                {
                    if (UpdateManualNotes(x, y, number))
                    {
                        nextUndo.lastStep = false;
                    }
                }

            UpdatePuzzleBoard();
        }
        
        // Pushed after UpdateManualNotes has pushed its own entries, so this entry is on top and
        // Undo reaches it first.
        undoStack.Add(nextUndo);
        Norvitia.Globals.menuGameplay.UpdateUndoButton();

        // Saves the whole game through the save manager and flushes PlayerPrefs on every fifth
        // insert, so a crash loses at most four moves.
        forceSaveCounter++;
        if (forceSaveCounter >= 5)
        {
            Norvitia.Globals.saveManager.Save(false);
            PlayerPrefs.Save();
            forceSaveCounter = 0;
        }
    }

    /// <summary>
    /// Removes the note for number from every cell in the column, row and region of (thex, they).
    /// Each affected cell gets one undo entry holding its notes from before the removal. Returns
    /// true when anything was removed.
    /// </summary>
    private bool UpdateManualNotes(int thex, int they, int number)
    {
        if (number == 0)
        {
            return false;
        }


        // Collects one undo entry per touched cell even when the cell sits in both the row and the
        // region, because AddManualMarkupUndoItem keeps only the first entry for a cell.
        List<UndoItem> tempList = new List<UndoItem>();


        // Check for column
        for (int i = 0; i < currentPuzzle.height; i++)
		{
            if (currentPuzzle.markup[thex, i, number-1] == 1)
            {
                AddManualMarkupUndoItem(tempList, thex, i, number);
                currentPuzzle.markup[thex, i, number - 1] = 0;
                currentPuzzle.wasMarkupChanged[thex, i] = true;
            }
		}

		// Check for row
		for (int i = 0; i < currentPuzzle.width; i++)
        {
			if (currentPuzzle.markup[i, they, number-1] == 1)
			{
				AddManualMarkupUndoItem(tempList, i, they, number);
                currentPuzzle.markup[i, they, number - 1] = 0;
                currentPuzzle.wasMarkupChanged[i, they] = true;
			}
		}

        // Check the region
        int region = GetRegion(thex, they);
        int chunkStartX = 0;
        int chunkStartY = 0;
        GetRegionStartPos(region-1, out chunkStartX, out chunkStartY);
        for (int regionX = chunkStartX; regionX < chunkStartX + puzzleSetup.regionWidth; regionX++)
        {
            for (int regionY = chunkStartY; regionY < chunkStartY + puzzleSetup.regionHeight; regionY++)
            {
                if (currentPuzzle.markup[regionX, regionY, number - 1] == 1)
                {
                    AddManualMarkupUndoItem(tempList, regionX, regionY, number);
                    currentPuzzle.markup[regionX, regionY, number - 1] = 0;
                    currentPuzzle.wasMarkupChanged[regionX, regionY] = true;
                }
            }
        }

        // Pushed in discovery order, so the first entry, the only one with lastStep true, ends up
        // lowest and stops the undo chain.
        for (int i = 0; i < tempList.Count; i++)
        {
            undoStack.Add(tempList[i]);
        }
        UpdateMarkupTextFields();

        // True tells InsertNumber to chain its own entry onto these.
        if (tempList.Count > 0)
        {
            tempList.Clear();
            tempList = null;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds an undo entry holding the cell's current notes unless one exists for that cell. It must
    /// run before the note is cleared so the snapshot still contains it. Only the first entry in
    /// the list gets lastStep true.
    /// </summary>
    private void AddManualMarkupUndoItem(List<UndoItem> tempList, int x, int y, int number)
    {
        UndoItem matchingUndo = tempList.Find(delegate(UndoItem theItem)
            {
                return theItem.x == x && theItem.y == y;
            });
        if (matchingUndo == null)
        {
            matchingUndo = new UndoItem();
            matchingUndo.x = x;
            matchingUndo.y = y;
            matchingUndo.previousNumber = 0;
            matchingUndo.markups = new bool[currentPuzzle.numberCount];
            if (tempList.Count == 0)
            {
                matchingUndo.lastStep = true;
            }
            else
            {
                matchingUndo.lastStep = false;
            }
            for (int i = 0; i < currentPuzzle.numberCount; i++)
            {
                if (currentPuzzle.markup[x, y, i] == 1)
                {
                    matchingUndo.markups[i] = true;
                }
            }

            tempList.Add(matchingUndo);
        }
    }

    /// <summary>
    /// Stops undo from reaching note changes. Note-only entries are skipped, and saved notes are
    /// dropped from all entries, so undoing a digit afterwards leaves the cell without notes.
    /// </summary>
    public void RemoveMarkupUndos()
    {
        if (undoStack != null)
        {
            foreach (var item in undoStack)
            {
                if (item.markupOnly)
                {
                    item.skip = true;
                }
                item.markups = null;
            }
        }
    }
    
    /// <summary>
    /// Checks the row, column and region through (x, y). Each one that is completely filled with no
    /// repeated digit starts the completion flash on the active board.
    /// </summary>
    private void CheckRegionComplete(int x, int y)
    {
        bool[] numbers = new bool[currentPuzzle.numberCount];
        bool isComplete = true;
        // Stops at the first empty cell or the first repeated digit, for example a row holding 5
        // twice is never flashed, even when full.
        for (int rowX = 0; rowX < puzzleSetup.width; rowX++)
        {
            if (currentPuzzle.current[rowX, y] == 0)
            {
                isComplete = false;
                break;
            }
            for (int i = 0; i < currentPuzzle.numberCount + 1; i++)
            {
                if (currentPuzzle.current[rowX, y] == i + 1)
                {
                    if (numbers[i])
                    {
                        isComplete = false;
                        break;
                    }
                    numbers[i] = true;
                }
            }
            if (!isComplete)
            {
                break;
            }
        }
        if (isComplete)
        {
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
            {
                helperBoardStretch6.StartRowCompleteFlash(y, Globals.gameBehavior.currentPuzzle.width);
            }
            else
            {
                helperBoardStretch9.StartRowCompleteFlash(y, Globals.gameBehavior.currentPuzzle.width);
            }
        }

        // The seen flags are reset so the column test starts fresh.
        isComplete = true;
        for (int i = 0; i < currentPuzzle.numberCount; i++)
        {
            numbers[i] = false;
        }
        for (int columnY = 0; columnY < puzzleSetup.height; columnY++)
        {
            if (currentPuzzle.current[x, columnY] == 0)
            {
                isComplete = false;
                break;
            }
            for (int i = 0; i < currentPuzzle.numberCount + 1; i++)
            {
                if (currentPuzzle.current[x, columnY] == i + 1)
                {
                    if (numbers[i])
                    {
                        isComplete = false;
                        break;
                    }
                    numbers[i] = true;
                }
            }
            if (!isComplete)
            {
                break;
            }
        }
        if (isComplete)
        {
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
            {
                helperBoardStretch6.StartColumnCompleteFlash(x, Globals.gameBehavior.currentPuzzle.height);
            }
            else
            {
                helperBoardStretch9.StartColumnCompleteFlash(x, Globals.gameBehavior.currentPuzzle.height);
            }
        }

        isComplete = true;
        for (int i = 0; i < currentPuzzle.numberCount; i++)
        {
            numbers[i] = false;
        }
        int chunkStartX = 0;
        int chunkStartY = 0;
        // Uses the same 1-based to 0-based conversion as elsewhere.
        GetRegionStartPos(GetRegion(x, y) - 1, out chunkStartX, out chunkStartY);
        for (int regionX = chunkStartX; regionX < chunkStartX + currentPuzzle.regionWidth; regionX++)
        {
            for (int regionY = chunkStartY; regionY < chunkStartY + currentPuzzle.regionHeight; regionY++)
            {
                if (currentPuzzle.current[regionX, regionY] == 0)
                {
                    isComplete = false;
                    break;
                }
                for (int i = 0; i < currentPuzzle.numberCount + 1; i++)
                {
                    if (currentPuzzle.current[regionX, regionY] == i + 1)
                    {
                        if (numbers[i])
                        {
                            isComplete = false;
                            break;
                        }
                        numbers[i] = true;
                    }
                }
            }
            if (!isComplete)
            {
                break;
            }
        }
        if (isComplete)
        {
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
            {
                helperBoardStretch6.StartRegionCompleteFlash(chunkStartX, chunkStartY, Globals.gameBehavior.currentPuzzle.regionWidth, Globals.gameBehavior.currentPuzzle.regionHeight);
            }
            else
            {
                helperBoardStretch9.StartRegionCompleteFlash(chunkStartX, chunkStartY, Globals.gameBehavior.currentPuzzle.regionWidth, Globals.gameBehavior.currentPuzzle.regionHeight);
            }
        }
    }

    /// <summary>
    /// Pops entries until one marked lastStep. Skipped entries are discarded on the way, and each
    /// entry restores its cell's previous digit or, when the cell was empty, its saved notes. The
    /// board is refreshed only once at the end.
    /// </summary>
    public void Undo()
    {
        if (undoStack != null && undoStack.Count > 0)
        {
            UndoItem currentUndo = undoStack[undoStack.Count - 1];
            undoStack.RemoveAt(undoStack.Count - 1);
            // Skipped entries are dropped and the next one is undone in their place, so one press
            // always undoes something real if anything remains.
            if (currentUndo.skip)
            {
                Undo();
                Norvitia.Globals.menuGameplay.UpdateUndoButton();
                return;
            }

            // Restoring an entry with previousNumber 0 empties the cell, and missing saved notes
            // clear all its notes.
            currentPuzzle.current[currentUndo.x, currentUndo.y] = currentUndo.previousNumber;
            if (currentUndo.previousNumber > 0)
            {
                CellNumberSetNumber(currentUndo.x, currentUndo.y, currentUndo.previousNumber);
            }
            else
            {
                CellNumberSetNumber(currentUndo.x, currentUndo.y);
                if (currentUndo.markups != null)
                {
                    for (int k = 0; k < currentPuzzle.numberCount; k++)
                    {
                        if (currentUndo.markups[k])
                        {
                            currentPuzzle.markup[currentUndo.x, currentUndo.y, k] = 1;
                        }
                        else
                        {
                            currentPuzzle.markup[currentUndo.x, currentUndo.y, k] = 0;
                        }
                    }
                }
                else
                {
                    for (int k = 0; k < currentPuzzle.numberCount; k++)
                    {
                        currentPuzzle.markup[currentUndo.x, currentUndo.y, k] = 0;
                    }
                }
                UpdateMarkupTextField(currentUndo.x, currentUndo.y);
            }
			CellNumberCommit(currentUndo.x, currentUndo.y);
            // Recursion continues down the chain, for example an insert entry and the two note
            // entries under it are all undone by one call.
            if (!currentUndo.lastStep)
            {
                this.Undo();
            }
            else
            {
                UpdatePuzzleBoard();
                Norvitia.Globals.menuGameplay.UpdateUndoButton();
            }
        }
    }

    /// <summary>
    /// Builds the note text for one cell as a 3x3 layout of digits, or letters for wordoku, with
    /// spaces for unmarked ones. A filled cell gets empty text. For notes 1, 5 and 9 on 9x9 the
    /// result is "1    \n  5  \n    9\n".
    /// </summary>
    private void UpdateMarkupTextField(int x, int y)
    {
        string nextMarkupText = string.Empty;
        if (currentPuzzle.current[x, y] == 0)
        {
            // Killer notes start one line down, leaving the top line free where the cage sum label
            // can sit.
            if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
            {
                nextMarkupText += "\n";
            }
            for (int k = 1; k < currentPuzzle.numberCount + 1; k++)
            {
                if (currentPuzzle.markup[x, y, k - 1] == 0)
                {
                    nextMarkupText += " ";
                }
                else
                {
                    if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
                    {
                        nextMarkupText += GetWordokuLetter(k);
                    }
                    else
                    {
                        nextMarkupText += k;
                    }
                }
                // Killer breaks the line only after 5, so nine notes take two lines; other types
                // break after every third number.
                if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
                {
                    if (k == 5)
                    {
                        nextMarkupText += "\n";
                    }
                }
                else if (k % 3 == 0)
                {
                    nextMarkupText += "\n";
                }
                else
                {
                    nextMarkupText += " ";
                }
            }
        }
        textMarkupCells[x, y].text = nextMarkupText;
        textMarkupCells[x, y].Commit();
        currentPuzzle.wasMarkupChanged[x, y] = false;
    }

    /// <summary>
    /// Clears all notes of one cell in the model and, unless clearText is false, empties its note
    /// text. Coordinates past the board are ignored.
    /// </summary>
    private void ClearMarkups(int x, int y, bool clearText = true)
    {
        if (x >= currentPuzzle.width || y >= currentPuzzle.height)
        {
            return;
        }
        for (int i = 0; i < currentPuzzle.numberCount; i++)
        {
            currentPuzzle.markup[x, y, i] = 0;
        }
        if (clearText && textMarkupCells != null)
        {
            textMarkupCells[x, y].text = string.Empty;
            textMarkupCells[x, y].Commit();
        }
    }

    /// <summary>
    /// Returns the 1-based region of a cell. On 6x6 regions are 3 wide and 2 tall, so (4, 3) is
    /// region 4. On other types they are 3 by 3, so (4, 7) is region 8. Callers subtract 1 before
    /// GetRegionStartPos.
    /// </summary>
    public int GetRegion(int x, int y)
    {
        int region = 1;
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            if (y < 2)
            {
                if (x > 2)
                {
                    region = 2;
                }
                else
                {
                    region = 1;
                }
            }
            else if (y < 4)
            {
                if (x > 2)
                {
                    region = 4;
                }
                else
                {
                    region = 3;
                }
            }
            else
            {
                if (x > 2)
                {
                    region = 6;
                }
                else
                {
                    region = 5;
                }
            }
        }
        else
        {
            if (y < 3)
            {
                if (x > 5)
                {
                    region = 3;
                }
                else if (x > 2)
                {
                    region = 2;
                }
                else
                {
                    region = 1;
                }
            }
            else if (y < 6)
            {
                if (x > 5)
                {
                    region = 6;
                }
                else if (x > 2)
                {
                    region = 5;
                }
                else
                {
                    region = 4;
                }
            }
            else
            {
                if (x > 5)
                {
                    region = 9;
                }
                else if (x > 2)
                {
                    region = 8;
                }
                else
                {
                    region = 7;
                }
            }
        }

        return region;
    }

    /// <summary>
    /// Recomputes notes for every empty cell: a number is noted when no other cell in its row,
    /// column or region holds it, and for killer only when the cell's cage combinations contain it.
    /// Cells whose notes changed are flagged, and only those are redrawn at the end.
    /// </summary>
    private void DoAutoMarkup()
    {
        int oldMarkValue = 0;
        for (int x = 0; x < currentPuzzle.width; x++)
        {
            for (int y = 0; y < currentPuzzle.height; y++)
            {
                if (currentPuzzle.current[x, y] == 0)
                {
                    for (int k = 1; k < currentPuzzle.numberCount + 1; k++)
                    {
                        // Numbers outside the cage's combinations keep their old flag instead of
                        // being cleared.
                        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
                        {
                            int cageId = currentKiller.GetCageId(x, y);
                            if (!currentKiller.cages[cageId].CombinationsContains(k))
                            {
                                continue;
                            }
                        }

                        // Starts from "allowed" and clears the flag at the first conflict. The old
                        // value decides whether the cell needs redrawing.
                        oldMarkValue = currentPuzzle.markup[x, y, k - 1];
                        currentPuzzle.markup[x, y, k - 1] = 1;
                        // Same row
                        for (int ii = 0; ii < currentPuzzle.width; ii++)
                        {
                            if (x != ii && currentPuzzle.current[ii, y] == k)
                            {
                                currentPuzzle.markup[x, y, k - 1] = 0;
                                break;
                            }
                        }
                        // Same column
                        if (currentPuzzle.markup[x, y, k - 1] == 1)
                        {
                            for (int jj = 0; jj < currentPuzzle.height; jj++)
                            {
                                if (y != jj && currentPuzzle.current[x, jj] == k)
                                {
                                    currentPuzzle.markup[x, y, k - 1] = 0;
                                    break;
                                }
                            }
                        }
                        // Same region
                        if (currentPuzzle.markup[x, y, k - 1] == 1)
                        {
                            // Integer division rounds down to the region's first cell: x = 7 with
                            // regionWidth 3 gives 7 / 3 = 2, then 2 * 3 = 6.
                            int regionStartX = x / currentPuzzle.regionWidth;
                            int regionStartY = y / currentPuzzle.regionHeight;
                            regionStartX *= currentPuzzle.regionWidth;
                            regionStartY *= currentPuzzle.regionHeight;
                            for (int i = regionStartX; i < regionStartX + currentPuzzle.regionWidth; i++)
                            {
                                for (int j = regionStartY; j < regionStartY + currentPuzzle.regionHeight; j++)
                                {
                                    if (i != x && j != y && currentPuzzle.current[i, j] == k)
                                    {
                                        currentPuzzle.markup[x, y, k - 1] = 0;
                                        break;
                                    }
                                }
                                if (currentPuzzle.markup[x, y, k - 1] == 0)
                                {
                                    break;
                                }
                            }
                        }

                        if (oldMarkValue != currentPuzzle.markup[x, y, k - 1])
                        {
                            currentPuzzle.wasMarkupChanged[x, y] = true;
                        }
                    }
                }
            }
        }
        UpdateMarkupTextFields();
    }

    /// <summary>
    /// Killer win test: there must be no repeated digit in any column, row or region, and every
    /// cage's remaining sum must be zero. When the test fails on a completely filled board it shows
    /// a "sums not correct" message, which happens on each refresh of such a board.
    /// </summary>
    private bool CheckKillerWon()
    {
        bool won = true;
        if (currentKiller == null)
        {
            won = false;
            return false;
        }
        int prevX = -1, prevY = -1;

        // Columns
        bool noDoubles = true;
        // A digit seen twice in one column sets noDoubles false; the scan does not stop early.
        for (int x = 0; x < currentPuzzle.width; x++)
        {
            for (int k = 1; k < currentPuzzle.numberCount + 1; k++)
            {
                prevX = prevY = -1;
                for (int y = 0; y < currentPuzzle.height; y++)
                {
                    if (currentPuzzle.current[x, y] == k)
                    {
                        if (prevX > -1 && prevY > -1)
                        {
                            noDoubles = false;
                        }
                        prevX = x;
                        prevY = y;
                    }
                }
            }
        }
        // Rows
        for (int y = 0; y < currentPuzzle.height; y++)
        {
            for (int k = 1; k < currentPuzzle.numberCount + 1; k++)
            {
                prevX = prevY = -1;
                for (int x = 0; x < currentPuzzle.width; x++)
                {
                    if (currentPuzzle.current[x, y] == k)
                    {
                        if (prevX > -1 && prevY > -1)
                        {
                            noDoubles = false;
                        }
                        prevX = x;
                        prevY = y;
                    }
                }
            }
        }

        // Regions
        for (int i = 0; i < currentPuzzle.numberCount; i++)
        {
            int startX = 0, startY = 0;
            int region = i;
            GetRegionStartPos(region, out startX, out startY);
            for (int k = 1; k < currentPuzzle.numberCount + 1; k++)
            {
                prevX = prevY = -1;
                for (int x = startX; x < startX + currentPuzzle.regionWidth; x++)
                {
                    for (int y = startY; y < startY + currentPuzzle.regionHeight; y++)
                    {
                        if (currentPuzzle.current[x, y] == k)
                        {
                            if (prevX > -1 && prevY > -1)
                            {
                                noDoubles = false;
                            }
                            prevX = x;
                            prevY = y;
                        }
                    }
                }
            }
        }
        if (!noDoubles)
        {
            won = false;
            return false;
        }

        // Every cage must report a remaining sum of exactly zero.
        for (int i = 0; i < currentKiller.cages.Count; i++)
        {
            if (currentKiller.cages[i].GetRemainingSum() != 0)
            {
                won = false;
            }
        }

        if (won)
        {
            numCorrectCells = currentPuzzle.width * currentPuzzle.height;
        }
        else
        {
            // Only a full board triggers the message, so a partly filled board fails quietly.
            bool isNumberComplete = true;

            for (int x = 0; x < currentPuzzle.width; x++)
            {
                for (int y = 0; y < currentPuzzle.height; y++)
                {
                    if (currentPuzzle.current[x, y] == 0)
                    {
                        isNumberComplete = false;
                        break;
                    }
                }
            }
            if (isNumberComplete)
            {
                Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("SUMS NOT CORRECT"), string.Empty, string.Empty, null, null, false);
            }
        }

        return won;
    }

    /// <summary>
    /// Brings everything on screen in line with the model. It refreshes notes when auto notes or a
    /// daily with options 1 apply, then checks the win, colours cells and digits, may prepare an
    /// ad, and marks repeated digits. Finally it updates buttons, killer sums and selection tints.
    /// With registerWon false a solved board is not declared won.
    /// </summary>
    public void UpdatePuzzleBoard(bool updateButtons = true, bool registerWon = true)
    {
        // Auto notes run first so the rest of the refresh sees current note flags.
        if (GameOptions.enableAutoMarkup || (puzzleSetup.isDailyChallenge && puzzleSetup.dailyOptions == 1))
        {
            DoAutoMarkup();
        }
        bool won = true;
        numCorrectCells = 0;

        // Killer wins depend on sums rather than matching the stored answer, so the per-cell
        // answer comparison below is skipped for it.
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
        {
            won = CheckKillerWon();
        }

        for (int y = 0; y < currentPuzzle.height; y++)
        {
            for (int x = 0; x < currentPuzzle.width; x++)
            {
                if (puzzleSetup.sudokuType != PuzzleSetup.SudokuType.Killer) // killer has own scoring
                {
                    if (currentPuzzle.current[x, y] == 0 || currentPuzzle.current[x, y] != currentPuzzle.correct[x, y])
                    {
                        won = false;
                    }
                    else
                    {
                        numCorrectCells++;
                    }
                }

                // Cells holding the selected number get the highlight colour; all others are
                // reset, which also clears older tints.
                if (currentSelectedNumber < 1 || currentPuzzle.current[x, y] != currentSelectedNumber)
                {
                    ColorCellNormal(x, y);
                }
                else
                {
                    ColorCellExisting(x, y);
                }

                // The colour is checked before writing, so a text mesh is only touched when it
                // actually changes.
                if (currentPuzzle.original[x, y] == 0 && currentPuzzle.current[x, y] > 0)
                {
                    // Only change color if not already set, save CPU
                    if (!CellNumberCheckColor(x, y, ColorManualNumber))
                    {
                        CellNumberColor(x, y, ColorManualNumber);
                    }
                }
                else
                {
                    if (!CellNumberCheckColor(x, y, ColorOriginalNumber))
                    {
                        CellNumberColor(x, y, ColorOriginalNumber);
                    }
                }

                // With invalid highlighting on outside daily challenges, any entered value that
                // differs from the answer turns red, overriding the colours above.
                if (Globals.savegame.highlightInvalidNumbers && !puzzleSetup.isDailyChallenge)
                {
                    if (currentPuzzle.current[x, y] != 0 && currentPuzzle.current[x, y] != currentPuzzle.correct[x, y])
                    {
                        CellNumberColor(x, y, ColorWrongNumbers);
                    }
                }
            }
        }

        // Activate interstitial ads
        if (!hasCachedAd)
        {
            // The ad is prepared once fewer than five cells remain unsolved, for example 78 of 81
            // correct, and at most once per puzzle. It also waits for the configured minimum
            // minutes since the last interstitial. A setting of 0 just marks it as handled.
            if ((puzzleSetup.width * puzzleSetup.height - numCorrectCells < 5))
            {
                if (OnlineOptions.showad4 == 1)
                {
                    TimeSpan span = DateTime.Now.Subtract(Globals.adSystem.lastShownInterstitial);
                    if (span.TotalMinutes >= OnlineOptions.showad4_Min)
                    {
                        Globals.adSystem.PrepareFinishedLevelAd();
                        hasCachedAd = true;
                    }
                }
                else if (OnlineOptions.showad4 == 0)
                {
                    hasCachedAd = true;
                }
            }
        }
        
        // A win returns at once, so repeated-digit marks, button markings, sums and selection
        // tints are not refreshed after PuzzleWon.
        if (won && registerWon)
        {
            PuzzleWon();
            return;
        }
        else
        {
            // Highlight all doubles (red)
            if (Globals.savegame.highlightDoubleNumbers)
            {
                // Cols
                int prevx = -1, prevy = -1;
                // Every pair of equal digits in a column, row or region is coloured red, both the
                // earlier and the later cell, for example two 4s in column 2 both turn red.
                for (int x = 0; x < currentPuzzle.width; x++)
                {
                    for (int i = 1; i < currentPuzzle.numberCount + 1; i++)
                    {
                        prevx = prevy = -1;
                        for (int y = 0; y < currentPuzzle.height; y++)
                        {
                            if (currentPuzzle.current[x, y] == i)
                            {
                                if (prevx > -1 && prevy > -1)
                                {
                                    if (!CellNumberCheckColor(prevx, prevy, ColorIllogicalNumbers))
                                    {
                                        CellNumberColor(prevx, prevy, ColorIllogicalNumbers);
                                    }
                                    CellNumberColor(x, y, ColorIllogicalNumbers);
                                }
                                prevx = x;
                                prevy = y;
                            }
                        }
                    }
                }

                // Rows
                for (int y = 0; y < currentPuzzle.height; y++)
                {
                    for (int i = 1; i < currentPuzzle.numberCount + 1; i++)
                    {
                        prevx = prevy = -1;
                        for (int x = 0; x < currentPuzzle.width; x++)
                        {
                            if (currentPuzzle.current[x, y] == i)
                            {
                                if (prevx > -1 && prevy > -1)
                                {
                                    if (!CellNumberCheckColor(prevx, prevy, ColorIllogicalNumbers))
                                    {
                                        CellNumberColor(prevx, prevy, ColorIllogicalNumbers);
                                    }
                                    CellNumberColor(x, y, ColorIllogicalNumbers);
                                }
                                prevx = x;
                                prevy = y;
                            }
                        }
                    }
                }

                // Regions
                for (int k = 0; k < currentPuzzle.numberCount; k++)
                {
                    int startPosX = 0, startPosY = 0;

                    // NOTE: k is already 0-indexed
                    GetRegionStartPos(k, out startPosX, out startPosY);

                    for (int nr = 1; nr < currentPuzzle.numberCount + 1; nr++)
                    {
                        prevx = prevy = -1;
                        for (int x = startPosX; x < startPosX + currentPuzzle.regionWidth; x++)
                        {
                            for (int y = startPosY; y < startPosY + currentPuzzle.regionHeight; y++)
                            {
                                if (currentPuzzle.current[x, y] == nr)
                                {
                                    if (prevx > -1 && prevy > -1)
                                    {
                                        if (!CellNumberCheckColor(prevx, prevy, ColorIllogicalNumbers))
                                        {
                                            CellNumberColor(prevx, prevy, ColorIllogicalNumbers);
                                        }
                                        CellNumberColor(x, y, ColorIllogicalNumbers);
                                    }
                                    prevx = x;
                                    prevy = y;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Lets each number button update its own markings after the board changes; callers pass
        // false when only colours changed.
        if (updateButtons)
        {
            for (int i = 0; i < numberButtons.Length; i++)
            {
                numberButtons[i].UpdateMarkings();
            }
        }

        // Sum labels are refreshed on every update, and the cage tied to the combinations window
        // keeps its tint over the colours reset above.
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
        {
            UpdateKillerSums();
            if (prevCombinationsCageId > -1)
            {
                for (int i = 0; i < currentKiller.cages[prevCombinationsCageId].cells.Count; i++)
                {
                    ColorCellCage(currentKiller.cages[prevCombinationsCageId].cells[i].x, currentKiller.cages[prevCombinationsCageId].cells[i].y);
                }
            }
        }

        // Keyboard colors
        if (Globals.savegame.inputMethod)
        {
            // Cell-first mode paints the selected cell's row, column and region with the selection
            // tint, except cells of the cage whose combinations window is shown, which keep the
            // cage tint.
            if (currentSelectedCell.x >= 0 && currentSelectedCell.y >= 0)
            {
                // Color all
                for (int x = 0; x < puzzleSetup.width; x++)
                {
                    int xx = x, yy = (int)currentSelectedCell.y;
                    if (puzzleSetup.sudokuType != PuzzleSetup.SudokuType.Killer || prevCombinationsCageId < 0 || currentCombinationWindow == null || !currentCombinationWindow.isShown 
                        || !currentKiller.cages[prevCombinationsCageId].cells.Exists(delegate(CageCell cell)
                    {
                        return cell.x == xx && cell.y == yy;
                    }))
                    {
                        ColorCellSelected(x, (int)currentSelectedCell.y);
                    }
                }

                for (int y = 0; y < puzzleSetup.width; y++)
                {
                    int xx = (int)currentSelectedCell.x, yy = y;
                    if (puzzleSetup.sudokuType != PuzzleSetup.SudokuType.Killer || prevCombinationsCageId < 0 || currentCombinationWindow == null || !currentCombinationWindow.isShown
                        || !currentKiller.cages[prevCombinationsCageId].cells.Exists(delegate(CageCell cell)
                        {
                            return cell.x == xx && cell.y == yy;
                        }))
                    {
                        ColorCellSelected((int)currentSelectedCell.x, y);
                    }
                }

                int startPosX = 0, startPosy = 0;
                GetRegionStartPos(GetRegion((int)currentSelectedCell.x, (int)currentSelectedCell.y) - 1, out startPosX, out startPosy);
                for (int x = startPosX; x < startPosX + puzzleSetup.regionWidth; x++)
                {
                    for (int y = startPosy; y < startPosy + puzzleSetup.regionHeight; y++)
                    {
                        int xx = x, yy = y;
                        if (puzzleSetup.sudokuType != PuzzleSetup.SudokuType.Killer || prevCombinationsCageId < 0 || currentCombinationWindow == null || !currentCombinationWindow.isShown
                            || !currentKiller.cages[prevCombinationsCageId].cells.Exists(delegate(CageCell cell)
                        {
                            return cell.x == xx && cell.y == yy;
                        }))
                        {
                            ColorCellSelected(x, y);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each colour helper sends the cell to the 6x6 or the 9x9 stretch helper, matching the board
    /// that Init made active.
    /// </summary>
    private void ColorCellCage(int x, int y)
    {
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            helperBoardStretch6.ColorCell(x, y, ColorSelectedCage);
        }
        else
        {
            helperBoardStretch9.ColorCell(x, y, ColorSelectedCage);
        }
    }

    private void ColorCellExisting(int x, int y)
    {
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            helperBoardStretch6.ColorCell(x, y, ColorCellExistingNumber);
        }
        else
        {
            helperBoardStretch9.ColorCell(x, y, ColorCellExistingNumber);
        }
    }

    private void ColorCellSelected(int x, int y)
    {
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            helperBoardStretch6.ColorCell(x, y, ColorCellSelectedColor);
        }
        else
        {
            helperBoardStretch9.ColorCell(x, y, ColorCellSelectedColor);
        }
    }

    /// <summary>
    /// No colour argument: the helper's own default colour is used, which is what "normal" means
    /// everywhere in this class.
    /// </summary>
    private void ColorCellNormal(int x, int y)
    {
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            helperBoardStretch6.ColorCell(x, y);
        }
        else
        {
            helperBoardStretch9.ColorCell(x, y);
        }
    }

    private void ColorCellReveal(int x, int y)
    {
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            helperBoardStretch6.ColorCell(x, y, Color.green);
        }
        else
        {
            helperBoardStretch9.ColorCell(x, y, Color.green);
        }
    }

    /// <summary>
    /// Visits every cell and updates its cage's label, so a cage's label is rewritten once per cell
    /// it covers. It shows either the remaining sum from GetRemainingSum, in the negative colour
    /// below zero, or the cage's full sum, depending on the player setting. Cages with a sum of 0
    /// or less keep their text.
    /// </summary>
    private void UpdateKillerSums()
    {
        for (int y = 0; y < currentPuzzle.height; y++)
        {
            for (int x = 0; x < currentPuzzle.width; x++)
            {
                if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
                {
                    int cageId = currentKiller.GetCageId(x, y);
                    if (currentKiller.cages[cageId].sum > 0)
                    {
                        if (Globals.savegame.showRemainingSum)
                        {
                            int newSum  = currentKiller.cages[cageId].GetRemainingSum();
                            string newSumText = newSum.ToString();
                            if(newSum < 0){
                                currentKiller.cages[cageId].sumObject.textSum.color = ColorKillerSumNegative;
                            }
                            else{
								currentKiller.cages[cageId].sumObject.textSum.color = ColorKillerSum;
							}
                            currentKiller.cages[cageId].sumObject.textSum.text = newSumText;                            
                        }
                        else
                        {
                            currentKiller.cages[cageId].sumObject.textSum.color = ColorKillerSum;
                            currentKiller.cages[cageId].sumObject.textSum.text = currentKiller.cages[cageId].sum.ToString();                            
                        }
                        currentKiller.cages[cageId].sumObject.textSum.Commit();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Moves the counter on and wraps to 0 past the highest level the player may play:
    /// highestFreeLevel in the free version, highestPremiumLevel in the premium one.
    /// </summary>
    public void IncreaseCurrentPlayedLevel()
    {
        int highestFreeLevel = Norvitia.Globals.norvitiaPlatform.highestFreeLevel;
        if (Globals.norvitiaPlatform.IsPremiumVersion())
        {
            highestFreeLevel = Globals.norvitiaPlatform.highestPremiumLevel;
        }
        this.CurrentPlayedLevel++;
        if (this.CurrentPlayedLevel > highestFreeLevel)
        {
            this.CurrentPlayedLevel = 0;
        }
    }

    /// <summary>
    /// Finishes a solved puzzle. It locks input, recolours digits, advances the counter, awards
    /// stars through the bit stores, saves the best time, clears the in-progress save, logs
    /// analytics, handles daily completion and its reminder, and reports stars. The level goes back
    /// to the first one at the end only if the counter wrapped.
    /// </summary>
    private void PuzzleWon()
    {
        puzzleIsWon = true;
        // Set all numbers to the original color
        for (int y = 0; y < currentPuzzle.height; y++)
        {
            for (int x = 0; x < currentPuzzle.width; x++)
            {
                CellNumberColor(x, y, ColorOriginalNumber);
            }
        }
        
        // Move current played level foward
        IncreaseCurrentPlayedLevel();

        // Score
        int scoreAddition = 0;
        bool won1 = false;
        bool won2 = false;
        bool wonFinished = false;
        if (!puzzleSetup.isDailyChallenge)
        {
            // The star bit index matches GetCurrentLevelNo without the 900 offset, so pack 2 level
            // 15 uses bit 115. The first star is new only if that bit was unset, and it is set
            // either way.
            BitStore bitStore = GetCurrentBitStore(0);
            if (!bitStore.GetBit((Globals.gameBehavior.puzzleSetup.packNo - 1) * 100 + Globals.gameBehavior.puzzleSetup.levelNo))
            {
                scoreAddition++;
                won1 = true;
            }
            bitStore.SetBit((Globals.gameBehavior.puzzleSetup.packNo - 1) * 100 + Globals.gameBehavior.puzzleSetup.levelNo, true);

            // The second star needs its bit unset and secondStarDisabled false. A set bit means
            // both stars were already earned, which is reported as wonFinished.
            bitStore = GetCurrentBitStore(1);
            if (!bitStore.GetBit((Globals.gameBehavior.puzzleSetup.packNo - 1) * 100 + Globals.gameBehavior.puzzleSetup.levelNo))
            {
                if (!secondStarDisabled)
                {
                    won2 = true;
                    scoreAddition++;
                }
            }
            else
            {
                wonFinished = true;
            }
            // A disabled second star leaves the bit unset, so replaying the level later without
            // helpers can still earn it.
            if (!secondStarDisabled)
            {
                bitStore.SetBit((Globals.gameBehavior.puzzleSetup.packNo - 1) * 100 + Globals.gameBehavior.puzzleSetup.levelNo, true);
            }
        }

        // The menu learns the result before score and save change, so it receives the star flags
        // from this game only.
        Globals.menuGameplay.OnPuzzleWon(won1, won2, wonFinished);
        Globals.savegame.score += scoreAddition;
        Globals.savegame.numPuzzlesCompleted++;
        Norvitia.Globals.goalBehavior.RegisterNewStars(scoreAddition);

        if (!puzzleSetup.isDailyChallenge)
        {
            // Keeps the faster time: it saves when nothing is stored (below 1) or the stored time
            // is longer than this run.
            int savedTimeSeconds = LoadCurrentTime();
            if (savedTimeSeconds < 1 || savedTimeSeconds > timerGame.GetClockSeconds())
            {
                this.SaveCurrentTime();
            }
        }

        // The in-progress save is cleared before the full save so a solved puzzle is never offered
        // for resuming.
        this.ClearGameplaySave();
        Norvitia.Globals.saveManager.Save(true);

        Norvitia.Globals.adminBehavior.UnityAnalyticsLogEventWithParameters("Finished Puzzle",
            new Dictionary<string, object> 
            {
                { "Mode",          puzzleSetup.sudokuType.ToString() },                
                { "Difficulty",    puzzleSetup.difficulty.ToString() },
                { "Puzzle",        puzzleSetup.GetPuzzleLevelNo() },
                { "Time",          Mathf.RoundToInt(Globals.gameBehavior.timerGame.GetClockSeconds() / 60f) },
                { "Stars",         ((won1 ? 1 : 0) + (won2 ? 1 : 0)) },
            });

        // The time-range event covers only the Easiest, Medium and Hardest difficulties and not
        // daily challenges. Minutes are rounded, so 299 seconds gives 5 and falls in the "5-10"
        // range.
        if (puzzleSetup.difficulty != PuzzleSetup.Difficulty.Easier && puzzleSetup.difficulty != PuzzleSetup.Difficulty.Harder && !puzzleSetup.isDailyChallenge)
        {
            string range = "-1";
            int minutes = Mathf.RoundToInt(Globals.gameBehavior.timerGame.GetClockSeconds() / 60f);
            if (minutes < 5)
            {
                range = "<5";
            }
            else if (minutes < 10)
            {
                range = "5-10";
            }
            else if (minutes < 15)
            {
                range = "10-15";
            }
            else if (minutes < 20)
            {
                range = "15-20";
            }
            else if (minutes < 25)
            {
                range = "20-25";
            }
            else if (minutes < 30)
            {
                range = "25-30";
            }
            else if (minutes < 40)
            {
                range = "30-40";
            }
            else if (minutes < 50)
            {
                range = "40-50";
            }
            else if (minutes < 60)
            {
                range = "50-60";
            }
            else if (minutes < 90)
            {
                range = "60-90";
            }
            else
            {
                range = ">90";
            }

            // Event names join type and difficulty, for example "Puzzle Time Killer - Medium".
            string eventName = string.Empty;
            switch (puzzleSetup.sudokuType)
            {
                case PuzzleSetup.SudokuType.Sudoku9x9:
                    eventName = "9x9";
                    break;
                case PuzzleSetup.SudokuType.Sudoku6x6:
                    eventName = "6x6";
                    break;
                case PuzzleSetup.SudokuType.Wordoku:
                    eventName = "Wordoku";
                    break;
                case PuzzleSetup.SudokuType.Killer:
                    eventName = "Killer";
                    break;
                default:
                    Globals.Log("PuzzleWon: Legg inn game mode");
                    break;
            }
            switch (puzzleSetup.difficulty)
            {
                case PuzzleSetup.Difficulty.Easiest:
                    eventName += " - Easiest";
                    break;
                case PuzzleSetup.Difficulty.Medium:
                    eventName += " - Medium";
                    break;
                case PuzzleSetup.Difficulty.Hardest:
                    eventName += " - Hardest";
                    break;
                default:
                    Globals.Log("PuzzleWon: Legg inn vanskelighetsgrad");
                    break;
            }
            Norvitia.Globals.adminBehavior.AnalyticsLogEventWithParameters("Puzzle Time " + eventName, range);            
        }

        // Daily challenge completion and reminder notification
        if (puzzleSetup.isDailyChallenge)
        {
            // A result of 0 means the daily was not newly completed. Any other value grants both
            // stars and 2 extra score.
            if (Globals.dailyManager.ReportCompletion() == 0)
            {
                completedNewDailyPuzzle = false;
            }
            else
            {
                completedNewDailyPuzzle = true;   
                won1 = won2 = true;
                Globals.savegame.score += 2;
                Norvitia.Globals.goalBehavior.RegisterNewStars(2);
            }

            // Schedules a reminder 48 hours after now, or after 11:00 today if the hour is before
            // 10 or after 22. At 23:30 that is 11:00 two days later, 35.5 hours away, while at
            // 15:00 it is exactly 48 hours.
            DateTime nextDay = DateTime.Now;
            DateTime now = nextDay;
            if (nextDay.Hour < 10 || nextDay.Hour > 22)
            {
                nextDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 11, 0, 0, DateTime.Now.Kind);
            }

            TimeSpan diff = nextDay.AddHours(48).Subtract(now);

            // Any earlier reminder is cancelled first, so only one daily reminder is pending at a
            // time; the new id is saved for next time.
            if (Globals.savegame.androidDailyNotificationId != -1)
            {
                EtceteraAndroid.cancelNotification(Globals.savegame.androidDailyNotificationId);
            }

            string str = Globals.textManager.GetText("notification daily");
            
            Globals.savegame.androidDailyNotificationId = EtceteraAndroid.scheduleNotification((long)diff.TotalSeconds, Globals.GAMENAME, str, str, "notification daily", -1);
        }

        // Goal tracking hears only about wins that earned at least one star; for dailies both
        // flags were set above.
        if (won1 || won2)
        {
            Globals.goalBehavior.ReportPuzzleWon(puzzleSetup.sudokuType, puzzleSetup.difficulty, timerGame.GetClockSeconds() / 60, won1, won2, puzzleSetup.isDailyChallenge);
        }

        Globals.norvitiaPlatform.ReportTotalStarsToGameservice();

        // Back to the first puzzle only once the solved one has its stars and time
        if (this.CurrentPlayedLevel == 0)
        {
            puzzleSetup.packNo = 1;
            puzzleSetup.levelNo = 0;
            puzzleSetup.levelSet = 0;
        }
    }

    /// <summary>
    /// Reads the hidden word from the answer's main diagonal, (0,0) to (8,8), in upper case; this
    /// only makes sense for wordoku.
    /// </summary>
    public string GetWordokuWord()
    {
        string returnWord = string.Empty;

        returnWord += GetWordokuLetter(currentPuzzle.correct[0, 0]);
        returnWord += GetWordokuLetter(currentPuzzle.correct[1, 1]);
        returnWord += GetWordokuLetter(currentPuzzle.correct[2, 2]);
        returnWord += GetWordokuLetter(currentPuzzle.correct[3, 3]);
        returnWord += GetWordokuLetter(currentPuzzle.correct[4, 4]);
        returnWord += GetWordokuLetter(currentPuzzle.correct[5, 5]);
        returnWord += GetWordokuLetter(currentPuzzle.correct[6, 6]);
        returnWord += GetWordokuLetter(currentPuzzle.correct[7, 7]);
        returnWord += GetWordokuLetter(currentPuzzle.correct[8, 8]);

        return returnWord;
    }

    /// <summary>
    /// Digits are 1-based, so 1 maps to letters[0], shown in upper case.
    /// </summary>
    public string GetWordokuLetter(int number)
    {
        return currentWordoku.letters[number-1].ToString().ToUpper();
    }

    /// <summary>
    /// Exact Color equality, which lets UpdatePuzzleBoard skip writes when the mesh already has the
    /// colour.
    /// </summary>
    private bool CellNumberCheckColor(int x, int y, Color theColor)
    {
        return textNumbers[x, y].color == theColor;
    }

    private void CellNumberColor(int x, int y, Color theColor)
    {
        textNumbers[x, y].color = theColor;
    }

    /// <summary>
    /// Sets raw text without clearing notes; with no value it empties the cell's text.
    /// </summary>
    private void CellNumberSetNumber(int x, int y, string value = "")
    {
        if (Norvitia.Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
        {
            textNumbers[x, y].text = value;
        }
        else
        {
            textNumbers[x, y].text = value;
        }
    }

    /// <summary>
    /// Shows a digit, or in wordoku its upper-case letter, and clears the cell's notes. While a
    /// save is loading, notes are cleared only for digits above 0, so restored note flags survive.
    /// The change stays invisible until CellNumberCommit.
    /// </summary>
    private void CellNumberSetNumber(int x, int y, int number)
    {
        if (Norvitia.Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
        {
            textNumbers[x, y].text = currentWordoku.letters[number-1].ToString().ToUpper();
        }
        else
        {
            textNumbers[x, y].text = number.ToString();
        }
        if (Norvitia.Globals.menuGameplay.isLoadingSaveGame)
        {
            if (number > 0)
            {
                ClearMarkups(x, y, true);
            }
        }
        else
        {
            ClearMarkups(x, y, true);
        }
    }
    
    public string CellNumberGetNumber(int x, int y)
    {
        return textNumbers[x, y].text;
    }

    /// <summary>
    /// Reads the model rather than the text, so wordoku cells also return their digit.
    /// </summary>
    public int CellNumberGetNumberInt(int x, int y)
    {
        return currentPuzzle.current[x, y];
    }

    /// <summary>
    /// tk2d text changes appear only after Commit, so every text change above needs this call
    /// afterwards.
    /// </summary>
    private void CellNumberCommit(int x, int y)
    {
        textNumbers[x, y].Commit();
    }

    /// <summary>
    /// Returns the top-left cell of a 0-based region, reading left to right then down. On 6x6
    /// region 3 starts at (3, 2), and on 9x9 region 5 starts at (6, 3). Unknown indexes give (0,
    /// 0).
    /// </summary>
    public void GetRegionStartPos(int region, out int startx, out int starty)
    {
        starty = startx = 0;
        if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            switch (region)
            {
                case 0:
                    startx = 0;
                    starty = 0;
                    break;
                case 1:
                    startx = 3;
                    starty = 0;
                    break;
                case 2:
                    startx = 0;
                    starty = 2;
                    break;
                case 3:
                    startx = 3;
                    starty = 2;
                    break;
                case 4:
                    startx = 0;
                    starty = 4;
                    break;
                case 5:
                    startx = 3;
                    starty = 4;
                    break;
            }
        }
        else
        {
            switch (region)
            {
                case 0:
                    startx = 0;
                    starty = 0;
                    break;
                case 1:
                    startx = 3;
                    starty = 0;
                    break;
                case 2:
                    startx = 6;
                    starty = 0;
                    break;
                case 3:
                    startx = 0;
                    starty = 3;
                    break;
                case 4:
                    startx = 3;
                    starty = 3;
                    break;
                case 5:
                    startx = 6;
                    starty = 3;
                    break;
                case 6:
                    startx = 0;
                    starty = 6;
                    break;
                case 7:
                    startx = 3;
                    starty = 6;
                    break;
                case 8:
                    startx = 6;
                    starty = 6;
                    break;
            }
        }
    }

    /// <summary>
    /// Redraws note text for cells flagged as changed, or for every cell when forced. A forced
    /// update on 6x6 first blanks all 81 note meshes so cells outside the board lose old text.
    /// </summary>
    private void UpdateMarkupTextFields(bool forceUpdate = false)
    {
        if (forceUpdate && puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
        {
            for (int y = 0; y < MaxNumRows; y++)
            {
                for (int x = 0; x < MaxNumColumns; x++)
                {
					textMarkupCells[x, y].text = string.Empty;
                    textMarkupCells[x, y].Commit();
                }
            }
        }
        // UpdateMarkupTextField clears each flag it redraws, so unchanged cells are not rebuilt on
        // later refreshes.
        for (int y = 0; y < currentPuzzle.height; y++)
        {
            for (int x = 0; x < currentPuzzle.width; x++)
            {
                if (currentPuzzle.wasMarkupChanged[x, y] || forceUpdate)
                {
                    UpdateMarkupTextField(x, y);
                }
            }
        }
    }

    /// <summary>
    /// Clears the model notes and text for the active board's cells only.
    /// </summary>
    public void ClearAllMarkups()
    {
        for (int x = 0; x < currentPuzzle.width; x++)
        {
            for (int y = 0; y < currentPuzzle.height; y++)
            {
                ClearMarkups(x, y, true);
            }
        }
    }

    /// <summary>
    /// Restarts the clock and leaves it paused; callers unpause it once play begins.
    /// </summary>
    public void InitTimer()
    {
		timerGame.Start();
		timerGame.Pause();
    }

    public void UnpauseTimer()
    {
        timerGame.UnPause();
    }

    public void PauseTimer()
    {
        timerGame.Pause();
    }
    
    /// <summary>
    /// Advances the timer every frame but rewrites the clock text only on every fifth frame, then
    /// checks the polled tap fallback.
    /// </summary>
    void Update()
    {
        if (timerGame != null)
        {
            timerGame.Update();
            if (Time.frameCount % 5 == 0)
            {
                Norvitia.Globals.menuGameplay.textTime.text = this.GetTimerClockString();
                Norvitia.Globals.menuGameplay.textTime.Commit();
            }
        }
        UpdateExtraTap();
    }

    /// <summary>
    /// Fallback tap detection from the mouse or first touch. While pressed it records the time and
    /// arms DidTap. On the first frame after release within 0.5 s of the last pressed frame it
    /// calls OnTap and marks the tap handled, so a gesture event for the same press is ignored.
    /// </summary>
    private void UpdateExtraTap()
    {
        if (Input.GetMouseButton(0))
        {
            LastTapTime = Time.time;
            DidTap = true;
            hasProcessedTap = false;
        }
        else if (DidTap)
        {
            if (DidTap && Time.time - LastTapTime < 0.5f)
            {
                OnTap(Input.mousePosition);
                hasProcessedTap = true;
            }
            DidTap = false;
        }
    }
    
    public string GetTimerClockString()
    {
        return timerGame.GetClockString(false, false, false, true, false);
    }

	/// <summary>
	/// Writes the game in progress as a comma-separated string into the save slot for dailies or
	/// for the puzzle's type, then saves. The fields are type, difficulty, level, pack, width,
	/// height, region width and height, then per cell (x outer, y inner) original, current, answer
	/// and numberCount note flags. After those come the seconds, the second-star flag and the
	/// auto-notes flag, the wordoku letter and number pairs, and the daily options. With a
	/// numberCount of 9, a 9x9 board fills fields 8 to 979 and the time is field 980.
	/// </summary>
	public void SaveGameplay()
	{
		// "0" is what ClearGameplaySave writes, so with no loaded puzzle the slot reads as empty.
		string output = "0";
		if (this.currentPuzzle != null && this.currentPuzzle.width > 1 &&
			currentPuzzle.current.Length > 1 && currentPuzzle.original.Length > 1 && currentPuzzle.correct.Length > 1)
		{
			// write the gameplayOptions - sudoku-type, sudoku-level, preset-level, puzzleWidth, puzzleHeight;
			output = string.Empty;
			output += ((int)puzzleSetup.sudokuType) + ",";
			output += ((int)puzzleSetup.difficulty) + ",";
			output += puzzleSetup.levelNo + ",";
			output += puzzleSetup.packNo + ",";
			output += currentPuzzle.width + ",";
			output += currentPuzzle.height + ",";
			output += currentPuzzle.regionWidth + ",";
			output += currentPuzzle.regionHeight + ",";

			// write current gameplay
			for (int x = 0; x < currentPuzzle.width; x++)
			{
				for (int y = 0; y < currentPuzzle.height; y++)
				{
					output += currentPuzzle.original[x, y] + ",";
					output += currentPuzzle.current[x, y] + ",";
					output += currentPuzzle.correct[x, y] + ",";
					for (int k = 0; k < currentPuzzle.numberCount; k++)
					{
						output += currentPuzzle.markup[x, y, k] + ",";
					}
				}
			}

			// write current time
			output += timerGame.GetClockSeconds() + ",";
            // LoadGameplay reads these fields in the same order, so new fields must be appended in
            // matching places on both sides.
            output += (Globals.gameBehavior.secondStarDisabled ? "1" : "0") + ",";
            output += (GameOptions.enableAutoMarkup ? "1" : "0") + ",";

            if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
            {
                // Wordoku options
                for (int i = 0; i < currentWordoku.letters.Length; i++)
                {
                    output += currentWordoku.letters[i] + "," + currentWordoku.numbers[i] + ",";
                }
            }

            if (Globals.gameBehavior.puzzleSetup.isDailyChallenge)
            {
                output += Globals.gameBehavior.puzzleSetup.dailyOptions.ToString() + ",";
            }
		}

        // Store it in the right place
        if (Globals.gameBehavior.puzzleSetup.isDailyChallenge)
        {
            // Daily games use a single slot whatever their type; other games use one slot per
            // type.
            Norvitia.Globals.savegame.currentDailyGame = output;
        }
        else
        {
            if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku9x9)
            {
                Norvitia.Globals.savegame.currentClassicGame = output;
            }
            else if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
            {
                Norvitia.Globals.savegame.current6x6Game = output;
            }
            else if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
            {
                Norvitia.Globals.savegame.currentWordokuGame = output;
            }
            else if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
            {
                Norvitia.Globals.savegame.currentKillerGame = output;
            }
            else
            {
                Norvitia.Globals.Log("Legg til saving av denen moden");
            }
        }

        Norvitia.Globals.saveManager.Save(true);
	}

	/// <summary>
	/// Reads only type, difficulty, level and pack from a save string, for example to label a
	/// resume option. Returns null if the string is not valid, has 10 or fewer fields, or fails to
	/// parse.
	/// </summary>
	public PuzzleSetup ExtractMetaDataFromSavegame(string savegame)
	{
		PuzzleSetup setUp = null;
		try
		{
			if (Norvitia.kTools.IsValidString(savegame, 10))
			{		
				// Init game values	
				string[] lineparams = savegame.Split(',');

				// Extract version
				if (lineparams != null && lineparams.Length > 10)
				{
					setUp = new PuzzleSetup();
					setUp.sudokuType = (PuzzleSetup.SudokuType)Norvitia.kTools.TryParseInt(lineparams[0]);
					setUp.difficulty =(PuzzleSetup.Difficulty)Norvitia.kTools.TryParseInt(lineparams[1]);
					setUp.levelNo = Norvitia.kTools.TryParseInt(lineparams[2]);
					setUp.packNo = Norvitia.kTools.TryParseInt(lineparams[3]);
				}
			}
		}
		catch
		{
			return null;
		}
		return setUp;
	}

	/// <summary>
	/// Restores the game in progress from its slot into currentPuzzle and puzzleSetup, then sets
	/// isLoadingSaveGame so the next Init skips loading a fresh level. It must run before Init.
	/// Parse errors are logged, and puzzleSetup may already be replaced by then.
	/// </summary>
	public void LoadGameplay()
	{
		string savegame = string.Empty;
		if (Norvitia.Globals.gameBehavior.puzzleSetup.isDailyChallenge)
		{
			savegame = Norvitia.Globals.savegame.currentDailyGame;
		}
		else
		{
            if (Norvitia.Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku9x9)
            {
				savegame = Norvitia.Globals.savegame.currentClassicGame;
            }
			else if (Norvitia.Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
			{
				savegame = Norvitia.Globals.savegame.current6x6Game;
			}
            else if (Norvitia.Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
            {
                savegame = Norvitia.Globals.savegame.currentWordokuGame;
            }
            else if (Norvitia.Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
            {
                savegame = Norvitia.Globals.savegame.currentKillerGame;
            }
		}
		try
		{
			if (Norvitia.kTools.IsValidString(savegame, 10))
			{
				// Init game values
				if (currentPuzzle == null)
				{
					// An existing model object is reused; its arrays are reallocated below once
					// the size is known.
					currentPuzzle = new CurrentPuzzle();
				}

				string[] lineparams = savegame.Split(',');


				// Extract version
				if (lineparams != null && lineparams.Length > 10)
				{
					// A fresh PuzzleSetup would lose the daily flag, so it is copied across. Daily
					// options come back from the end of the string.
					bool isDaily = puzzleSetup.isDailyChallenge;
					puzzleSetup = new PuzzleSetup();
					puzzleSetup.isDailyChallenge = isDaily;
					puzzleSetup.sudokuType = (PuzzleSetup.SudokuType)Norvitia.kTools.TryParseInt(lineparams[0]);
					puzzleSetup.difficulty = (PuzzleSetup.Difficulty)Norvitia.kTools.TryParseInt(lineparams[1]);
					puzzleSetup.levelNo = Norvitia.kTools.TryParseInt(lineparams[2]);
					puzzleSetup.packNo = Norvitia.kTools.TryParseInt(lineparams[3]);
                    currentPuzzle.width = Norvitia.kTools.TryParseInt(lineparams[4]);
					currentPuzzle.height = Norvitia.kTools.TryParseInt(lineparams[5]);
					currentPuzzle.regionWidth = Norvitia.kTools.TryParseInt(lineparams[6]);
					currentPuzzle.regionHeight = Norvitia.kTools.TryParseInt(lineparams[7]);

                    // Same rule as StartLoadLevel: packs above 9 belong to the second set.
                    if (puzzleSetup.packNo > 9)
                    {
                        puzzleSetup.levelSet = 1;
                    }
                    else
                    {
                        puzzleSetup.levelSet = 0;
                    }
				}

                // Cages and sum labels are not saved, so a killer game reloads its level file to
                // rebuild them and then overwrites the digits and notes below from the save.
                if (puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
                {
                    if (Globals.gameBehavior.puzzleSetup.isDailyChallenge)
                    {
                        // IF your doing a daily challenge find it
                        string daily = string.Empty; 
                        PuzzleSetup.SudokuType dailyType = PuzzleSetup.SudokuType.Sudoku9x9;
                        PuzzleSetup.Difficulty dailyDiff = PuzzleSetup.Difficulty.Easiest;
                        int dailyNum = 0;
                        // For a daily killer this recovers the daily file name from the day the
                        // game was started, since StartLoadLevel needs it to find the level.
                        GetDailyPuzzleDetails(Globals.savegame.dayOfCurrentDailyGame, out Globals.gameBehavior.puzzleSetup.dailyFilename, out dailyType, out dailyDiff, out daily, out dailyNum);
                    }

                    // Stops when the level file cannot be loaded; isLoadingSaveGame is then not
                    // set.
                    if (!StartLoadLevel())
                    {
                        return;
                    }
                }
				
				// IF values are written well
				int paramIndex = 8;
				// Cell fields start at index 8, right after the eight header fields, and are read
				// in the order SaveGameplay wrote them.
				if (currentPuzzle.width > 0 && currentPuzzle.height > 0)
				{
					currentPuzzle.original = new int[currentPuzzle.width, currentPuzzle.height];
					currentPuzzle.correct = new int[currentPuzzle.width, currentPuzzle.height];
					currentPuzzle.current = new int[currentPuzzle.width, currentPuzzle.height];
					currentPuzzle.markup = new int[currentPuzzle.width, currentPuzzle.height, currentPuzzle.numberCount];
					currentPuzzle.wasMarkupChanged = new bool[currentPuzzle.width, currentPuzzle.height];
					
					for (int x = 0; x < currentPuzzle.width; x++)
					{
						for (int y = 0; y < currentPuzzle.height; y++)
						{
							currentPuzzle.original[x, y] = Norvitia.kTools.TryParseInt(lineparams[paramIndex++]);
							currentPuzzle.current[x, y] = Norvitia.kTools.TryParseInt(lineparams[paramIndex++]);
							currentPuzzle.correct[x, y] = Norvitia.kTools.TryParseInt(lineparams[paramIndex++]);
							for (int k = 0; k < currentPuzzle.numberCount; k++)
							{
								currentPuzzle.markup[x, y, k] = Norvitia.kTools.TryParseInt(lineparams[paramIndex++]);
								currentPuzzle.wasMarkupChanged[x, y] = true;
							}
						}
					}

					// read current time
					int timeTemp = Norvitia.kTools.TryParseInt(lineparams[paramIndex++]);
					// A stored time between 1 and 99,999 seconds resumes the clock from there,
					// paused. Anything else starts a fresh clock.
					if (timeTemp > 0 && timeTemp < 100000)
					{
						timerGame.StartFrom(timeTemp);
						timerGame.Pause();
					}
					else
					{
						InitTimer();
					}

                    Globals.gameBehavior.secondStarDisabled = Norvitia.kTools.TryParseInt(lineparams[paramIndex++]) == 1;
                    GameOptions.enableAutoMarkup = Norvitia.kTools.TryParseInt(lineparams[paramIndex++]) == 1;

                    // The letter count comes from the puzzle width. Each letter is the first
                    // character of its field, followed by its number field.
                    if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
                    {
                        // Wordoku options
                        currentWordoku = new WordokuGameData();
                        int wordokuLength = Globals.gameBehavior.puzzleSetup.width;
                        currentWordoku.letters = new char[wordokuLength];
                        currentWordoku.numbers = new int[wordokuLength];

                        for (int i = 0; i < currentWordoku.letters.Length; i++)
                        {
                            currentWordoku.letters[i] = lineparams[paramIndex++][0];
                            currentWordoku.numbers[i] = Norvitia.kTools.TryParseInt(lineparams[paramIndex++]);
                        }
                    }

                    if (Globals.gameBehavior.puzzleSetup.isDailyChallenge)
                    {
                        Globals.gameBehavior.puzzleSetup.dailyOptions = Norvitia.kTools.TryParseInt(lineparams[paramIndex++]);
                    }
				}
				// Also reached when the string has too few fields, so the later Init can then run
				// on the model as it stands.
				Globals.menuGameplay.isLoadingSaveGame = true;
            }
		}
		catch (Exception e)
		{
			Norvitia.Globals.Log("LoadGame() - error loading current puzzle: " + e.ToString());
		}
	}

    /// <summary>
    /// Days since 1 January 2000, wrapped to 0–999. The last digit picks the daily mode and the
    /// rest the level.
    /// </summary>
    public int GetDailyDay()
    {
        int daysSince2000 = (int)((DateTime.Now - new DateTime(2000, 1, 1)).TotalDays);
        daysSince2000 %= 1000;


        return daysSince2000;
    }

    /// <summary>
    /// Works out a day's challenge: file, type, difficulty, level and the menu text. A
    /// customDayOfCurrentDailyGame of -1 or less means today. For day 537 the mode is 7 (killer
    /// Easiest, file "d_k9_VE") and the level is 53.
    /// </summary>
    public bool GetDailyPuzzleDetails(int customDayOfCurrentDailyGame, out string theFilename, out PuzzleSetup.SudokuType theType, out PuzzleSetup.Difficulty theDiff, out string dailyText, out int levelno)
    {
        int daysSince2000 = GetDailyDay();
        if (customDayOfCurrentDailyGame > -1)
        {
            daysSince2000 = customDayOfCurrentDailyGame;
        }
        // Ten modes in a fixed rotation, one per day number ending.
        int day = daysSince2000 % 10;

        string dailyModeSubname = string.Empty;
        levelno = 0;

        if (Globals.dailyManager.HaveCompletedTodaysPuzzle())
        {
            dailyText = Globals.textManager.GetText("TODAYS CHALLENGE COMPLETED");
        }
        else
        {
            dailyText = Globals.textManager.GetText("TODAYS CHALLENGE");
        }

        theFilename = string.Empty;
        theType = PuzzleSetup.SudokuType.Sudoku9x9;
        theDiff = PuzzleSetup.Difficulty.Easiest;
        switch (day)
        {
            case 0:
                dailyModeSubname = "9x9 '" + Globals.textManager.GetText("DIFF MEDIUM") + "'";
                theFilename = "d_9_M";
                theType = PuzzleSetup.SudokuType.Sudoku9x9;
                theDiff = PuzzleSetup.Difficulty.Medium;
                break;
            case 1:
                dailyModeSubname = "6x6 '" + Globals.textManager.GetText("DIFF HARDEST") + "'";
                theFilename = "d_6_VH";
                theType = PuzzleSetup.SudokuType.Sudoku6x6;
                theDiff = PuzzleSetup.Difficulty.Hardest;
                break;
            case 2:
                dailyModeSubname = Globals.textManager.GetText("WORDOKU") + " '" + Globals.textManager.GetText("DIFF EASIEST") + "'";
                theFilename = "d_w_VE";
                theType = PuzzleSetup.SudokuType.Wordoku;
                theDiff = PuzzleSetup.Difficulty.Easiest;
                break;
            case 3:
                dailyModeSubname = Globals.textManager.GetText("KILLER SUDOKU") + " '" + Globals.textManager.GetText("DIFF MEDIUM") + "'";
                theFilename = "d_k9_M";
                theType = PuzzleSetup.SudokuType.Killer;
                theDiff = PuzzleSetup.Difficulty.Medium;
                break;
            case 4:
                dailyModeSubname = "9x9 '" + Globals.textManager.GetText("DIFF EASIEST") + "'";
                theFilename = "d_9_VE";
                theType = PuzzleSetup.SudokuType.Sudoku9x9;
                theDiff = PuzzleSetup.Difficulty.Easiest;
                break;
            case 5:
                dailyModeSubname = "6x6 '" + Globals.textManager.GetText("DIFF MEDIUM") + "'";
                theFilename = "d_6_M";
                theType = PuzzleSetup.SudokuType.Sudoku6x6;
                theDiff = PuzzleSetup.Difficulty.Medium;
                break;
            case 6:

                dailyModeSubname = "9x9 '" + Globals.textManager.GetText("DIFF HARDEST") + "'";
                theFilename = "d_9_VH";
                theType = PuzzleSetup.SudokuType.Sudoku9x9;
                theDiff = PuzzleSetup.Difficulty.Hardest;
                break;
            case 7:
                dailyModeSubname = Globals.textManager.GetText("KILLER SUDOKU") + " '" + Globals.textManager.GetText("DIFF EASIEST") + "'";
                theFilename = "d_k9_VE";
                theType = PuzzleSetup.SudokuType.Killer;
                theDiff = PuzzleSetup.Difficulty.Easiest;
                break;
            case 8:
                dailyModeSubname = Globals.textManager.GetText("WORDOKU") + " '" + Globals.textManager.GetText("DIFF MEDIUM") + "'";
                theFilename = "d_w_M";
                theType = PuzzleSetup.SudokuType.Wordoku;
                theDiff = PuzzleSetup.Difficulty.Medium;
                break;
            case 9:
                dailyModeSubname = "6x6 '" + Globals.textManager.GetText("DIFF EASIEST") + "'";
                theFilename = "d_6_VE";
                theType = PuzzleSetup.SudokuType.Sudoku6x6;
                theDiff = PuzzleSetup.Difficulty.Easiest;
                break;
            default:
                Globals.Log("WARNING: MenuSelectMode.ButtonDailyChallenge() Wrong number: " + day);
                return false;
        }
        
        // Today's day number is at most 999, so the level is at most 99. The loop only reduces
        // custom day numbers of 1000 or more, for example day 1234 gives 123 and then 23.
        levelno = daysSince2000 / 10;
        while (levelno > 99)
        {
            levelno = levelno - 100;
        }

        // The translated text marks where the mode name goes with '#'. It is replaced by a line
        // break, a colour code and the mode name.
        dailyText = dailyText.Replace("#", "\n^cFF0F" + dailyModeSubname);

        // Autonotes version display
        if (Globals.gameBehavior.puzzleSetup.dailyOptions == 1)
        {
            dailyText += "\n" + Globals.textManager.GetText("AUTONOTES ENABLED");
        }

        dailyText += "\n\n^cFFFF";

        if (Globals.dailyManager.HaveCompletedTodaysPuzzle())
        {
            dailyText += Globals.textManager.GetText("ASK PLAY AGAIN");
        }
        else
        {
            dailyText += Globals.textManager.GetText("ASK PLAY NOW");
        }

        return true;
    }

	/// <summary>
	/// Writes "0" to the slot used by the current game, the daily slot or the one for its type, so
	/// no resumable game remains. The caller is responsible for saving afterwards.
	/// </summary>
	public void ClearGameplaySave()
	{
		if (Globals.gameBehavior.puzzleSetup.isDailyChallenge)
		{
            Norvitia.Globals.savegame.currentDailyGame = "0";
		}
        else
        {
            if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku9x9)
            {
                Norvitia.Globals.savegame.currentClassicGame = "0";
            }
            else if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6)
            {
                Norvitia.Globals.savegame.current6x6Game = "0";
            }
            else if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku)
            {
                Norvitia.Globals.savegame.currentWordokuGame = "0";
            }
            else if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer)
            {
                Norvitia.Globals.savegame.currentKillerGame = "0";
            }
            else
            {
                Norvitia.Globals.Log("Legg til ClearGameplaySave av denne moden");
            }
        }
    }
        
}
