using Xunit;

public class DataTests
{
	[Fact]
	public void ALevelOfEachModeLoadsWithItsGivens()
	{
		Assert.Equal(Puzzle.Classic("1_9_VE", 0).Shown(), Play.Board(Play.Run(Play.Start("ButtonClassic") + "show")));
		Assert.Equal(Puzzle.Classic("1_6_VE", 0, 6).Shown(), Play.Board(Play.Run(Play.Start("ButtonMini") + "show")));
		Assert.Equal(Puzzle.Wordoku("1_w9_VE", 0).Shown(), Play.Board(Play.Run(Play.Start("ButtonWordoku") + "show")));
		Puzzle killer = Puzzle.Killer("1_k9_VE", 0);
		string shown = Play.Run(Play.Start("ButtonKiller") + "show");
		Assert.Equal(killer.Shown(), Play.Board(shown));
		Assert.Contains(killer.SumsShown(), shown);
	}
}
