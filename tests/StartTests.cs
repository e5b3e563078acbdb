/*
 * Checks that the game opens on the main menu and that Escape from a screen leads back there.
 * Escape on the main menu ends the game, and a later show prints no screen.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void StartsToTheMainMenuAndQuitsOnBack()
	{
		string output = Play.Run("show\nkey Escape\nshow");
		Assert.Contains("screen: Main", output);
		Assert.Contains("Play\nHelp\nSettings\nUpgrade\n", output);
		Assert.Contains("buttons: ButtonPlay", output);
		Assert.Contains("the game has ended", output);
		Assert.DoesNotContain("> show\nscreen: Main\n" + "", output.Substring(output.IndexOf("> key Escape")));
	}

	[Fact]
	public void BackFromAScreenReturnsToTheMainMenu()
	{
		string output = Play.Run("press MenuMain ButtonPlay\nshow\nkey Escape\nshow");
		string[] parts = output.Split("> show");
		Assert.Contains("screen: SelectMode", parts[1]);
		Assert.Contains("screen: Main", parts[2]);
	}
}
