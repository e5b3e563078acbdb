// Reads a level from the game's puzzle files, as the game's loaders read them, so that a test can
// play it: the taps that reach a cell, and the commands that fill the empty cells.
using System;
using System.IO;
using System.Linq;
using System.Text;

public sealed class Puzzle
{
	public int Size;
	public int[,] Solution, Givens; // [column, row]
	public string Word = string.Empty;
	public int[,] Cages, Sums; // killer: cage codes, and each cage's sum at its first cell

	static string File(string name)
	{
		return System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Puzzles", name + ".txt"));
	}

	// Classic and 6x6: "N solution" and "N givens" lines, column by column.
	public static Puzzle Classic(string name, int record, int size = 9)
	{
		string text = File(name);
		string label = record + " ";
		int start = text.IndexOf(label) + label.Length;
		string solution = text.Substring(start, size * size);
		string givens = text.Substring(start + size * size + label.Length + 2, size * size);
		return new Puzzle { Size = size, Solution = Grid(solution, size, true), Givens = Grid(givens, size, true) };
	}

	// Wordoku: "word,solution,givens;" records, column by column.
	public static Puzzle Wordoku(string name, int record)
	{
		string[] fields = File(name).Split(';', StringSplitOptions.RemoveEmptyEntries)[record].Split(',', StringSplitOptions.RemoveEmptyEntries);
		return new Puzzle { Size = 9, Word = fields[0].Trim(), Solution = Grid(fields[1], 9, true), Givens = Grid(fields[2], 9, true) };
	}

	// Killer: "id,solution,cages,sums;" records, row by row, with no givens.
	public static Puzzle Killer(string name, int record)
	{
		string[] fields = File(name).Split(';', StringSplitOptions.RemoveEmptyEntries)[record].Split(',', StringSplitOptions.RemoveEmptyEntries);
		int[,] sums = new int[9, 9];
		for (int i = 0; i < 81; i++) sums[i % 9, i / 9] = int.Parse(fields[3].Substring(2 * i, 2));
		return new Puzzle { Size = 9, Solution = Grid(fields[1], 9, false), Givens = new int[9, 9], Cages = Grid(fields[2], 9, false), Sums = sums };
	}

	static int[,] Grid(string digits, int size, bool columnByColumn)
	{
		int[,] grid = new int[size, size];
		for (int i = 0; i < size * size; i++)
		{
			if (columnByColumn) grid[i / size, i % size] = digits[i] - '0';
			else grid[i % size, i / size] = digits[i] - '0';
		}
		return grid;
	}

	/// <summary>Killer: the cells of the cage holding (x, y), with its first cell first.</summary>
	public System.Collections.Generic.List<(int x, int y)> Cage(int x, int y)
	{
		var cells = new System.Collections.Generic.List<(int x, int y)> { (x, y) };
		for (int i = 0; i < cells.Count; i++)
		{
			foreach ((int dx, int dy) in new[] { (0, -1), (1, 0), (0, 1), (-1, 0) })
			{
				(int nx, int ny) = (cells[i].x + dx, cells[i].y + dy);
				if (nx >= 0 && ny >= 0 && nx < 9 && ny < 9 && Cages[nx, ny] == Cages[x, y] && !cells.Contains((nx, ny))) cells.Add((nx, ny));
			}
		}
		cells.Sort((a, b) => a.y != b.y ? a.y - b.y : a.x - b.x);
		return cells;
	}

	/// <summary>The tap on the cell in column x and row y (0-based).</summary>
	public string Tap(int x, int y)
	{
		float cell = 640f / Size;
		return "tap " + (int)((x + 0.5f) * cell) + " " + (int)(960 - (y + 0.5f) * cell);
	}

	/// <summary>The first empty cell, its answer, and the cell's tap.</summary>
	public (int x, int y) FirstEmpty(int skip = 0)
	{
		for (int y = 0; y < Size; y++)
			for (int x = 0; x < Size; x++)
				if (Givens[x, y] == 0 && skip-- == 0) return (x, y);
		throw new InvalidOperationException("no empty cell");
	}

	/// <summary>The board as show prints it before a move: the givens, as letters in Wordoku (the
	/// word runs down the diagonal).</summary>
	public string[] Shown()
	{
		char[] letter = ".123456789".ToCharArray();
		for (int j = 0; j < Word.Length; j++) letter[Solution[j, j]] = char.ToUpper(Word[j]);
		return Enumerable.Range(0, Size).Select(y => new string(Enumerable.Range(0, Size).Select(x => letter[Givens[x, y]]).ToArray())).ToArray();
	}

	/// <summary>Killer: the cages' sums as show prints them before a move.</summary>
	public string SumsShown()
	{
		return "sums: " + string.Join(", ", Enumerable.Range(0, 81).Where(i => Sums[i % 9, i / 9] > 0).Select(i => "r" + (i / 9 + 1) + "c" + (i % 9 + 1) + " " + Sums[i % 9, i / 9])) + "\n";
	}

	/// <summary>Number first: each number, then every empty cell that takes it, leaving out
	/// the cells that leave returns true for.</summary>
	public string FillCommands(Func<int, int, bool> leave = null)
	{
		StringBuilder commands = new StringBuilder();
		for (int n = 1; n <= Size; n++)
		{
			commands.Append("press MenuGameplay Button" + n + "\n");
			for (int y = 0; y < Size; y++)
				for (int x = 0; x < Size; x++)
					if (Givens[x, y] == 0 && Solution[x, y] == n && (leave == null || !leave(x, y))) commands.Append(Tap(x, y) + "\n");
		}
		return commands.ToString();
	}
}
