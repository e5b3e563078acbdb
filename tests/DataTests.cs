using Xunit;

public class DataTests
{
	/// <summary>From the main menu through the pack tile of pack I and a level tile into that level,
	/// declining the quick help.</summary>
	static string PackI(string modeButton, int level)
	{
		return Play.Run("press MenuMain ButtonPlay\npress MenuSelectMode ButtonComboGameMode\npress MenuSelectMode " + modeButton + "\n"
			+ "press MenuSelectMode ButtonSeeAllPuzzles\nclick PackI\npress MessageBoxBehaviour ButtonConfirm\nclick " + level + "\n"
			+ "press MessageBoxBehaviour ButtonCancel\nshow");
	}

	[Fact]
	public void ALevelOfTheLastFreePackOfEachModeLoadsWithItsGivens()
	{
		Assert.Equal(Puzzle.Classic("1_9_VE", 809).Shown(), Play.Board(PackI("ButtonClassic", 9)));
		Assert.Equal(Puzzle.Classic("1_6_VE", 800, 6).Shown(), Play.Board(PackI("ButtonMini", 0)));
		Assert.Equal(Puzzle.Wordoku("1_w9_VE", 804).Shown(), Play.Board(PackI("ButtonWordoku", 4)));
		Puzzle killer = Puzzle.Killer("1_k9_VE", 802);
		string shown = PackI("ButtonKiller", 2);
		Assert.Equal(killer.Shown(), Play.Board(shown));
		Assert.Contains(killer.SumsShown(), shown);
	}
}
