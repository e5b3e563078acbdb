/*
 * The puzzle being chosen or played: its mode, difficulty, pack and level (or, for the daily
 * challenge, its file and record). The board's size and its boxes follow from the mode.
 */
using Norvitia;

public class PuzzleSetup
{
	public enum SudokuType
	{
		Sudoku9x9 = 0,
		Sudoku6x6 = 1,
		Wordoku = 2,
		Killer = 3
	}

	public enum Difficulty
	{
		Easiest = 1,
		Easier = 2,
		Medium = 3,
		Harder = 4,
		Hardest = 5
	}

	public SudokuType sudokuType = SudokuType.Sudoku9x9;
	public Difficulty difficulty = Difficulty.Easiest;
	public int packNo = 1;
	public int levelNo = 0;
	public int levelSet = 0;
	public bool isDailyChallenge = false;
	public int dailyOptions = 0;
	public string dailyFilename = string.Empty;

	public int width
	{
		get { return sudokuType == SudokuType.Sudoku6x6 ? 6 : 9; }
	}

	public int height
	{
		get { return sudokuType == SudokuType.Sudoku6x6 ? 6 : 9; }
	}

	// 6x6 boxes are 3 cells wide and 2 high
	public int regionWidth
	{
		get { return 3; }
	}

	public int regionHeight
	{
		get { return sudokuType == SudokuType.Sudoku6x6 ? 2 : 3; }
	}

	public int GetNextLevelPack()
	{
		return Globals.gameBehavior.CurrentPlayedLevel / 100 + 1;
	}

	public int GetNextLevel()
	{
		return Globals.gameBehavior.CurrentPlayedLevel % 100;
	}

	// 1-based, as the level list numbers the puzzles
	public int GetPuzzleLevelNo()
	{
		return (packNo - 1) * 100 + levelNo + 1;
	}

	public string GetTypeText()
	{
		switch (sudokuType)
		{
			case SudokuType.Sudoku6x6: return Globals.textManager.GetText("MINI");
			case SudokuType.Wordoku: return Globals.textManager.GetText("WORDOKU");
			case SudokuType.Killer: return Globals.textManager.GetText("KILLER");
			default: return Globals.textManager.GetText("CLASSIC");
		}
	}

	public string GetDifficultyText()
	{
		switch (difficulty)
		{
			case Difficulty.Easier: return Globals.textManager.GetText("DIFF EASIER");
			case Difficulty.Medium: return Globals.textManager.GetText("DIFF MEDIUM");
			case Difficulty.Harder: return Globals.textManager.GetText("DIFF HARDER");
			case Difficulty.Hardest: return Globals.textManager.GetText("DIFF HARDEST");
			default: return Globals.textManager.GetText("DIFF EASIEST");
		}
	}
}
