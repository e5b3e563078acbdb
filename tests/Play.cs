// Runs the built host as its own process, as the README's start does, with a fresh data folder
// unless one is given, feeds it commands and returns what it printed.
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

public static class Play
{
	/// <summary>From the main menu into a puzzle of the mode chosen here (or kept, when null),
	/// declining the quick help.</summary>
	public static string Start(string modeButton = null)
	{
		return "press MenuMain ButtonPlay\n" + (modeButton == null ? "" : "press MenuSelectMode ButtonComboGameMode\npress MenuSelectMode " + modeButton + "\n")
			+ "press MenuSelectMode ButtonStartGame\npress MessageBoxBehaviour ButtonCancel\n";
	}

	public static string NewDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "sudoku-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary>Runs the commands; with killed set, the process is then killed instead of reaching
	/// the end of its input, as a device ends an app that it sent to the background.</summary>
	public static string Run(string commands, string data = null, string server = null, bool killed = false, StringBuilder log = null)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false
		};
		start.Environment["LANG"] = start.Environment["LC_ALL"] = "en_US.UTF-8"; // the game starts in the device's language
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		start.ArgumentList.Add("--data");
		start.ArgumentList.Add(data ?? NewDataFolder());
		if (server != null)
		{
			start.ArgumentList.Add("--server");
			start.ArgumentList.Add(server);
		}
		using (Process process = Process.Start(start))
		{
			process.ErrorDataReceived += (s, e) => { if (log != null && e.Data != null) lock (log) log.Append(e.Data + "\n"); };
			process.BeginErrorReadLine();
			process.StandardInput.Write(commands.Replace("\r", "") + "\n");
			string output;
			if (killed)
			{
				process.StandardInput.Write("wait 0\n");
				process.StandardInput.Flush();
				StringBuilder read = new StringBuilder();
				for (string line = process.StandardOutput.ReadLine(); line != null && line != "> wait 0"; line = process.StandardOutput.ReadLine())
					read.Append(line + "\n");
				process.Kill();
				output = read.ToString();
			}
			else
			{
				process.StandardInput.Close();
				output = process.StandardOutput.ReadToEnd();
			}
			if (!process.WaitForExit(120000)) process.Kill();
			process.WaitForExit();
			return output;
		}
	}

	/// <summary>What each command printed, in order: [0] is the first command's.</summary>
	public static string[] Steps(string output)
	{
		return ("\n" + output).Split("\n> ").Skip(1).ToArray();
	}

	/// <summary>The board rows in a show's output, each cell's number or letter ('.' when empty),
	/// with the marks and the box lines left out.</summary>
	public static string[] Board(string show)
	{
		List<string> rows = new List<string>();
		bool inBoard = false;
		foreach (string line in show.Split('\n'))
		{
			if (line == "board:") { inBoard = true; continue; }
			if (!inBoard) continue;
			if (!line.StartsWith("  ")) break;
			if (line.Trim().StartsWith("-")) continue;
			rows.Add(new string(line.Where(c => char.IsLetterOrDigit(c) || c == '.').ToArray()));
		}
		return rows.ToArray();
	}
}
