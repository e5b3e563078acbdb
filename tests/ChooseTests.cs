/*
 * Scripts the mode-selection screen through Play.Run and checks the printed output: the chosen
 * mode and difficulty and their saving, the difficulties each mode offers, Start game with a game
 * in progress, the pack and level tiles, and the daily challenge. Play.Steps splits the output so
 * that steps[i] is what the i-th command printed, counted from 0.
 */
using System;
using System.Linq;
using Xunit;

public class ChooseTests
{
	[Fact]
	public void TheChosenModeAndDifficultyShowAndAreKeptInTheSave()
	{
		string data = Play.NewDataFolder();
		// Both runs share one data folder, so the second run sees the choice only if the first run
		// saved it.
		string first = Play.Run("press MenuMain ButtonPlay\npress MenuSelectMode ButtonComboGameMode\npress MenuSelectMode ButtonMini\n"
			+ "press MenuSelectMode ButtonComboDifficulty\npress MenuSelectMode ButtonDiffHardest\nshow", data);
		Assert.Contains("\nMini\nVery hard\n", first);
		string again = Play.Run("press MenuMain ButtonPlay\nshow", data);
		Assert.Contains("\nMini\nVery hard\n", again);
	}

	[Fact]
	public void EasierAndHarderAreOnlyForClassic()
	{
		// Easier is picked while the mode is still Classic. After the switch, step 5 must read
		// Wordoku and Very easy, and the reopened list at step 7 must lack Harder.
		string[] steps = Play.Steps(Play.Run("press MenuMain ButtonPlay\npress MenuSelectMode ButtonComboDifficulty\npress MenuSelectMode ButtonDiffEasier\n"
			+ "press MenuSelectMode ButtonComboGameMode\npress MenuSelectMode ButtonWordoku\nshow\n"
			+ "press MenuSelectMode ButtonComboDifficulty\nshow"));
		Assert.Contains("Wordoku\nVery easy\n", steps[5]);
		Assert.DoesNotContain("ButtonDiffHarder", steps[7]);
	}

	[Fact]
	public void StartGameContinuesOrStartsTheNextLevel()
	{
		string data = Play.NewDataFolder();
		Puzzle level1 = Puzzle.Classic("1_9_VE", 0), level2 = Puzzle.Classic("1_9_VE", 1);
		(int x, int y) = level1.FirstEmpty();
		string start = "press MenuMain ButtonPlay\npress MenuSelectMode ButtonStartGame\n";
		// The first Cancel declines the quick help. After a number is placed, pressing Start game
		// again gives the in-progress prompt at step 10, and Confirm continues the game with that
		// number still in place.
		string[] steps = Play.Steps(Play.Run(start + "press MessageBoxBehaviour ButtonCancel\nshow\npress MenuGameplay Button" + level1.Solution[x, y] + "\n" + level1.Tap(x, y)
			+ "\nkey Escape\npress MenuGameplay ButtonBackToMenu\n" + start + "show\npress MessageBoxBehaviour ButtonConfirm\nshow", data));
		Assert.Equal(level1.Shown(), Play.Board(steps[3]));
		Assert.Contains("Puzzle # 1 (Very easy)", steps[10]);
		Assert.Equal(level1.Solution[x, y].ToString(), Play.Board(steps[12])[y].Substring(x, 1));

		// On the same folder, Cancel on that prompt starts level 2 instead of continuing level 1.
		string next = Play.Run("key Escape\npress MenuGameplay ButtonBackToMenu\n" + start + "press MessageBoxBehaviour ButtonCancel\nshow", data);
		Assert.Equal(level2.Shown(), Play.Board(next));
	}

	[Fact]
	public void APackTileListsItsLevelsWhichScrollAndALevelTileStartsIt()
	{
		string pack = "press MenuMain ButtonPlay\npress MenuSelectMode ButtonSeeAllPuzzles\nclick PackA\n";
		// Tiles are named by their 0-based record while their labels count from 1. Once the list
		// is scrolled to the end, tile 3 is off the screen and label 100 shows, and tile 99 gives
		// a loading error. The second pass scrolls back, so tile 3 opens record 3 of 1_9_M.
		string[] steps = Play.Steps(Play.Run("press MenuMain ButtonPlay\npress MenuSelectMode ButtonComboDifficulty\npress MenuSelectMode ButtonDiffMedium\n"
			+ "press MenuSelectMode ButtonSeeAllPuzzles\nshow\nclick PackA\nshow\npress MessageBoxBehaviour ButtonConfirm\nscroll 1\nshow\nclick 3\nclick 99\nshow\n"
			+ "press MessageBoxBehaviour ButtonConfirm\n" + pack + "scroll 1\nscroll 0\nclick 3\npress MessageBoxBehaviour ButtonCancel\nshow"));
		Assert.Contains("Classic - Medium", steps[4]);
		Assert.EndsWith("tiles: PackA PackB PackC PackD PackE PackF PackG PackH PackI", steps[4]);
		Assert.Contains("message: Tap a puzzle", steps[6]);
		Assert.Contains("1 | --:-- | [Star Small Off] | [Star Small Off]", steps[6]);
		Assert.Contains("\n100 | --:--", steps[9]);
		Assert.Contains("nothing named 3 on the screen", steps[10]);
		Assert.Contains("message: An error occurred while loading the puzzle", steps[12]);
		Puzzle level4 = Puzzle.Classic("1_9_M", 3);
		Assert.Equal(level4.Shown(), Play.Board(steps[^1]));
	}

	[Fact]
	public void TheDailyChallengeStartsTodaysPuzzleAndRefusesHints()
	{
		// This counts whole days since the start date, modulo 1000. day % 10 picks the file and
		// the label, and day / 10 picks the record; day 437, say, gives a Killer 'Very easy' from
		// d_k9_VE, record 43.
		int day = (int)((DateTime.Now - new DateTime(2000, 1, 1)).TotalDays) % 1000;
		string[] files = { "d_9_M", "d_6_VH", "d_w_VE", "d_k9_M", "d_9_VE", "d_6_M", "d_9_VH", "d_k9_VE", "d_w_M", "d_6_VE" };
		string[] modes = { "9x9 'Medium'", "6x6 'Very hard'", "Wordoku 'Very easy'", "Killer 'Medium'", "9x9 'Very easy'", "6x6 'Medium'",
			"9x9 'Very hard'", "Killer 'Very easy'", "Wordoku 'Medium'", "6x6 'Very easy'" };
		string[] steps = Play.Steps(Play.Run("press MenuMain ButtonPlay\npress MenuSelectMode ButtonDailyChallenge\nshow\npress MessageBoxBehaviour ButtonConfirm\n"
			+ "press MessageBoxBehaviour ButtonCancel\nshow\npress MenuGameplay ButtonGameplayMenu\npress MenuGameplay ButtonGetHint\nshow\n"
			+ "press MenuGameplay ButtonCloseIngameGameplayMenu\npress MenuGameplay ButtonMenu\npress MenuGameplay ButtonBackToMenu\npress MenuMain ButtonPlay\n"
			+ "press MenuSelectMode ButtonDailyChallenge\nshow\npress MessageBoxBehaviour ButtonConfirm\nshow"));
		Assert.Contains("message: Today's challenge: / ^cFF0F" + modes[day % 10], steps[2]);
		string[] board = Play.Board(steps[5]);
		string file = files[day % 10];
		Puzzle today = file.StartsWith("d_w") ? Puzzle.Wordoku(file, day / 10) : file.StartsWith("d_k") ? Puzzle.Killer(file, day / 10)
			: Puzzle.Classic(file, day / 10, file.StartsWith("d_6") ? 6 : 9);
		Assert.Equal(today.Shown(), board);
		// Step 8 follows Get hint, and no message may show there.
		Assert.DoesNotContain("message:", steps[8]);
		Assert.Contains("message: You have a game in progress:", steps[14]);
		Assert.Equal(board, Play.Board(steps[16]));
	}
}
