/*
 * Plays the Mini, Wordoku and Killer modes and checks what they show. This covers the six number
 * buttons, the Wordoku word revealed and named in the win, Killer's remaining sums, the wrong-sums
 * message and the cage combinations window. Play.Start with a mode button takes five commands, so
 * a test's own steps begin at 5, or at 8 after a settings toggle.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class ModesTests
{
	[Fact]
	public void MiniIsPlayedWithSixNumbersToTheWin()
	{
		Puzzle p = Puzzle.Classic("1_6_VE", 0, 6);
		string[] s = Play.Steps(Play.Run(Play.Start("ButtonMini") + "show\n" + p.FillCommands() + "wait 2\nshow"));
		Assert.Contains("buttons: Button1 Button2 Button3 Button4 Button5 Button6 ButtonX", s[5]);
		Assert.Contains("Puzzle 1 solved!", s[^1]);
		Assert.Equal(6, Play.Board(s[^1]).Length);
	}

	[Fact]
	public void WordokuShowsLettersRevealsItsWordAndWinsWithTheWord()
	{
		Puzzle p = Puzzle.Wordoku("1_w9_VE", 0);
		string word = p.Word.ToUpper();
		// The word reveal counts as a hint. The fill leaves out the diagonal, which the reveal
		// already filled, since a tap with the same number would clear it.
		string[] s = Play.Steps(Play.Run(Play.Start("ButtonWordoku") + "press MenuGameplay ButtonMenu\npress MenuGameplay ButtonShowWordokuWord\nshow\n"
			+ "press MessageBoxBehaviour ButtonConfirm\nshow\n" + p.FillCommands((x, y) => x == y) + "wait 2\nshow"));
		Assert.Contains("message: Using a hint", s[7]);
		string[] board = Play.Board(s[9]);
		Assert.Equal(word, new string(Enumerable.Range(0, 9).Select(i => board[i][i]).ToArray()));
		Assert.Contains("Word: \"" + word + "\" - Time: ", s[^1]);
		Assert.Contains("[Star] | [Star Off]", s[^1]);
	}

	[Fact]
	public void KillerWinsWhenEveryCageAddsUpAndShowsRemainingSums()
	{
		Puzzle p = Puzzle.Killer("1_k9_VE", 0);
		List<(int x, int y)> cage = p.Cage(0, 0);
		int sum = p.Sums[0, 0];
		// After the first cell gets its answer, every other cage cell gets a 9. A restart then
		// clears the board before the real fill.
		string[] s = Play.Steps(Play.Run("press MenuMain ButtonSettings\ntoggle MenuSettings toggleRemainingSum\nkey Escape\n" + Play.Start("ButtonKiller")
			+ "press MenuGameplay Button" + p.Solution[0, 0] + "\n" + p.Tap(0, 0) + "\nshow\n"
			+ string.Concat(cage.Skip(1).Select(c => "press MenuGameplay Button9\n" + p.Tap(c.x, c.y) + "\n")) + "show\n"
			+ "press MenuGameplay ButtonMenu\npress MenuGameplay ButtonRestart\npress MessageBoxBehaviour ButtonConfirm\n" + p.FillCommands() + "wait 2\nshow"));
		int afterFirst = s.ToList().FindIndex(x => x.StartsWith("show"));
		Assert.Contains("sums: r1c1 " + (sum - p.Solution[0, 0]) + ",", s[afterFirst]);
		// For example, a 3-cell cage summing to 15 with 6 in its first cell gives 15 - 6 - 18 =
		// -9, which is printed with (red).
		int remaining = sum - p.Solution[0, 0] - 9 * (cage.Count - 1);
		Assert.Contains("sums: r1c1 " + remaining + (remaining < 0 ? " (red)" : "") + ",", s[afterFirst + 1 + 2 * (cage.Count - 1)]);
		Assert.Contains("Puzzle 1 solved!", s[^1]);
	}

	[Fact]
	public void AFullKillerBoardWithWrongSumsSaysSo()
	{
		Puzzle p = Puzzle.Killer("1_k9_VE", 0);
		// The solution with 1 and 2 swapped is a valid sudoku whose cage sums are wrong.
		foreach ((int x, int y) in Enumerable.Range(0, 81).Select(i => (i % 9, i / 9)))
			p.Solution[x, y] = p.Solution[x, y] == 1 ? 2 : p.Solution[x, y] == 2 ? 1 : p.Solution[x, y];
		// FillCommands now enters the swapped digits, because Solution was changed in place.
		string output = Play.Run(Play.Start("ButtonKiller") + p.FillCommands() + "show");
		Assert.Contains("message: All cells are filled, but some cage sums", output);
		Assert.DoesNotContain("solved!", output);
	}

	[Fact]
	public void ALongPressOpensTheCombinationsWindowWhichUpdatesMovesAndCloses()
	{
		Puzzle p = Puzzle.Killer("1_k9_VE", 0);
		List<(int x, int y)> cage = p.Cage(0, 0);
		int v = p.Solution[0, 0];
		List<int[]> combinations = Combinations(cage.Count, p.Sums[0, 0], 1).ToList();
		// The point 36 924 lies in the top-left cell, whose centre Tap puts at 35 924; a long
		// press there opens the window for that cage.
		string[] s = Play.Steps(Play.Run(Play.Start("ButtonKiller") + "longpress 36 924\nshow\npress MenuGameplay Button" + v + "\n" + p.Tap(0, 0)
			+ "\nshow\ndrag 300 460 300 100\nshow\npress CombinationWindowBehavior ButtonCloseCombinationWindow\nshow"));
		string all = string.Join(" / ", combinations.Select(c => string.Join(",", c))) + " / ";
		Assert.Contains("\n" + all + "\n1 | 2 | 3", s[6]);
		// Once v is on the board, the combinations without v are wrapped in the colour codes.
		string greyed = string.Join(" / ", combinations.Select(c => c.Contains(v) ? string.Join(",", c) : "^c777F" + string.Join(",", c) + "^cFFFF")) + " / ";
		Assert.Contains("\n" + greyed + "\n1 | 2 | 3", s[9]);
		// After the drag, the window's text must come below the line of number buttons.
		Assert.True(s[11].IndexOf("\n" + greyed + "\n") > s[11].IndexOf("1 | 2 | 3 | 4 | 5 | 6 | 7 | 8 | 9"));
		Assert.DoesNotContain(greyed, s[13]);
		Assert.DoesNotContain("ButtonCloseCombinationWindow", s[13]);
	}

	/// <summary>
	/// Yields count strictly increasing digits from from to 9 that add up to sum; count 2 with sum
	/// 5 gives 1,4 and then 2,3. A branch that overshoots is dropped only at count 0, where a sum
	/// other than 0 yields nothing.
	/// </summary>
	static IEnumerable<int[]> Combinations(int count, int sum, int from)
	{
		if (count == 0)
		{
			if (sum == 0) yield return new int[0];
			yield break;
		}
		for (int d = from; d <= 9; d++)
			foreach (int[] rest in Combinations(count - 1, sum - d, d + 1))
				yield return new[] { d }.Concat(rest).ToArray();
	}
}
