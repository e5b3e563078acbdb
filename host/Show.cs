// Prints what the screen shows: the current screen, an open message box, the board of a puzzle,
// and the active text meshes and named sprites laid out by their position, top to bottom.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Norvitia;
using PathologicalGames;
using UnityEngine;

namespace Host
{
	public static class Show
	{
		/// <summary>
		/// Output order matters: message boxes and the puzzle board are printed first and their
		/// roots are added to printed, so that the general scans below skip anything under them.
		/// Without this, every element of a message box or the board would also appear as a loose
		/// text, sprite or button.
		/// </summary>
		public static void Print(TextWriter output)
		{
			MenuAdminBehavior menus = Globals.menuAdminBehavior;
			output.WriteLine("screen: " + (menus == null ? "loading" : menus.currentMenu.ToString()));
			HashSet<Transform> printed = new HashSet<Transform>();

			foreach (MessageBoxBehaviour box in Engine.FindAll<MessageBoxBehaviour>().Where(b => b.isActive))
			{
				// Text meshes under a tk2dUIItem are button labels, so they are left out here;
				// they appear with their buttons on the next line through Label.
				IEnumerable<tk2dTextMesh> texts = box.transMessageBox.GetComponentsInChildren<tk2dTextMesh>().Where(t => t.GetComponentInParentOf<tk2dUIItem>() == null);
				output.WriteLine("message: " + string.Join(" / ", texts.Select(t => Flat(t.text)).Where(t => t.Length > 0)));
				// Each button of the box except the black backdrop prints as its click method plus
				// its label, for example "OnOk (OK)".
				output.WriteLine("message buttons: " + string.Join(" | ", Program.Buttons().Where(b => b.transform.IsChildOf(box.transMessageBox) && b.transform != box.transBlackBack)
					.Select(b => b.SendMessageOnClickMethodName + Label(b))));
				printed.Add(box.transMessageBox);
			}

			TouchScreenKeyboard keyboard = TouchScreenKeyboard.Current;
			if (keyboard != null && !keyboard.done) output.WriteLine("keyboard: " + keyboard.text);

			GameBehavior game = Globals.gameBehavior;
			// The board is printed only in gameplay and only once the numbers holder has 81
			// children. A 6x6 puzzle uses the same 81-cell holder, since PrintBoard always indexes
			// it nine to a row.
			if (menus != null && menus.currentMenu == MenuAdminBehavior.MenuType.Gameplay && game != null && game.transNumbersObject.childCount == 81)
			{
				PrintBoard(output, game);
				printed.Add(game.transNumbersObject);
				printed.Add(game.transMarkups);
				printed.Add(game.transKillerSumsParent);
			}

			List<(Vector3 at, string text)> items = new List<(Vector3, string)>();
			foreach (tk2dTextMesh mesh in Engine.FindAll<tk2dTextMesh>())
			{
				// Empty texts, off-screen meshes and meshes under an already printed root are
				// skipped.
				if (mesh.text.Length == 0 || !OnScreen(mesh.transform) || Under(mesh.transform, printed)) continue;
				items.Add((mesh.transform.position, Flat(mesh.text)));
			}
			foreach (tk2dBaseSprite sprite in Engine.FindAll<tk2dBaseSprite>())
			{
				if (sprite.Collection == null || !OnScreen(sprite.transform) || Under(sprite.transform, printed)) continue;
				string name = sprite.CurrentSpriteName;
				// Sprites without a name and sprites named "Background" are dropped; any other
				// sprite shows as its name in brackets.
				if (name.Length > 0 && name != "Background") items.Add((sprite.transform.position, "[" + name + "]"));
			}
			// Rows come top to bottom from Rows, and each row is then ordered left to right by x.
			foreach (List<(Vector3 at, string text)> row in Rows(items))
				output.WriteLine(string.Join(" | ", row.OrderBy(i => i.at.x).Select(i => i.text)));

			List<string> toggles = Engine.FindAll<tk2dUIToggleButton>().Where(t => OnScreen(t.transform) && !Under(t.transform, printed))
				.Select(t => t.name + (t.IsOn ? " on" : " off")).ToList();
			if (toggles.Count > 0) output.WriteLine("toggles: " + string.Join(", ", toggles));
			// Only buttons with a click method are listed, each followed by its tint. Distinct
			// merges buttons that give the same text.
			List<string> buttons = Program.Buttons().Where(b => OnScreen(b.transform) && !Under(b.transform, printed) && b.SendMessageOnClickMethodName.Length > 0)
				.Select(b => b.SendMessageOnClickMethodName + Tint(b)).Distinct().ToList();
			if (buttons.Count > 0) output.WriteLine("buttons: " + string.Join(" ", buttons));
			// Buttons without a click method are listed by object name as tiles, leaving out the
			// menu's back button. When menus is null, the comparison is with null, which matches
			// no live button.
			List<string> tiles = Program.Buttons().Where(b => OnScreen(b.transform) && !Under(b.transform, printed) && b.SendMessageOnClickMethodName.Length == 0 && b.transform != menus?.transBackButton)
				.Select(b => b.name).ToList();
			if (tiles.Count > 0) output.WriteLine("tiles: " + string.Join(" ", tiles));
		}

		// Each cell as its number or letter ('.' when empty) and a mark: '*' for a cell tinted as
		// holding the selected number, '+' for the selected cell's row, column and box, '?' for an
		// empty cell offered for a hint, '#' for the cage whose combinations are shown, '!' for a
		// number shown in red. Then the notes, and for killer puzzles the cages' sums.
		static void PrintBoard(TextWriter output, GameBehavior game)
		{
			PuzzleSetup setup = game.puzzleSetup;
			HelperBoardStretch stretch = setup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6 ? game.helperBoardStretch6 : game.helperBoardStretch9;
			Transform tiles = stretch.transKillerBackground;
			output.WriteLine("board:");
			for (int y = 0; y < setup.height; y++)
			{
				string row = string.Empty;
				for (int x = 0; x < setup.width; x++)
				{
					// Number meshes are indexed row by row (y * 9 + x), even on a 6x6 board.
					tk2dTextMesh number = game.transNumbersObject.GetChild(y * 9 + x).GetComponent<tk2dTextMesh>();
					string mark = " ";
					if (tiles.childCount == 81)
					{
						// Background tiles are indexed column by column (x * 9 + y), the other way
						// round from the numbers. The first colour that matches decides the mark.
						Color c = tiles.GetChild(x * 9 + y).GetComponent<tk2dSprite>().color;
						if (c == game.ColorCellExistingNumber) mark = "*";
						else if (c == game.ColorCellSelectedColor) mark = "+";
						else if (c == Color.green) mark = "?";
						else if (c == game.ColorSelectedCage) mark = "#";
					}
					// A red number overrides any tint mark, so a selected red 5 prints as "5!" and
					// not as "5+".
					if (number.color == Color.red) mark = "!";
					row += (number.text.Length == 0 ? "." : number.text) + mark;
					// A separator follows the last column of each box except the final one. On a
					// 9x9 board, with regionWidth 3, this falls after x = 2 and x = 5.
					if (x % setup.regionWidth == setup.regionWidth - 1 && x < setup.width - 1) row += "| ";
				}
				output.WriteLine("  " + row.TrimEnd());
				// A dashed line as long as the trimmed row goes under the last row of each band of
				// boxes except the last: after rows 2 and 5 on 9x9, and after rows 1 and 3 on 6x6.
				if (y % setup.regionHeight == setup.regionHeight - 1 && y < setup.height - 1) output.WriteLine("  " + new string('-', row.TrimEnd().Length));
			}

			List<string> notes = new List<string>();
			for (int y = 0; y < setup.height; y++)
			{
				for (int x = 0; x < setup.width; x++)
				{
					string text = game.transMarkups.GetChild(y * 9 + x).GetComponent<tk2dTextMesh>().text;
					// Whitespace is dropped and each remaining character becomes one note, so a
					// markup text "1  3\n7" gives "r2c5 1 3 7" for row 2, column 5.
					string marks = string.Join(" ", text.Where(ch => !char.IsWhiteSpace(ch)));
					if (marks.Length > 0) notes.Add("r" + (y + 1) + "c" + (x + 1) + " " + marks);
				}
			}
			if (notes.Count > 0) output.WriteLine("notes: " + string.Join(", ", notes));

			if (setup.sudokuType == PuzzleSetup.SudokuType.Killer && game.currentKiller != null)
			{
				// Each cage's colour as a letter: touching cages never share a colour.
				List<Color> colours = new List<Color>();
				output.WriteLine("cages:");
				for (int y = 0; y < 9; y++)
				{
					string row = string.Empty;
					for (int x = 0; x < 9; x++)
					{
						Color c = game.currentKiller.cages[game.currentKiller.GetCageId(x, y)].color;
						if (!colours.Contains(c)) colours.Add(c);
						// Letters are handed out in the order each colour is first met, scanning
						// rows from the top. The third distinct colour is 'a' + 2, which is 'c'.
						// Cages that share a colour share a letter.
						row += (char)('a' + colours.IndexOf(c)) + (x % 3 == 2 && x < 8 ? " | " : " ");
					}
					output.WriteLine("  " + row.TrimEnd());
				}
				// Empty sums are skipped, and the rest are ordered by row and then by column.
				IEnumerable<KillerSumBehavior> sums = Engine.FindAll<KillerSumBehavior>().Where(s => s.textSum.text.Length > 0)
					.OrderBy(s => s.celly).ThenBy(s => s.cellx);
				output.WriteLine("sums: " + string.Join(", ", sums.Select(s => "r" + (s.celly + 1) + "c" + (s.cellx + 1) + " " + s.textSum.text + (s.textSum.color == Color.red ? " (red)" : ""))));
			}
		}

		/// <summary>
		/// Items are sorted from the highest y down. A new row starts when an item lies more than
		/// 10 units below the first item of the current row, measured from that item and not from
		/// the previous one. With y = 100, 95, 91, 89, the first three form one row (91 is 9 below
		/// 100) and 89 starts a new row (11 below).
		/// </summary>
		static IEnumerable<List<(Vector3 at, string text)>> Rows(List<(Vector3 at, string text)> items)
		{
			List<(Vector3 at, string text)> row = null;
			float top = 0;
			foreach (var item in items.OrderByDescending(i => i.at.y))
			{
				if (row == null || top - item.at.y > 10f)
				{
					if (row != null) yield return row;
					row = new List<(Vector3, string)>();
					top = item.at.y;
				}
				row.Add(item);
			}
			if (row != null) yield return row;
		}

		static string Label(tk2dUIItem button)
		{
			// The first text mesh under the button serves as its label; with none, or with an
			// empty text, no label is added.
			tk2dTextMesh label = button.GetComponentsInChildren<tk2dTextMesh>().FirstOrDefault();
			return label == null || label.text.Length == 0 ? string.Empty : " (" + Flat(label.text) + ")";
		}

		// A button's sprite tinted red, green or grey (selected, complete, unavailable).
		static string Tint(tk2dUIItem button)
		{
			tk2dBaseSprite sprite = button.GetComponent<tk2dBaseSprite>();
			if (sprite == null) return string.Empty;
			// Colours are compared exactly, so any other tint adds nothing.
			if (sprite.color == Color.red) return "(red)";
			if (sprite.color == Color.green) return "(green)";
			if (sprite.color == Color.gray) return "(grey)";
			return string.Empty;
		}

		/// <summary>
		/// "\r\n" is turned into "\n" first, so that a Windows line break gives one " / " with no
		/// stray "\r".
		/// </summary>
		static string Flat(string text) { return text.Replace("\r\n", "\n").Replace("\n", " / "); }

		static bool OnScreen(Transform t)
		{
			Vector3 p = t.position;
			// A transform counts as on screen when Program.Visible accepts it and its world
			// position lies within 330 units of the origin horizontally and 490 vertically.
			return Program.Visible(t) && Math.Abs(p.x) <= 330 && Math.Abs(p.y) <= 490;
		}

		static bool Under(Transform t, HashSet<Transform> roots)
		{
			// The walk starts with t itself, so a root that is itself in the set counts as under
			// it.
			for (; t != null; t = t.parent) if (roots.Contains(t)) return true;
			return false;
		}
	}
}
