/*
 * Opens the tutorial from the menu's InfoButton in a child process and checks the loaded scene,
 * the character placement, the order in which hint objects show and hide, the wrong-kubb warning
 * timing and Retry. A second start in the same folder shows that the tutorial is remembered as
 * started.
 */
using System.Linq;
using Xunit;
using static Game;

public class TutorialTests
{
	private const string ToTutorial = ToMenu + "; click InfoButton; frames 40";

	/// <summary>
	/// Keeps only the lines printed by objects whose names begin with "Tutorial".
	/// </summary>
	private static string[] Hints(string[] lines) => lines.Where(l => l.StartsWith("Tutorial")).ToArray();

	[Fact]
	public void InfoMarksTheTutorialStartedAndLoadsItWithACharacterAsPlayer1()
	{
		var game = new Game();
		var lines = game.Play(ToTutorial + "; show Opponent; show CharALeft(Clone); show CharBLeft(Clone)");
		Assert.Contains("scene loaded tutorial", lines);
		Assert.Contains("Opponent position (6.00, -2.00, 0.00) scale (1.00, 1.00, 1.00)", lines);
		// Only one character fills the left slot, and the opponent stands at x 6.
		Assert.Single(lines, l => l.StartsWith("Char") && l.Contains("Left(Clone) position (-6.00, -2.00, 0.00)"));
		Assert.Contains("Menu: InfoButtonGlow = True", lines);

		// On the next start the info button no longer glows.
		Assert.DoesNotContain("Menu: InfoButtonGlow = True", game.Play(ToMenu));
	}

	[Fact]
	public void StepsFollowTheTurnTheGrabTheKnocksAndTheEnd()
	{
		var won = new Game().Play(ToTutorial + $"; {Throw}; knock P1Kubb1; knock FieldKubb; frames 1; knock P1Kubb2; knock P1Kubb3; frames 1;"
			+ $" {Settle}; {Throw}; knock King; {Settle}");
		Assert.Equal(new[] { "TutorialStep1: Visible = True", "TutorialStep1: Visible = False", "TutorialStep2: Visible = True",
			"TutorialStep2: Visible = False", "TutorialStep3: Visible = True", "TutorialStep3: Visible = False", "TutorialWrongKubb: Visible = True",
			"TutorialStep4: Visible = True", "TutorialWrongKubb: Visible = False", "TutorialStep4: Visible = False", "TutorialWin: Visible = True" },
			Hints(won));

		var lost = new Game().Play(ToTutorial + $"; {Throw}; knock King; {Settle}");
		Assert.Equal(new[] { "TutorialStep2: Visible = False", "TutorialLose: Visible = True" }, Hints(lost).TakeLast(2));
	}

	[Theory]
	[InlineData("knock P1Kubb1", "TutorialStep3")]
	[InlineData("knock P1Kubb1; knock P1Kubb2; knock P1Kubb3; frames 1", "TutorialStep4")]
	public void TheWrongKubbWarningTakesTheStepsHintUntilTheResetTimeBringsItBack(string knocks, string hint)
	{
		// The show of Ground marks frame 295 after the field kubb knock. The hint must have been
		// replaced by the warning before it and must come back within the 10 frames after it.
		var lines = new Game().Play(ToTutorial + $"; {Throw}; {knocks}; knock FieldKubb; frames 295; show Ground; frames 10");
		var after = lines.SkipWhile(l => !l.StartsWith("Ground")).ToArray();
		Assert.Equal(new[] { $"{hint}: Visible = False", "TutorialWrongKubb: Visible = True" }, Hints(lines.Except(after).ToArray()).TakeLast(2));
		Assert.Equal(new[] { $"{hint}: Visible = True", "TutorialWrongKubb: Visible = False" }, Hints(after));
	}

	[Fact]
	public void RetryLoadsTheTutorialAgainWithItsOwnCharacter()
	{
		var lines = new Game().Play(ToTutorial + "; click RetryButton; frames 40; show CharALeft(Clone); show CharBLeft(Clone)");
		// Skip(1) drops the first tutorial load, leaving the unload and reload from Retry.
		Assert.Equal(new[] { "scene unloaded tutorial", "scene loaded tutorial" },
			lines.Where(l => l.EndsWith(" tutorial")).Skip(1));
		Assert.Equal(2, lines.Count(l => l == "TutorialStep1: Visible = True"));
		// The last two lines are the two shows: the reloaded tutorial again uses character A on
		// the left, and B's left clone does not exist.
		Assert.StartsWith("CharALeft(Clone) position (-6.00, -2.00, 0.00)", lines[^2]);
		Assert.Equal("error: ArgumentException: no object named CharBLeft(Clone)", lines[^1]);
	}
}
