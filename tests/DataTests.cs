using System.Linq;
using Xunit;

public class DataTests
{
	const string Start = "press MenuMain ButtonPlay\n";

	static string StartMode(string modeButton)
	{
		return Start + "press MenuSelectMode ButtonComboGameMode\npress MenuSelectMode " + modeButton + "\npress MenuSelectMode ButtonStartGame\npress MessageBoxBehaviour ButtonCancel\nshow\n";
	}

	[Fact]
	public void ALevelOfEachModeLoadsWithItsGivens()
	{
		string[] classic = Play.Board(Play.Run(StartMode("ButtonClassic")));
		Puzzle p9 = Puzzle.Classic("1_9_VE", 0);
		Assert.Equal(Enumerable.Range(0, 9).Select(p9.GivenRow), classic);

		string[] mini = Play.Board(Play.Run(StartMode("ButtonMini")));
		Puzzle p6 = Puzzle.Classic("1_6_VE", 0, 6);
		Assert.Equal(Enumerable.Range(0, 6).Select(p6.GivenRow), mini);

		string[] wordoku = Play.Board(Play.Run(StartMode("ButtonWordoku")));
		Puzzle pw = Puzzle.Wordoku("1_w9_VE", 0);
		char[] letterOf = new char[10];
		for (int j = 0; j < 9; j++) letterOf[pw.Solution[j, j]] = char.ToUpper(pw.Word[j]);
		Assert.Equal(Enumerable.Range(0, 9).Select(y => new string(pw.GivenRow(y).Select(c => c == '.' ? '.' : letterOf[c - '0']).ToArray())), wordoku);

		string killer = Play.Run(StartMode("ButtonKiller"));
		Assert.All(Play.Board(killer), row => Assert.Equal(".........", row));
		Assert.Matches(@"sums: r1c1 \d+, ", killer);
	}

	[Fact]
	public void TheMainMenuShowsItsTextsInEnglish()
	{
		string output = Play.Run("show");
		Assert.Contains("Play\nHelp\nSettings\nUpgrade\n", output);
	}
}
