/*
 * Drives the game through scripted command runs that share one data folder, and checks what a
 * second run finds there. Moves builds a script on the fixed classic puzzle that fills one cell,
 * adds a note in another and waits three seconds. AssertResumed checks for exactly those traces.
 * The runs end by quit, by pause followed by a kill, by a win, and by leaving a killer game.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SaveTests
{
	static readonly Puzzle P = Puzzle.Classic("1_9_VE", 0);

	static string Moves()
	{
		(int x, int y) = P.FirstEmpty();
		(int x2, int y2) = P.FirstEmpty(1);
		// The digit button is pressed before the tap, so the tap enters it. The notes button then
		// switches input so that Button4 makes a note in the second cell. The three-second wait is
		// what the timer check in AssertResumed relies on.
		return "press MenuGameplay Button" + P.Solution[x, y] + "\n" + P.Tap(x, y) + "\npress MenuGameplay ButtonNotes\npress MenuGameplay Button4\n"
			+ P.Tap(x2, y2) + "\nwait 3\n";
	}

	static void AssertResumed(string show)
	{
		(int x, int y) = P.FirstEmpty();
		(int x2, int y2) = P.FirstEmpty(1);
		Assert.Contains("screen: Gameplay", show);
		Assert.Equal(P.Solution[x, y].ToString(), Play.Board(show)[y].Substring(x, 1));
		// Notes are reported 1-based, so x2 = 2, y2 = 0 gives "r1c3 4".
		Assert.Contains("notes: r" + (y2 + 1) + "c" + (x2 + 1) + " 4", show);
		// Ordinal comparison works because the timer is zero-padded mm:ss, so "00:10" sorts after
		// "00:03".
		Assert.True(string.CompareOrdinal(Regex.Match(show, @"\n(\d\d:\d\d)\n").Groups[1].Value, "00:03") >= 0);
	}

	[Fact]
	public void AGameLeftOnQuitIsResumedAtTheNextStart()
	{
		string data = Play.NewDataFolder();
		Play.Run(Play.Start() + Moves() + "quit", data);
		AssertResumed(Play.Run("show", data));
	}

	[Fact]
	public void AGameLeftOnPauseIsResumedEvenIfTheAppIsThenEnded()
	{
		string data = Play.NewDataFolder();
		// Pausing and then killing the process must still leave a resumable save.
		Play.Run(Play.Start() + Moves() + "pause", data, killed: true);
		AssertResumed(Play.Run("show", data));
	}

	[Fact]
	public void AfterAWinThereIsNothingToResumeAndTheResultIsKept()
	{
		string data = Play.NewDataFolder();
		Play.Run(Play.Start() + P.FillCommands() + "wait 2", data);
		// The indexes count the commands in the script, so s[4] is the second show, taken after
		// opening PackA.
		string[] s = Play.Steps(Play.Run("show\npress MenuMain ButtonPlay\npress MenuSelectMode ButtonSeeAllPuzzles\nclick PackA\nshow", data));
		Assert.Contains("screen: Main", s[0]);
		// Row 1 of the pack shows a time and two star images.
		Assert.Matches(@"\n1 \| \d\d:\d\d \| \[Star Small\] \| \[Star Small\]\n", s[4]);
	}

	[Fact]
	public void AGameInProgressIsOfferedAgainWhenItsModeIsStarted()
	{
		string data = Play.NewDataFolder();
		Puzzle killer = Puzzle.Killer("1_k9_VE", 0);
		Play.Run(Play.Start("ButtonKiller") + "press MenuGameplay Button" + killer.Solution[0, 0] + "\n" + killer.Tap(0, 0) + "\nquit", data);
		// s[3] follows the first show, s[5] follows Start with its prompt, and s[7] follows the
		// confirm.
		string[] s = Play.Steps(Play.Run("press MenuGameplay ButtonMenu\npress MenuGameplay ButtonBackToMenu\npress MenuMain ButtonPlay\nshow\n"
			+ "press MenuSelectMode ButtonStartGame\nshow\npress MessageBoxBehaviour ButtonConfirm\nshow", data));
		Assert.Contains("\nKiller\nVery easy\n", s[3]);
		Assert.Contains("message: You have a game in progress: / ^cFF0FPuzzle # 1 (Very easy)", s[5]);
		Assert.Equal(killer.Solution[0, 0].ToString(), Play.Board(s[7])[0].Substring(0, 1));
		Assert.Contains(killer.SumsShown(), s[7]);
	}
}
