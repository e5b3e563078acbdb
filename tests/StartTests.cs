using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartsToTheMainMenuAndQuitsOnBack()
	{
		string data = Play.NewDataFolder();
		string output = Play.Run("show\nkey Escape\nshow", data);
		Assert.Contains("screen: Main", output);
		Assert.Contains("buttons: ButtonPlay", output);
		Assert.Contains("the game has ended", output);
		Assert.DoesNotContain("> show\nscreen: Main\n" + "", output.Substring(output.IndexOf("> key Escape")));
		Assert.True(File.Exists(Path.Combine(data, "PlayerPrefs.json")));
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
