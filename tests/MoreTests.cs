/*
 * Checks the help screens, the quick help of a mode's first game, the goals after a win, and the
 * rating prompt and promotions driven by a feed in a server folder. It also checks the advert
 * fallbacks and the reminders logged on standard error. Several runs share one data folder, so
 * saved counts and answers carry over between them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class MoreTests
{
	// Wins levels from-(from+count-1) of a classic file, one after the other.
	static string Wins(string file, int from, int count)
	{
		// Every level except the last ends with Next level, so Wins(f, 5, 1) plays level 5 only
		// and leaves its win window open.
		return string.Concat(Enumerable.Range(from, count).Select(r => Puzzle.Classic(file, r).FillCommands() + "wait 3\n"
			+ (r < from + count - 1 ? "press MenuGameplay ButtonWonNextLevel\n" : "")));
	}

	[Fact]
	public void TheHelpScreensOpenAndReturn()
	{
		// Escape from How to play and from Connect, and Back from Credits, each return to the help
		// menu.
		string[] s = Play.Steps(Play.Run("press MenuMain ButtonHelp\npress MenuHelpSelectMode ButtonHowToPlay\nshow\nkey Escape\n"
			+ "press MenuHelpSelectMode ButtonCredits\nshow\npress MenuCredits ButtonBack\npress MenuHelpSelectMode ButtonConnect\nshow\nkey Escape\nshow"));
		Assert.Contains("screen: HelpGameplay", s[2]);
		Assert.Contains("Fill the grid so that every row", s[2]);
		Assert.Contains("screen: Credits", s[5]);
		Assert.Contains("2.1.7", s[5]);
		Assert.Contains("screen: Connect\nBack\nEnjoying the game?", s[8]);
		Assert.Contains("screen: HelpSelectMode", s[10]);
	}

	[Fact]
	public void TheQuickHelpOfAModesFirstGameOpensItsSectionAndReturnsToTheGame()
	{
		// Confirm on the first-Wordoku message opens only the Wordoku section of the help. Escape
		// then goes straight back to the game with no message left.
		string[] s = Play.Steps(Play.Run("press MenuMain ButtonPlay\npress MenuSelectMode ButtonComboGameMode\npress MenuSelectMode ButtonWordoku\n"
			+ "press MenuSelectMode ButtonStartGame\nshow\npress MessageBoxBehaviour ButtonConfirm\nshow\nkey Escape\nshow"));
		Assert.Contains("message: This is your first Wordoku", s[4]);
		Assert.Contains("screen: HelpGameplay", s[6]);
		Assert.Contains("The diagonal", s[6]);
		Assert.DoesNotContain("Fill the grid", s[6]);
		Assert.Contains("screen: Gameplay", s[8]);
		Assert.DoesNotContain("message:", s[8]);
	}

	[Fact]
	public void AWinAdvancesTheGoalsShowsABannerAndAddsTheReward()
	{
		// s[^5] is the show right after the win, where the banner naming the goal is expected.
		string[] s = Play.Steps(Play.Run(Play.Start() + Puzzle.Classic("1_9_VE", 0).FillCommands() + "show\nwait 6\n"
			+ "press MenuGameplay ButtonMenu\npress MenuGameplay ButtonGoals\nshow"));
		Assert.Contains("\nSolve a puzzle\n", s[^5]);
		Assert.Contains("Solve a puzzle | 1 | [Obtained]", s[^1]);
		Assert.Contains("Solve 3 classic puzzles | 2 | 1/3", s[^1]);
		// 2 stars, and the rewards of the two goals reached: a first win (1) and a classic under 4 minutes (5)
		Assert.Contains("Collect 25 stars | 2 | " + (2 + 1 + 5) + "/25", s[^1]);
	}

	[Fact]
	public void TheRatePromptAndTheFeedsPromotionFollowTheOnlineOptionsAndTheAnswers()
	{
		string server = Play.NewDataFolder(), data = Play.NewDataFolder(), feed = Path.Combine(server, "android_feed.txt");
		string promo = "[interstitial]\npromo1\nhttp://promo.example/game\nhttp://promo.example/img/promo1.png\nA new puzzle game is out!\n";
		// The feed asks for the rating prompt and offers one interstitial and one banner, each
		// with its image served from the same folder.
		File.WriteAllText(feed, "feed\n[options]\nshowrating=1;code=abc123;\n" + promo
			+ "[banner]\nbanner1\nhttp://promo.example/app\nhttp://promo.example/img/banner1.png\n");
		File.WriteAllText(Path.Combine(server, "promo1.png"), "image");
		File.WriteAllText(Path.Combine(server, "banner1.png"), "image");
		// Five wins bring no prompt; the prompt comes with the sixth win, at first[^3], and Maybe
		// later dismisses it.
		string[] first = Play.Steps(Play.Run(Play.Start() + Wins("1_9_VE", 0, 5) + "show\npress MenuGameplay ButtonWonNextLevel\n"
			+ Wins("1_9_VE", 5, 1) + "show\npress MessageBoxBehaviour ButtonRateMaybe\nshow", data, server));
		Assert.DoesNotContain("ButtonRateYes", first.First(x => x.StartsWith("show")));
		Assert.Contains("message buttons: ButtonRateYes (Rate it) | ButtonRateMaybe (Maybe later) | ButtonRateNo (No, thanks)", first[^3]);
		Assert.Contains("Enjoying the game? Please take a moment to rate it.", first[^3]);
		Assert.DoesNotContain("ButtonRateYes", first[^1]);

		// Without the server the saved options hold: Maybe asks again six wins on; No asks no more.
		string[] second = Play.Steps(Play.Run("press MenuMain ButtonPlay\npress MenuSelectMode ButtonComboDifficulty\npress MenuSelectMode ButtonDiffEasier\n"
			+ "press MenuSelectMode ButtonStartGame\n" + Wins("1_9_E", 0, 6) + "show\npress MessageBoxBehaviour ButtonRateNo\n"
			+ "press MenuGameplay ButtonWonNextLevel\n" + Wins("1_9_E", 6, 4) + "show", data));
		// The show just before No, after six more wins on Easier (file 1_9_E), still holds the
		// prompt that Maybe later put off.
		Assert.Contains("ButtonRateYes", second[System.Array.FindIndex(second, x => x.StartsWith("press MessageBoxBehaviour ButtonRateNo")) - 1]);
		Assert.DoesNotContain("ButtonRateYes", second[^1]);
		Assert.Contains("Puzzle 10 solved!", second[^1]);

		// The options' unlock code never reaches the game: the Code button stays hidden.
		string third = Play.Run("press MenuMain ButtonUpgrade\nshow\nkey Escape\n" + Play.Start() + Wins("1_9_VE", 0, 6) + "press MessageBoxBehaviour ButtonRateYes\nresume\nshow", null, server);
		// This run uses a fresh folder with the server. Step 1 is the Upgrade screen, and six wins
		// followed by Rate it then open the store link.
		Assert.DoesNotContain("ButtonCode", Play.Steps(third)[1]);
		Assert.Contains("open url: market://details?id=", third);
		Assert.DoesNotContain("ButtonRateYes", Play.Steps(third)[^1]);

		// More than seven puzzles solved: the feed's sixth read offers its promotion and fetches the
		// banner's image. Maybe later offers it again at the next read (its image now from the
		// cache), Yes opens its link, and a promotion answered Yes or No is not offered again.
		for (int read = 2; read <= 5; read++) Assert.DoesNotContain("Interstitial", Play.Run("show", data, server));
		// Reads 2 to 5 above show nothing, the first read being this test's first run on the same
		// folder and server. This sixth read offers the promotion.
		string[] sixth = Play.Steps(Play.Run("show\npress NorvitiaAdInterstitial ButtonInterstitialMaybeLater\nshow", data, server));
		Assert.Contains("\nA new puzzle game is out!\n", sixth[0]);
		Assert.Contains("ButtonInterstitialYes ButtonInterstitialMaybeLater ButtonInterstitialNo", sixth[0]);
		Assert.DoesNotContain("Interstitial", sixth[2]);
		Assert.True(File.Exists(Path.Combine(data, "banner1.png")));
		// With the image gone from the server, the offer at this read can only use the cached
		// copy.
		File.Delete(Path.Combine(server, "promo1.png"));
		Assert.Contains("open url: http://promo.example/game", Play.Run("press NorvitiaAdInterstitial ButtonInterstitialYes", data, server));
		Assert.DoesNotContain("Interstitial", Play.Run("show", data, server));
		// A new promotion without the options block, answered No, is then not offered again
		// either.
		File.WriteAllText(feed, "feed\n" + promo.Replace("promo1", "promo2"));
		File.WriteAllText(Path.Combine(server, "promo2.png"), "image");
		Assert.Contains("ButtonInterstitialNo", Play.Run("show\npress NorvitiaAdInterstitial ButtonInterstitialNo", data, server));
		Assert.DoesNotContain("Interstitial", Play.Run("show", data, server));
	}

	[Fact]
	public void NoAdvertIsServedTheFallBacksRunAndTheWeeklyRemindersAreSet()
	{
		string data = Play.NewDataFolder();
		// A first run on the same folder comes before the run whose error output is logged.
		Play.Run("show", data);
		StringBuilder log = new StringBuilder();
		DateTime start = DateTime.Now;
		// log gathers standard error, where the host reports the advert requests and the
		// reminders.
		string output = Play.Run("press MenuMain ButtonPlay\nshow", data, null, false, log);
		Assert.Contains("screen: SelectMode", output);
		string ads = log.ToString();
		Assert.Contains("ads: interstitial requested, none served", ads);
		Assert.Contains("ads: chartboost interstitial requested, none served", ads);
		Assert.Contains("ads: applovin interstitial requested, none served", ads);
		Assert.DoesNotContain("Exception", ads);
		// Started before ten or after ten at night, a reminder fires at 11:00 of its day
		bool night = start.Hour < 10 || start.Hour > 22;
		// By day, each delay is an exact whole number of days, so 7 days is 604800 s. At night,
		// some reminder must land within a minute of 11:00 on the start's date plus that many
		// days.
		foreach (int days in new[] { 7, 10, 14 })
			if (night)
				Assert.Contains(Regex.Matches(ads, @"reminder \d+: in (\d+) s: .* / New puzzles are waiting for you").Select(m => start.AddSeconds(long.Parse(m.Groups[1].Value))),
					at => Math.Abs((at - start.Date.AddDays(days).AddHours(11)).TotalSeconds) < 60);
			else
				Assert.Matches(@"reminder \d+: in " + days * 86400 + " s: .* / New puzzles are waiting for you", ads);
	}
}
