// The start: plays the engine's part for the game's scripts, and no more. It sets the screen, the
// frame step and the data folder, loads "Scene Load" (whose script loads "Scene Main"), runs the
// frames and reads the player's commands, one a line, from standard input (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Norvitia;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Drives the game from text: each input line becomes one command that feeds the engine
	/// simulated taps, key releases or gestures, or calls a button, toggle or scroll area directly,
	/// and then runs frames until the screen has settled.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The most seconds of engine time Settle keeps stepping while the engine reports Busy. For
		/// example, if Settle starts its wait at Time 10, it stops by Time 15 even if something is
		/// still running.
		/// </summary>
		const float SettleLimit = 5f;

		public static int Main(string[] args)
		{
			return Run(args, Console.In, Console.Out);
		}

		/// <summary>
		/// Takes the reader and writer as parameters, so any TextReader can supply the commands;
		/// Main passes the console. It returns 2 on a bad argument list and 0 otherwise.
		/// </summary>
		public static int Run(string[] args, TextReader input, TextWriter output)
		{
			// With the invariant culture, numbers are parsed and written with '.' whatever the
			// machine's locale is. This covers the game's scripts and Show's output as well as the
			// explicit parses below.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			string data = "data", server = null;
			// Each flag needs a value after it. A flag given as the last argument, or any other
			// word, prints the usage and returns 2 before anything is created. A repeated flag
			// keeps its last value.
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
				else if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
				else
				{
					output.WriteLine("usage: Host [--data DIR] [--server DIR]");
					return 2;
				}
			}
			// The folder is created before its full path becomes persistentDataPath, so scripts
			// find it there. A relative DIR is resolved against the current directory.
			Directory.CreateDirectory(data);
			Application.persistentDataPath = Path.GetFullPath(data);
			Engine.ServerFolder = server == null ? null : Path.GetFullPath(server);
			// Registered before the first LoadScene below, so the loader scene can be built from
			// Scenes.Build.
			Engine.SceneBuilder = Scenes.Build;

			Engine.LoadScene(Globals.SCENE_LOADER);
			// Lets startup finish before the first command is read.
			Settle();
			string line;
			// The loop ends on "quit", at the end of input, or when a script asks to quit.
			// Engine.Quit below runs in all three cases.
			while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				// Blank lines and lines starting with '#' are skipped without being echoed.
				if (line.Length == 0 || line.StartsWith("#")) continue;
				output.WriteLine("> " + line);
				if (line == "quit") break;
				// Any exception a command throws, such as Need's usage error or a FormatException
				// from a number, is printed and the loop goes on.
				try { Command(line, output); }
				catch (Exception e) { output.WriteLine("error: " + e.Message); }
				output.Flush();
			}
			Engine.Quit();
			output.WriteLine("the game has ended");
			output.Flush();
			return 0;
		}

		#region Frames
		/// <summary>
		/// Stops early once a quit is requested, so no frames run after that.
		/// </summary>
		static void Frames(int count)
		{
			for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Step();
		}

		// Runs frames until what the player waits for is over: tweens, transitions, short waits.
		static void Settle()
		{
			// Two frames always run before Busy is first checked.
			Frames(2);
			float until = Engine.Time + SettleLimit;
			while (Engine.Busy && Engine.Time < until && !Engine.QuitRequested) Engine.Step();
		}
		#endregion

		#region Commands
		static void Command(string line, TextWriter output)
		{
			// A null separator splits on whitespace. The trimmed line is never empty here, so
			// words[0] always exists.
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string verb = words[0];
			// Everything after the verb, with its inner spacing kept. This is how "click" matches
			// names with spaces and how "type" passes free text.
			string rest = line.Substring(verb.Length).Trim();
			switch (verb)
			{
				case "press":
					Need(words, 3, "press COMPONENT METHOD");
					// Matches the click method name and a component type on the button's target.
					// Buttons() lists message-box buttons first, so those win when several buttons
					// match.
					tk2dUIItem button = Buttons().FirstOrDefault(b => b.SendMessageOnClickMethodName == words[2] && HasComponent(b.sendMessageTarget, words[1]));
					if (button == null) { output.WriteLine("no such button on the screen: " + words[1] + " " + words[2]); return; }
					button.Press();
					break;
				case "click":
					Need(words, 2, "click NAME");
					// Matches the whole object name. For example, "click Main Menu" finds an
					// object named "Main Menu", and the first one in Buttons() order wins.
					tk2dUIItem item = Buttons().FirstOrDefault(b => b.name == rest);
					if (item == null) { output.WriteLine("nothing named " + rest + " on the screen"); return; }
					item.Press();
					break;
				case "toggle":
					Need(words, 3, "toggle COMPONENT FIELD");
					// Reads the public field named words[2] on every component whose short type
					// name is words[1]. A missing field, or a value that is not a toggle, yields
					// null and is passed over.
					tk2dUIToggleButton toggle = Engine.FindAll<MonoBehaviour>().Where(c => c.GetType().Name == words[1])
						.Select(c => c.GetType().GetField(words[2])?.GetValue(c) as tk2dUIToggleButton)
						.FirstOrDefault(t => t != null && Visible(t.transform));
					if (toggle == null) { output.WriteLine("no such toggle on the screen: " + words[1] + " " + words[2]); return; }
					toggle.Toggle();
					break;
				case "tap":
					Need(words, 3, "tap X Y");
					// A tap is the pointer held for exactly one frame and then released. The
					// Settle that runs after the switch does the rest.
					Engine.MousePosition = Point(words[1], words[2]);
					Engine.MouseHeld = true;
					Frames(1);
					Engine.MouseHeld = false;
					break;
				case "longpress":
					Need(words, 3, "longpress X Y");
					Engine.MousePosition = Point(words[1], words[2]);
					Engine.MouseHeld = true;
					// Holds the pointer for 20 frames, then sends an Ended long-press at that
					// point to the game behaviour before releasing.
					Frames(20);
					Gesture(new LongPressGesture { Position = Engine.MousePosition, State = GestureRecognitionState.Ended }, "OnLongPress");
					Frames(1);
					Engine.MouseHeld = false;
					break;
				case "drag":
					// Sends Started at the first point, InProgress at the second with DeltaMove
					// set to the difference, then Ended. For example, a drag from (0,0) to
					// (30,-10) gives a DeltaMove of (30,-10,0).
					Need(words, 5, "drag X1 Y1 X2 Y2");
					Vector3 from = Point(words[1], words[2]), to = Point(words[3], words[4]);
					Engine.MousePosition = from;
					Engine.MouseHeld = true;
					Gesture(new DragGesture { Position = from, State = GestureRecognitionState.Started }, "OnDrag");
					Frames(1);
					Engine.MousePosition = to;
					Gesture(new DragGesture { Position = to, State = GestureRecognitionState.InProgress, DeltaMove = to - from }, "OnDrag");
					Frames(1);
					Gesture(new DragGesture { Position = to, State = GestureRecognitionState.Ended }, "OnDrag");
					Engine.MouseHeld = false;
					break;
				case "scroll":
					Need(words, 2, "scroll VALUE");
					// Only the first visible scroll area is set.
					tk2dUIScrollableArea area = Engine.FindAll<tk2dUIScrollableArea>().FirstOrDefault(a => Visible(a.transform));
					if (area == null) { output.WriteLine("nothing scrolls on the screen"); return; }
					area.Value = float.Parse(words[1], CultureInfo.InvariantCulture);
					break;
				case "key":
					Need(words, 2, "key NAME");
					// Key names match without regard to case, and Enum.TryParse also accepts a
					// number. The key goes into KeysUp for one frame.
					if (!Enum.TryParse(words[1], true, out KeyCode key)) { output.WriteLine("unknown key: " + words[1]); return; }
					Engine.KeysUp.Add(key);
					Frames(1);
					break;
				case "type":
					// "type" with no text passes null. Finish returns false when no keyboard is
					// open.
					if (!TouchScreenKeyboard.Finish(words.Length > 1 ? rest : null)) { output.WriteLine("no keyboard is open"); return; }
					break;
				case "wait":
					Need(words, 2, "wait SECONDS");
					// Frames = ceil(seconds / FrameStep). For example, 0.6 seconds with a step of
					// 0.25 gives ceil(2.4) = 3 frames.
					Frames((int)Math.Ceiling(float.Parse(words[1], CultureInfo.InvariantCulture) / Engine.FrameStep));
					break;
				case "show":
					// Returns early, so "show" neither runs frames nor settles.
					Show.Print(output);
					return;
				case "pause":
					Engine.Pause(true);
					break;
				case "resume":
					Engine.Pause(false);
					break;
				default:
					output.WriteLine("unknown command: " + verb + " (press, click, toggle, tap, longpress, drag, scroll, key, type, wait, show, pause, resume, quit)");
					return;
			}
			// Only commands that got this far settle. The "not found" and "unknown" cases return
			// before reaching this line.
			Settle();
		}

		/// <summary>
		/// The count includes the verb, so "press" needs 3 words.
		/// </summary>
		static void Need(string[] words, int count, string usage)
		{
			if (words.Length < count) throw new ArgumentException("usage: " + usage);
		}

		static Vector3 Point(string x, string y)
		{
			return new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0);
		}

		// The buttons a finger can reach: active and not scaled away. Open message boxes come first.
		internal static IEnumerable<tk2dUIItem> Buttons()
		{
			return Engine.FindAll<tk2dUIItem>().Where(b => Visible(b.transform))
				.OrderBy(b => b.GetComponentInParentOf<MessageBoxBehaviour>() == null ? 1 : 0);
		}

		/// <summary>
		/// A transform counts as visible when it is active, has not been scaled to almost nothing
		/// on x or y, lies within 1000 units of the centre (so objects parked at 5000,5000 are
		/// hidden), and sits inside its scroll window if it has one.
		/// </summary>
		internal static bool Visible(Transform t)
		{
			Vector3 scale = t.lossyScale, p = t.position;
			return t.gameObject.activeInHierarchy && Math.Abs(scale.x) > 1e-3f && Math.Abs(scale.y) > 1e-3f && Math.Abs(p.x) < 1000 && Math.Abs(p.y) < 1000
				&& InScrollWindow(t);
		}

		// A scroll area's content shows in its visible area alone, from the area's top down.
		static bool InScrollWindow(Transform t)
		{
			for (Transform c = t; c.parent != null; c = c.parent)
			{
				tk2dUIScrollableArea area = c.parent.GetComponent<tk2dUIScrollableArea>();
				if (area == null || area.contentContainer != c.gameObject) continue;
				float top = area.transform.position.y, y = t.position.y;
				return y <= top + 0.5f && y >= top - area.VisibleAreaLength - 0.5f;
			}
			return true;
		}

		/// <summary>
		/// Starts at the component's own transform, so a match on its own object counts.
		/// </summary>
		internal static T GetComponentInParentOf<T>(this Component c) where T : Component
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				T found = t.GetComponent<T>();
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>
		/// Inactive children are included, but only components on go itself are kept. They are
		/// matched by short type name.
		/// </summary>
		static bool HasComponent(GameObject go, string typeName)
		{
			return go != null && go.GetComponentsInChildren<MonoBehaviour>(true).Any(c => c.gameObject == go && c.GetType().Name == typeName);
		}

		/// <summary>
		/// When the game object is missing or inactive, the gesture is dropped without output.
		/// </summary>
		static void Gesture(object gesture, string message)
		{
			GameBehavior game = Globals.gameBehavior;
			if (game != null && game.gameObject.activeInHierarchy) game.SendMessage(message, gesture);
		}
		#endregion
	}
}
