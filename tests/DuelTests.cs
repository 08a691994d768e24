/*
 * Plays each duel case in a fresh child process through Game.Play and checks the lines it prints:
 * map and character placement, the grab, swing, power and throw, how the turn passes, which knocks
 * count for whom, when the king wins or loses, collision sounds, and how the camera shakes and
 * widens. Each test is a script of clicks, presses, frame counts and show requests joined by
 * semicolons. Skipping the first two sounds drops the ButtonDown and ButtonUp of the DuelButton
 * click in ToDuel, and skipping three also drops the first TurnStart.
 */
using System;
using System.Linq;
using Xunit;
using static Game;

public class DuelTests
{
	/// <summary>
	/// Keeps only the sound lines and cuts their five-character prefix, so "play TurnStart" becomes
	/// "TurnStart".
	/// </summary>
	private static string[] Sounds(string[] lines) => lines.Where(l => l.StartsWith("play ")).Select(l => l.Substring(5)).ToArray();

	/// <summary>
	/// Joins the copies with "; " so that Play splits them into separate commands: Repeat("frames
	/// 1; show Camera", 4) gives eight commands.
	/// </summary>
	private static string Repeat(string commands, int times) => string.Join("; ", Enumerable.Repeat(commands, times));

	[Fact]
	public void DuelLoadsAMapWithTwoDifferentCharactersInTheirSlotsAndStartsATurn()
	{
		var lines = new Game().Play(ToDuel + "; show CharALeft(Clone); show CharARight(Clone); show CharBLeft(Clone); show CharBRight(Clone)");
		Assert.Contains(lines, l => l == "scene loaded map1" || l == "scene loaded map2");
		// Only two of the four slot names print a position, because a show for a missing object
		// prints an error line instead, so each side gets exactly one of the two characters.
		var shown = lines.Where(l => l.StartsWith("Char") && l.Contains(" position ")).ToArray();
		Assert.Equal(2, shown.Length);
		Assert.Single(shown, l => l.StartsWith("CharA"));
		Assert.Single(shown, l => l.Contains("Left(Clone) position (-6.00, -2.00, 0.00)"));
		Assert.Single(shown, l => l.Contains("Right(Clone) position (6.00, -2.00, 0.00)"));
		int thrower = Thrower(lines);
		Assert.Equal(new[] { "TurnStart" }, Sounds(lines).Skip(2));
		// The thrower's number comes from the first kubb glow line, and exactly three of that
		// player's kubbs must start glowing.
		Assert.Equal(3, lines.Count(l => l.StartsWith($"P{thrower}Kubb") && l.EndsWith("Glow: GlowStart")));
	}

	[Fact]
	public void ATurnGrabsSwingsPowersAndThrowsTheBatonThatFallsAndShrinksAway()
	{
		var lines = new Game().Play(ToDuel + "; press; frames 1; release; frames 10; show Baton(Clone); frames 5; show Baton(Clone); press; frames 1;"
			+ " show PowerIndicator(Clone); frames 10; show PowerIndicator(Clone); release; frames 2; show Baton(Clone); frames 20; show Baton(Clone);"
			+ " frames 100; show Baton(Clone); show PowerIndicator(Clone)");
		// After the three setup sounds, one press and release grabs and swings, and the second
		// press powers up and lets go softly.
		Assert.Equal(new[] { "GrabBaton", "Powering", "ThrowSoft" }, Sounds(lines).Skip(3));
		Assert.Contains("BatonIndicator(Clone): IsGrabbed = True", lines);
		Assert.Contains("Sounds(Clone): ThrowUnderway = True", lines);
		// swing[0] and swing[1] are the baton 10 and 15 frames after the grab, so its x must
		// change during the swing; swing[2] and swing[3] are taken 2 and 22 frames after the
		// throw, and y must drop by more than 1.
		var swing = lines.Where(l => l.StartsWith("Baton(Clone)")).Select(l => Numbers(l)).ToArray();
		Assert.NotEqual(swing[0][0], swing[1][0]);
		Assert.True(swing[3][1] < swing[2][1] - 1);
		// The fourth number on a position line is the first scale value, read 1 and 11 frames into
		// the power-up.
		var power = lines.Where(l => l.StartsWith("PowerIndicator(Clone) position")).Select(l => Numbers(l)[3]).ToArray();
		Assert.Equal(new[] { .3f, .89f }, power);
		// After 100 more frames, neither clone exists any longer, so both show commands end in
		// errors.
		Assert.Equal(new[] { "error: ArgumentException: no object named Baton(Clone)", "error: ArgumentException: no object named PowerIndicator(Clone)" },
			lines.TakeLast(2));
		Assert.Contains("Sounds(Clone): ThrowUnderway = False", lines);
		Assert.Equal(3, lines.Count(l => l == "play TurnStart" || l.EndsWith("Kubb1Glow: GlowStart")));
	}

	[Fact]
	public void TheTurnPassesOnceTheLastBatonHasSettledAndTheKnockedPiecesClear()
	{
		var lines = new Game().Play(ToDuel + $"; {Throw}; knock FieldKubb; {Settle}; show FieldKubb; {Throw}; {Settle}; show FieldKubb");
		// 3 minus the thrower gives the other player: 1 gives 2, and 2 gives 1.
		int first = Thrower(lines), next = 3 - first;
		Assert.Contains("FieldKubb position (1.50, -3.50, 0.00) scale (1.00, 1.00, 1.00)", lines);
		Assert.Equal("error: ArgumentException: no object named FieldKubb", lines.Last());
		// Starts at the second IsThrown = True line, so only what follows the second throw is
		// checked.
		var passed = lines.SkipWhile(l => l != "BatonIndicator(Clone): IsThrown = True").Skip(1).SkipWhile(l => !l.EndsWith("IsThrown = True")).ToArray();
		Assert.Equal(new[] { "BatonIndicator(Clone): IsThrown = False", "BatonIndicator(Clone): IsThrown = False", "play TurnStart" },
			passed.Where(l => l.Contains("IsThrown = False") || l.StartsWith("play")));
		Assert.Contains($"GameplayUi: IsPlayer2sTurn = {next == 2}", passed);
		Assert.Contains($"P{next}Kubb1Glow: GlowStart", passed);
	}

	[Fact]
	public void KnocksOfTheThrowersKubbsArePositiveUpToTheKingAndOthersNegative()
	{
		var lines = new Game().Play(ToDuel + $"; {Throw}; knock P1Kubb1; knock P2Kubb1; knock P1Kubb2; knock P2Kubb2; knock P1Kubb3; knock P2Kubb3; knock FieldKubb");
		var mine = new[] { "Positive1", "Positive2", "TargetKing" };
		// The knocks alternate P1, P2. The thrower's first two kubbs play Positive1 and Positive2
		// and the third plays TargetKing, while the opponent's kubbs and the field kubb play
		// Negative. Skip(6) drops the setup sounds and the three throw sounds.
		var expected = Thrower(lines) == 1
			? new[] { mine[0], "Negative", mine[1], "Negative", mine[2], "Negative", "Negative" }
			: new[] { "Negative", mine[0], "Negative", mine[1], "Negative", mine[2], "Negative" };
		Assert.Equal(expected, Sounds(lines).Skip(6));
		Assert.Contains("P2Kubb3: Knocked = True", lines);
	}

	[Fact]
	public void TheKnockedKingEndsTheGameForTheThrowerOnlyIfAllTheirKubbsWereDown()
	{
		var won = new Game().Play(ToDuel + $"; {Throw}; knock P1Kubb1; knock P1Kubb2; knock P1Kubb3; knock P2Kubb1; knock P2Kubb2; knock P2Kubb3;"
			+ $" {Settle}; {Throw}; knock King; {Settle}; {Throw}");
		// In the first turn all six kubbs go down, so the second thrower knocks the king with
		// every one of their kubbs down and wins.
		Assert.Equal(new[] { "KingKnocked", "Win" }, Sounds(won).SkipWhile(s => s != "KingKnocked"));
		Assert.Equal(1, won.Count(l => l == "GameplayUi: IsGameOver = True"));
		// Splitting at the parenthesis keeps the object's name without its "(Clone)" suffix.
		var loser = won.Single(l => l.EndsWith("HasLost = True")).Split('(')[0];
		var winner = won.Single(l => l.EndsWith("HasWon = True")).Split('(')[0];
		Assert.Equal(new[] { winner + "Glow: GlowStart", "play Win", "GameplayUi: IsGameOver = True" }, won.TakeLast(3));
		Assert.NotEqual(loser, winner);

		// A king knocked on the very first throw, with the thrower's kubbs still standing, ends in
		// Lose.
		var lost = new Game().Play(ToDuel + $"; {Throw}; knock King; {Settle}");
		Assert.Equal(new[] { "KingKnocked", "Lose" }, Sounds(lost).SkipWhile(s => s != "KingKnocked"));
		winner = lost.Single(l => l.EndsWith("HasWon = True")).Split('(')[0];
		Assert.Contains(winner + "Glow: GlowStart", lost.SkipWhile(l => !l.EndsWith("HasWon = True")));
		Assert.Equal("GameplayUi: IsGameOver = True", lost.Last());
	}

	[Fact]
	public void PowerGrowsToTheMaximumAndThenLetsGoByItself()
	{
		// After 64 frames of holding, the scale has reached 4 and the throw has gone by itself as
		// ThrowStrong, with the Powering sound stopped.
		var lines = new Game().Play(ToDuel + "; press; frames 1; release; frames 10; press; frames 64; show PowerIndicator(Clone)");
		Assert.Equal(4, Numbers(lines.First(l => l.StartsWith("PowerIndicator(Clone) position")))[3]);
		Assert.Equal(new[] { "Powering", "ThrowStrong" }, Sounds(lines).TakeLast(2));
		Assert.Contains("stop Powering", lines);
	}

	[Fact]
	public void PlayCyclesTheShuffledMapsAndMenuEndsGameplayAndTheThrow()
	{
		var lines = new Game().Play(ToDuel + "; click PlayButton; frames 40; click PlayButton; frames 40; press; frames 1; release; frames 10;"
			+ " press; frames 1; click MenuButton; frames 40");
		// Three loads: the duel's map, then a different one after Play, then the first again after
		// the second Play, so the two maps alternate.
		var maps = lines.Where(l => l.StartsWith("scene loaded map")).ToArray();
		Assert.Equal(3, maps.Length);
		Assert.NotEqual(maps[0], maps[1]);
		Assert.Equal(maps[0], maps[2]);
		Assert.Single(lines, "Sounds(Clone): GameplayUnderway = True");
		// The MenuButton turns gameplay and the throw off before the Loader scene loads, and the
		// menu follows within the last eight lines.
		Assert.Equal(new[] { "Sounds(Clone): GameplayUnderway = False", "Sounds(Clone): ThrowUnderway = False", "scene loaded Loader" },
			lines.SkipWhile(l => !l.EndsWith("GameplayUnderway = False")).Take(3));
		Assert.Contains("scene loaded menu", lines.TakeLast(8));
	}

	[Fact]
	public void CollisionsPlayTheHeavyOrLightSoundOfTheirMaterialsOncePerCooldown()
	{
		var lines = new Game().Play(ToDuel + "; hit King P1Kubb1 0.05; hit King P1Kubb1 0.2; hit P1Kubb1 King 0.5; frames 25; hit P1Kubb1 King 0.5;"
			+ " hit Ground P2Kubb1 0.5; frames 25; hit Ground Ground 1");
		// Six hits give only three sounds. The last hit, between two grass surfaces, has no entry,
		// so the run ends with an exception line.
		Assert.Equal(new[] { "WoodOnWoodLight", "WoodOnWoodHeavy", "WoodOnGrassHeavy" }, Sounds(lines).Skip(3));
		Assert.Equal("error: Exception: Missing collision: (heavy: True, Grass, Grass", lines.Last());
	}

	[Fact]
	public void TheCameraShakesForAHitAboveItsMinimumUnlessASideSkipsItOrAShakeIsStronger()
	{
		var lines = new Game().Play(ToDuel + $"; hit King P1Kubb1 1; {Repeat("frames 1; show Camera", 4)}; hit P2Kubb1 P2Kubb2 0.5; frames 5; show Camera;"
			+ " hit Ground P2Kubb3 1; frames 1; show Camera; hit P1Kubb2 P1Kubb3 0.4; frames 1; show Camera");
		var shown = lines.Where(l => l.StartsWith("Camera")).ToArray();
		// At least one of the four shows after the strong hit is off the rest position (0, 0,
		// -10). Every show after the later, weaker or skipped hits is back at rest.
		Assert.Contains(shown.Take(4), l => !l.StartsWith("Camera position (0.00, 0.00, -10.00)"));
		Assert.All(shown.Skip(4), l => Assert.StartsWith("Camera position (0.00, 0.00, -10.00)", l));
	}

	[Fact]
	public void TheCameraWidensForAFlyingBatonAndEasesBackAfterTheDelay()
	{
		var lines = new Game().Play(ToDuel + $"; {Throw}; {Repeat("frames 2; show Camera", 60)}");
		// The last number on a camera line is its size.
		var sizes = lines.Where(l => l.StartsWith("Camera")).Select(l => Numbers(l).Last()).ToArray();
		float widest = sizes.Max();
		Assert.True(widest > 4.6f);
		// The camera must hold its widest size for more than ten shows (over 20 frames), pass
		// through a size between 4.5 and the widest, and end back at 4.5.
		var after = sizes.SkipWhile(s => s < widest).ToArray();
		Assert.True(after.Count(s => s == widest) > 10);
		Assert.Contains(after, s => s > 4.5f && s < widest);
		Assert.Equal(4.5f, sizes.Last());
	}

	[Fact]
	public void AKnockCountsOnlyOnceTheDetectorHasSettledAndTheMaskTakesItsLayersByName()
	{
		// A knock 14 frames into the duel does not count. One made 10 frames later does, and the
		// mask reports its two sorting layers.
		var lines = new Game().Play(ToMenu + "; click DuelButton; frames 14; knock P1Kubb1; frames 10; knock P2Kubb1; show Mask");
		Assert.DoesNotContain("P1Kubb1: Knocked = True", lines);
		Assert.Contains("P2Kubb1: Knocked = True", lines);
		Assert.EndsWith("sorting layers 2 1", lines.Last());
	}
}
