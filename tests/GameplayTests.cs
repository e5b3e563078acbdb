/*
 * Plays level 1 of the classic Very easy file through scripted taps and checks the show output
 * after each move. It covers number-first and cell-first input, erasing, notes, undo, hints,
 * restart, the timer under the menus, the side screens and the win. Run puts Play.Start's three
 * commands in front, so a test's own commands begin at step 3.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class GameplayTests
{
	static readonly Puzzle P = Puzzle.Classic("1_9_VE", 0);

	static string Cell(string show, int x, int y) { return Play.Board(show)[y].Substring(x, 1); }
	/// <summary>
	/// A show without a line holding only mm:ss gives an empty string, which the hidden-time test
	/// relies on.
	/// </summary>
	static string Time(string show) { return Regex.Match(show, @"\n(\d\d:\d\d)\n").Groups[1].Value; }
	static string[] Run(string commands, string data = null) { return Play.Steps(Play.Run(Play.Start() + commands, data)); }

	[Fact]
	public void NumberFirstPlacesAndClearsAndMarksButGivenCellsRefuse()
	{
		(int x, int y) = P.FirstEmpty();
		int v = P.Solution[x, y];
		(int gx, int gy) = Enumerable.Range(0, 81).Select(i => (i % 9, i / 9)).First(c => P.Givens[c.Item1, c.Item2] != 0 && P.Givens[c.Item1, c.Item2] != v);
		string[] s = Run("press MenuGameplay Button" + v + "\n" + P.Tap(x, y) + "\nshow\n" + P.Tap(x, y) + "\nshow\n" + P.Tap(gx, gy) + "\nshow");
		Assert.Equal(v.ToString(), Cell(s[5], x, y));
		int count = string.Concat(Play.Board(s[5])).Count(c => c == (char)('0' + v));
		// Every cell holding v, the new one included, must carry a v* mark in the output before
		// the "1 | 2" line.
		Assert.Equal(count, Regex.Matches(s[5].Split("\n1 | 2")[0], v + @"\*").Count);
		// Tapping the same cell again while v is still chosen clears it.
		Assert.Equal(".", Cell(s[7], x, y));
		Assert.Equal(P.Givens[gx, gy].ToString(), Cell(s[9], gx, gy));
	}

	[Fact]
	public void CellFirstSelectsACellThenTakesANumber()
	{
		(int x, int y) = P.FirstEmpty();
		// The settings toggle switches to cell-first input, so the tap at step 6 selects the cell
		// and the number at step 8 fills it.
		string[] s = Play.Steps(Play.Run("press MenuMain ButtonSettings\ntoggle MenuSettings toggleInputMethod\nkey Escape\n" + Play.Start()
			+ P.Tap(x, y) + "\nshow\npress MenuGameplay Button" + P.Solution[x, y] + "\nshow"));
		string row = s[7].Split('\n').First(l => l.StartsWith("  ") && l.Contains("|"));
		Assert.Equal(9, row.Count(c => c == '+'));
		Assert.Equal(P.Solution[x, y].ToString(), Cell(s[9], x, y));
	}

	[Fact]
	public void EraseClearsACell()
	{
		(int x, int y) = P.FirstEmpty();
		// ButtonX picks erasing in place of a number, and the next tap empties the cell.
		string[] s = Run("press MenuGameplay Button" + P.Solution[x, y] + "\n" + P.Tap(x, y) + "\npress MenuGameplay ButtonX\n" + P.Tap(x, y) + "\nshow");
		Assert.Equal(".", Cell(s[7], x, y));
	}

	[Fact]
	public void NotesModePutsNumbersInAsNotes()
	{
		(int x, int y) = P.FirstEmpty();
		// In notes mode, two numbers tapped into one cell stay off the board and are listed as
		// notes, with the row and column counted from 1.
		string[] s = Run("press MenuGameplay ButtonNotes\npress MenuGameplay Button1\n" + P.Tap(x, y) + "\npress MenuGameplay Button2\n" + P.Tap(x, y) + "\nshow");
		Assert.Equal(".", Cell(s[8], x, y));
		Assert.Contains("notes: r" + (y + 1) + "c" + (x + 1) + " 1 2\n", s[8]);
	}

	[Fact]
	public void AutoNotesAskFirstThenFillEveryCandidateAndOffClearsThem()
	{
		// Turning auto-notes on asks first, and step 5 still has no notes. After Confirm, step 7
		// must list one notes entry per empty cell, and turning auto-notes off clears them by step
		// 9.
		string[] s = Run("press MenuGameplay ButtonGameplayMenu\ntoggle MenuGameplay toggleAutoNotes\nshow\npress MessageBoxBehaviour ButtonConfirm\nshow\n"
			+ "toggle MenuGameplay toggleAutoNotes\nshow");
		Assert.Contains("message: Turning on auto-notes", s[5]);
		Assert.DoesNotContain("notes:", s[5]);
		int empty = string.Concat(Play.Board(s[7])).Count(c => c == '.');
		Assert.Equal(empty, Regex.Match(s[7], "notes: (.*)").Groups[1].Value.Split(", ").Length);
		Assert.Contains("toggleAutoNotes on", s[7]);
		Assert.DoesNotContain("notes:", s[9]);
	}

	[Fact]
	public void NotesAreFilledOnceAndCleared()
	{
		// Unlike auto-notes, filling the notes once asks nothing, and the list starts at r1c1,
		// which is an empty cell of this level.
		string[] s = Run("press MenuGameplay ButtonGameplayMenu\npress MenuGameplay ButtonFillNotesOnce\nshow\n"
			+ "press MenuGameplay ButtonGameplayMenu\npress MenuGameplay ButtonClearAllNotes\nshow");
		Assert.DoesNotContain("message:", s[5]);
		Assert.Contains("notes: r1c1 ", s[5]);
		Assert.DoesNotContain("notes:", s[8]);
	}

	[Fact]
	public void UndoTakesBackOneMoveAndIsRefusedWithNothingToUndo()
	{
		(int x, int y) = P.FirstEmpty();
		(int x2, int y2) = P.FirstEmpty(1);
		// Undo on a fresh board changes nothing. After two placements, one undo takes back only
		// the second; two more undos leave the givens, the extra one having nothing to undo.
		string[] s = Run("press MenuGameplay ButtonUndo\nshow\npress MenuGameplay Button" + P.Solution[x, y] + "\n" + P.Tap(x, y) + "\npress MenuGameplay Button" + P.Solution[x2, y2] + "\n"
			+ P.Tap(x2, y2) + "\npress MenuGameplay ButtonUndo\nshow\npress MenuGameplay ButtonUndo\npress MenuGameplay ButtonUndo\nshow");
		Assert.Equal(P.Shown(), Play.Board(s[4]));
		Assert.Equal(P.Solution[x, y].ToString(), Cell(s[10], x, y));
		Assert.Equal(".", Cell(s[10], x2, y2));
		Assert.Equal(P.Shown(), Play.Board(s[13]));
	}

	[Fact]
	public void UndoPutsBackTheNotesAMoveRemoved()
	{
		(int x, int y) = P.FirstEmpty();
		int v = P.Solution[x, y];
		// The settings toggle makes a placement change the notes, so step 11 differs from the
		// notes at step 8, and the undo at step 12 must restore them exactly.
		string[] s = Play.Steps(Play.Run("press MenuMain ButtonSettings\ntoggle MenuSettings toggleUpdateNotes\nkey Escape\n" + Play.Start()
			+ "press MenuGameplay ButtonGameplayMenu\npress MenuGameplay ButtonFillNotesOnce\nshow\npress MenuGameplay Button" + v + "\n" + P.Tap(x, y)
			+ "\nshow\npress MenuGameplay ButtonUndo\nshow"));
		string notes = s[8].Split("notes: ")[1].Split('\n')[0];
		Assert.NotEqual(notes, s[11].Split("notes: ")[1].Split('\n')[0]);
		Assert.Equal(notes, s[13].Split("notes: ")[1].Split('\n')[0]);
		Assert.Equal(".", Cell(s[13], x, y));
	}

	[Fact]
	public void AHintAsksRevealsTheTappedCellAndCostsTheSecondStar()
	{
		(int x, int y) = P.FirstEmpty();
		// Get hint asks for confirmation first, then asks for an empty cell. After the tap reveals
		// that cell, the fill skips it, since tapping it again with the same number would clear
		// it. The win then shows the second star off.
		string[] s = Run("press MenuGameplay ButtonGameplayMenu\npress MenuGameplay ButtonGetHint\nshow\npress MessageBoxBehaviour ButtonConfirm\nshow\n"
			+ "press MessageBoxBehaviour ButtonConfirm\nshow\n" + P.Tap(x, y) + "\nshow\n" + P.FillCommands((cx, cy) => cx == x && cy == y) + "wait 3\nshow");
		Assert.Contains("message: Using a hint", s[5]);
		Assert.Contains("message: Tap an empty cell", s[7]);
		Assert.Contains(".?", s[9]);
		Assert.Equal(P.Solution[x, y].ToString(), Cell(s[11], x, y));
		Assert.Contains("[Star] | [Star Off]", s[^1]);
	}

	[Fact]
	public void RestartAsksThenPutsTheGivensBack()
	{
		(int x, int y) = P.FirstEmpty();
		// The restart prompt at step 7 leaves the placed number on the board until Confirm puts
		// back the givens.
		string[] s = Run("press MenuGameplay Button" + P.Solution[x, y] + "\n" + P.Tap(x, y) + "\npress MenuGameplay ButtonMenu\npress MenuGameplay ButtonRestart\nshow\n"
			+ "press MessageBoxBehaviour ButtonConfirm\nshow");
		Assert.Contains("message: Do you want to restart", s[7]);
		Assert.Equal(P.Solution[x, y].ToString(), Cell(s[7], x, y));
		Assert.Equal(P.Shown(), Play.Board(s[9]));
	}

	[Fact]
	public void TheMenusStopTheTimerAndRefuseTapsOnTheBoard()
	{
		(int x, int y) = P.FirstEmpty();
		// Each menu is opened with a number chosen. A tap under a menu must not place that number
		// or move the clock past the two seconds read at step 4; after the menus close, the time
		// must grow.
		string[] s = Run("wait 2\nshow\npress MenuGameplay Button" + P.Solution[x, y] + "\npress MenuGameplay ButtonMenu\nwait 3\n" + P.Tap(x, y) + "\nshow\n"
			+ "press MenuGameplay ButtonCloseIngamePopupMenu\npress MenuGameplay ButtonGameplayMenu\nwait 3\n" + P.Tap(x, y) + "\nshow\n"
			+ "press MenuGameplay ButtonCloseIngameGameplayMenu\nwait 2\nshow");
		string before = Time(s[4]);
		Assert.Equal("00:02", before);
		Assert.Equal(".", Cell(s[9], x, y));
		Assert.Contains("Puzzle # 1 (Very easy)", s[9]);
		Assert.Equal(before, Time(s[9]));
		Assert.Equal(".", Cell(s[14], x, y));
		Assert.Equal(before, Time(s[14]));
		// An ordinal compare works because the times are zero-padded mm:ss, so 00:04 sorts after
		// 00:02.
		Assert.True(string.CompareOrdinal(Time(s[17]), before) > 0);
	}

	[Fact]
	public void SettingsGoalsAndHelpFromTheGameComeBackToTheSamePuzzle()
	{
		(int x, int y) = P.FirstEmpty();
		string v = P.Solution[x, y].ToString();
		// Settings, Goals and Help each open from the in-game menu, and Escape must bring back the
		// board with the placed number.
		string[] s = Run("press MenuGameplay Button" + v + "\n" + P.Tap(x, y) + "\npress MenuGameplay ButtonMenu\npress MenuGameplay ButtonSettings\nshow\nkey Escape\nshow\n"
			+ "press MenuGameplay ButtonMenu\npress MenuGameplay ButtonGoals\nshow\nkey Escape\nshow\n"
			+ "press MenuGameplay ButtonMenu\npress MenuGameplay ButtonHelpFromMenu\nshow\nkey Escape\nshow\n"
			+ "press MenuGameplay ButtonMenu\npress MenuGameplay ButtonBackToMenu\nshow");
		Assert.Contains("screen: Settings", s[7]);
		Assert.Equal(v, Cell(s[9], x, y));
		Assert.Contains("screen: Goals", s[12]);
		Assert.Equal(v, Cell(s[14], x, y));
		Assert.Contains("screen: HelpGameplay", s[17]);
		Assert.Equal(v, Cell(s[19], x, y));
		Assert.Contains("screen: Main", s[22]);
	}

	[Fact]
	public void TheTimeIsHiddenWhenTheShowTimeOptionIsOff()
	{
		// The first run turns Show time off before starting. The second run, on a fresh folder,
		// keeps the default and shows 00:02.
		string[] s = Play.Steps(Play.Run("press MenuMain ButtonSettings\ntoggle MenuSettings toggleShowTime\nkey Escape\n" + Play.Start() + "wait 2\nshow"));
		Assert.Equal(string.Empty, Time(s[^1]));
		Assert.Equal("00:02", Time(Run("wait 2\nshow")[^1]));
	}

	[Fact]
	public void TheLastRightNumberWinsAndTheWinWindowLeadsOn()
	{
		string data = Play.NewDataFolder();
		// Steps are found by their content because FillCommands varies in length. won is the first
		// show containing solved!, won+2 is the board after Replay, and next+7 is the pack list
		// after the second win.
		string[] s = Run(P.FillCommands() + "wait 2\nshow\npress MenuGameplay ButtonWonReplayLevel\nshow\n" + P.FillCommands() + "wait 2\n"
			+ "press MenuGameplay ButtonWonNextLevel\nshow\npress MenuGameplay ButtonMenu\npress MenuGameplay ButtonBackToMenu\npress MenuMain ButtonPlay\n"
			+ "press MenuSelectMode ButtonSeeAllPuzzles\nclick PackA\nshow\npress MessageBoxBehaviour ButtonConfirm\npress MenuSelectLevel ButtonBack\n"
			+ "key Escape\nkey Escape\nshow", data);
		int won = s.ToList().FindIndex(step => step.StartsWith("show") && step.Contains("solved!"));
		Assert.Matches(@"Puzzle 1 solved! / 'Very easy'\nTime: \d\d:\d\d\n\[Star\] \| \[Star\]", s[won]);
		Assert.Equal(P.Shown(), Play.Board(s[won + 2]));
		Puzzle level2 = Puzzle.Classic("1_9_VE", 1);
		int next = s.ToList().FindIndex(step => step.StartsWith("press MenuGameplay ButtonWonNextLevel"));
		Assert.Equal(level2.Shown(), Play.Board(s[next + 1]));
		// Level 1 now shows a time and two lit small stars, while level 2 still shows none.
		Assert.Matches(@"\n1 \| \d\d:\d\d \| \[Star Small\] \| \[Star Small\]\n2 \| --:--", s[next + 7]);
		Assert.Contains("screen: Main", s[^1]);
	}
}
