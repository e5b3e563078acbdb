/*
 * Checks each settings toggle, the colour scheme and the language through scripted runs of the
 * game. Some tests pass a data folder to a second run to show that settings persist. Others show
 * what an option changes during play on the fixed classic puzzle. Cells and rows are found from
 * the puzzle's Givens and Solution grids, indexed [column, row].
 */
using System.Linq;
using Xunit;

public class SettingsTests
{
	static readonly Puzzle P = Puzzle.Classic("1_9_VE", 0);
	/// <summary>
	/// These toggles flip without a prompt. toggleInvalidNumbers asks for confirmation, so the
	/// tests handle it on its own.
	/// </summary>
	static readonly string[] Options = { "toggleCompleteSet", "toggleDoubleNumbers", "toggleShowTime", "toggleRemainingSum", "toggleFillNotesStart",
		"toggleInputMethod", "toggleUpdateNotes", "toggleMarkNumberButton" };

	[Fact]
	public void TheOptionsAndTheColourSchemeAreKeptAcrossRuns()
	{
		string data = Play.NewDataFolder();
		string first = Play.Run("press MenuMain ButtonSettings\nshow\n" + string.Concat(Options.Select(o => "toggle MenuSettings " + o + "\n"))
			+ "toggle MenuSettings toggleInvalidNumbers\npress MessageBoxBehaviour ButtonConfirm\npress MenuSettings ButtonNextColor\nshow\nkey Escape", data);
		// Step 1 is the first show, before any toggle. Step ^2 is the show just before Escape.
		string before = Play.Steps(first)[1].Split("toggles: ")[1].Split('\n')[0];
		string after = Play.Steps(first)[^2].Split("toggles: ")[1].Split('\n')[0];
		foreach (string option in Options.Append("toggleInvalidNumbers"))
			Assert.NotEqual(before.Contains(option + " on"), after.Contains(option + " on"));
		Assert.Contains("\nWhite\n", Play.Steps(first)[^2]);
		string again = Play.Run("press MenuMain ButtonSettings\nshow", data);
		Assert.Contains("toggles: " + after + "\n", again);
		Assert.Contains("\nWhite\n", again);
	}

	[Fact]
	public void InvalidNumbersAskFirstStayOffOnNoAndShowWrongNumbersOnYes()
	{
		(int x, int y) = P.FirstEmpty();
		// This always gives a digit other than the solution: 9 becomes 1, and 5 becomes 6.
		int wrong = P.Solution[x, y] % 9 + 1;
		string[] s = Play.Steps(Play.Run("press MenuMain ButtonSettings\ntoggle MenuSettings toggleInvalidNumbers\nshow\npress MessageBoxBehaviour ButtonCancel\nshow\n"
			+ "toggle MenuSettings toggleInvalidNumbers\npress MessageBoxBehaviour ButtonConfirm\nkey Escape\n" + Play.Start()
			+ "press MenuGameplay Button" + wrong + "\n" + P.Tap(x, y) + "\nshow"));
		// The first show comes while the confirmation is still open, and the toggle has not yet
		// turned on.
		Assert.Contains("message: Showing wrong numbers", s[2]);
		Assert.Contains("toggleInvalidNumbers off", s[2]);
		Assert.Contains("toggleInvalidNumbers off", s[4]);
		Assert.Contains(wrong + "!", s[^1].Split("board:\n")[1].Split('\n')[y + y / 3]);
	}

	[Fact]
	public void DuplicatesAreRedUnlessTheOptionIsOff()
	{
		(int x, int y) = P.FirstEmpty();
		// This is the smallest digit already given in row y, so placing it at (x, y) repeats it in
		// that row.
		int twice = Enumerable.Range(1, 9).First(n => Enumerable.Range(0, 9).Any(c => P.Givens[c, y] == n));
		string place = Play.Start() + "press MenuGameplay Button" + twice + "\n" + P.Tap(x, y) + "\nshow";
		// Both the placed cell and the given cell are marked.
		Assert.Equal(2, Play.Run(place).Split("board:\n")[1].Split('\n')[y + y / 3].Count(c => c == '!'));
		// Only the text between "board:" and the first "1 | 2" is searched.
		Assert.DoesNotContain("!", Play.Run("press MenuMain ButtonSettings\ntoggle MenuSettings toggleDoubleNumbers\nkey Escape\n" + place).Split("board:")[1].Split("1 | 2")[0]);
	}

	[Fact]
	public void NotesFilledAtTheStartAreUpdatedWhenANumberGoesIn()
	{
		(int x, int y) = P.FirstEmpty();
		int v = P.Solution[x, y];
		string[] s = Play.Steps(Play.Run("press MenuMain ButtonSettings\ntoggle MenuSettings toggleFillNotesStart\ntoggle MenuSettings toggleUpdateNotes\nkey Escape\n"
			+ Play.Start() + "show\npress MenuGameplay Button" + v + "\n" + P.Tap(x, y) + "\nshow"));
		// Step 7 is the show straight after the game starts with filled notes, and the empty cell
		// must have notes.
		string notes = s[7].Split("notes: ")[1].Split('\n')[0];
		Assert.Contains("r" + (y + 1) + "c" + (x + 1) + " ", notes);
		string[] afterward = s[10].Split("notes: ")[1].Split('\n')[0].Split(", ");
		foreach (string cell in afterward.Where(n => n.StartsWith("r" + (y + 1) + "c")))
			Assert.DoesNotContain(" " + v, cell.Substring(cell.IndexOf(' ')));
		Assert.True(afterward.Length < notes.Split(", ").Length);
	}

	[Fact]
	public void ACompleteNumberTurnsItsButtonGreenWhenMarked()
	{
		// This picks the digit with the most givens. Ties go to the lower digit because the
		// ordering is stable.
		int n = Enumerable.Range(1, 9).OrderByDescending(k => Enumerable.Range(0, 81).Count(i => P.Givens[i % 9, i / 9] == k)).First();
		// Index i maps to column i % 9 and row i / 9, so i = 10 is cell (1, 1). Tapping every
		// empty cell whose solution is n completes that digit.
		string fill = string.Concat(Enumerable.Range(0, 81).Where(i => P.Givens[i % 9, i / 9] == 0 && P.Solution[i % 9, i / 9] == n).Select(i => P.Tap(i % 9, i / 9) + "\n"));
		// The button is pressed again after the fills, and this is what marks the complete digit.
		string play = Play.Start() + "press MenuGameplay Button" + n + "\n" + fill + "press MenuGameplay Button" + n + "\nshow";
		Assert.Contains("Button" + n + "(green)", Play.Run(play));
		Assert.DoesNotContain("(green)", Play.Run("press MenuMain ButtonSettings\ntoggle MenuSettings toggleMarkNumberButton\nkey Escape\n" + play));
	}

	[Fact]
	public void TheLanguageAsksOnceThenChangesEveryTextAndIsKept()
	{
		string data = Play.NewDataFolder();
		// Next then Prev returns to the same language without a second prompt, which s[7] checks.
		string[] s = Play.Steps(Play.Run("press MenuMain ButtonSettings\npress MenuSettings ButtonNextLanguage\nshow\npress MessageBoxBehaviour ButtonConfirm\nshow\n"
			+ "press MenuSettings ButtonNextLanguage\npress MenuSettings ButtonPrevLanguage\nshow\nkey Escape\nshow", data));
		Assert.Contains("message: Do you want to change the language?", s[2]);
		Assert.Contains("[flag-norwegian] | Norsk", s[4]);
		Assert.Contains("Vis tid", s[4]);
		Assert.DoesNotContain("message:", s[7]);
		Assert.Contains("[flag-norwegian] | Norsk", s[7]);
		Assert.Contains("screen: Main\nSpill\n", s[9]);
		// A fresh run on the same folder still starts in the chosen language.
		Assert.Contains("screen: Main\nSpill\n", Play.Run("show", data));
	}
}
