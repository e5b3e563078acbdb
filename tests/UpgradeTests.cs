/*
 * Checks the upgrade screen. In a normal run, buying fails, restoring finds nothing, and hidden
 * buttons do not exist. A second test loads the game into a separate collectible context and marks
 * an item as bought first, so the main menu loses its upgrade button and every pack appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

public class UpgradeTests
{
	[Fact]
	public void BuyingFailsRestoringFindsNothingAndNoHiddenMethodUnlocks()
	{
		// Step 0 is the hidden admin press, steps 4 and 7 follow buy and restore, and step 11 is
		// the show after Escape.
		string[] s = Play.Steps(Play.Run("press AdminBehavior UnlockPurchase\npress MenuMain ButtonUpgrade\nshow\npress MenuUpgrade ButtonUpgrade\nshow\n"
			+ "press MessageBoxBehaviour ButtonConfirm\npress MenuUpgrade ButtonRestore\nshow\npress MessageBoxBehaviour ButtonConfirm\npress MenuUpgrade ButtonCode\n"
			+ "key Escape\nshow"));
		Assert.Contains("no such button on the screen: AdminBehavior UnlockPurchase", s[0]);
		Assert.Contains("\nUnlock all extra puzzle packs in every mode and remove the ads, all for $2.95!\n", s[2]);
		Assert.Contains("message: The purchase could not be completed.", s[4]);
		Assert.Contains("message: No previous purchases were found.", s[7]);
		Assert.Contains("no such button on the screen: MenuUpgrade ButtonCode", s[9]);
		Assert.Contains("screen: Main", s[11]);
		Assert.Contains("ButtonUpgrade", s[11]);
	}

	// Runs the game in this process, in its own load context, so that the billing stand-in can be told
	// here, and only here, that the store reports the item bought.
	sealed class GameContext : AssemblyLoadContext
	{
		/// <summary>
		/// The context is collectible, which is what allows the Unload call in the test.
		/// </summary>
		public GameContext() : base(true) { }
		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			// Any other assembly returns null and so resolves in the default context. Only these
			// three get fresh copies, with their own static state.
			return name.Name == "Host" || name.Name == "Game" || name.Name == "Stubs" ? LoadFromAssemblyPath(path) : null;
		}
	}

	[Fact]
	public void ABoughtGameHidesTheUpgradeButtonAndShowsEveryPack()
	{
		GameContext context = new GameContext();
		Assembly stubs = context.LoadFromAssemblyName(new AssemblyName("Stubs"));
		// This reaches a private static dictionary by reflection. It must be filled before Host
		// runs, so the store reports pack1 as bought.
		var purchases = (Dictionary<string, int>)stubs.GetType("Unibiller").GetField("purchases", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		purchases["pack1"] = 1;
		Assembly host = context.LoadFromAssemblyName(new AssemblyName("Host"));
		StringWriter output = new StringWriter();
		// Run takes the arguments, a reader of commands and a writer for output, in place of the
		// console.
		host.GetType("Host.Program").GetMethod("Run").Invoke(null, new object[] { new[] { "--data", Play.NewDataFolder() },
			new StringReader("show\npress MenuMain ButtonPlay\npress MenuSelectMode ButtonSeeAllPuzzles\nshow\nclick PackJ\npress MessageBoxBehaviour ButtonConfirm\n"
				+ "click 0\npress MessageBoxBehaviour ButtonCancel\nshow"), output });
		// The context is unloaded once the output has been captured, and the assertions read only
		// that string.
		context.Unload();
		string[] s = Play.Steps(output.ToString());
		Assert.Contains("screen: Main", s[0]);
		Assert.DoesNotContain("ButtonUpgrade", s[0]);
		// Step 3 is the show after See all puzzles, and it lists the packs.
		Assert.EndsWith("tiles: PackA PackB PackC PackD PackE PackF PackG PackH PackI PackJ PackK PackL PackM PackN PackO PackP PackQ PackR", s[3]);
		// Pack J's first level is the first record of the second set's file.
		Puzzle level = Puzzle.Classic("2_9_VE", 0);
		Assert.Equal(level.Shown(), Play.Board(s[8]));
	}
}
