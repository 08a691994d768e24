using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Runs the start, example/, in a process of its own, so that each game is fresh, with the commands
/// typed on its input and its printed lines read back.
/// </summary>
public class Game
{
	private static readonly string _example = Path.Combine(AppContext.BaseDirectory, "Example.dll");

	/// <summary>Its own folder, so its PlayerPrefs file lasts from one start to the next.</summary>
	public readonly string Folder = Directory.CreateTempSubdirectory("game").FullName;

	public string[] Play(string commands, string platform = "")
	{
		var start = new ProcessStartInfo("dotnet", $"\"{_example}\" {platform}")
		{
			WorkingDirectory = Folder,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		using var process = Process.Start(start);
		process.StandardInput.Write(string.Join('\n', commands.Split(';').Select(c => c.Trim())) + "\n");
		process.StandardInput.Close();
		var lines = process.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
		process.WaitForExit();
		return lines;
	}

	/// <summary>The commands that boot the game to its menu.</summary>
	public const string ToMenu = "frames 40";

	/// <summary>From the menu into a duel, up to the first turn's start.</summary>
	public const string ToDuel = ToMenu + "; click DuelButton; frames 40";

	/// <summary>A grab and a swing, then a soft throw; the baton is in flight.</summary>
	public const string Throw = "press; frames 1; release; frames 10; press; frames 1; release; frames 2";

	/// <summary>Long enough for a thrown baton to fall away and everything to settle.</summary>
	public const string Settle = "frames 120";

	/// <summary>The player whose turn started first (1 or 2): their kubbs glow.</summary>
	public static int Thrower(string[] lines) =>
		int.Parse(lines.First(l => Regex.IsMatch(l, @"^P\dKubb\dGlow: GlowStart")).Substring(1, 1));

	/// <summary>The numbers printed on a line.</summary>
	public static float[] Numbers(string line) =>
		Regex.Matches(line, @"-?\d+\.\d+")
			.Select(m => float.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
}
