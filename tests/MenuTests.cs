/*
 * Boots the game to its menu in a child process and checks the exact startup lines, the music and
 * sound toggles, quitting, button sounds, the panning background and the camera fit. One test
 * starts the same Game twice, so its folder keeps the settings file from the first run for the
 * second.
 */
using System;
using System.Linq;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartUpFadesFromThePreGameSceneIntoTheMenuWithSoundOn()
	{
		var lines = new Game().Play(Game.ToMenu);
		Assert.Equal(new[] { "scene loaded PreGame", "mixer Music: volume = 0", "mixer Effects: volume = 0", "scene loaded Loader",
			"Loader: FadeIn", "scene unloaded PreGame", "scene loaded menu", "Menu: MusicOn = True", "Menu: SoundOn = True",
			"Menu: InfoButtonGlow = True", "Loader: FadeOut", "scene unloaded Loader" }, lines);
	}

	[Fact]
	public void MusicAndSoundButtonsToggleTheirMixersAndAreRememberedAtTheNextStart()
	{
		var game = new Game();
		var lines = game.Play(Game.ToMenu + "; click MusicButton; click SoundButton; click SoundButton");
		// Skip(12) drops the twelve startup lines that the first test lists. A volume of -100 is
		// off and 0 is on.
		Assert.Equal(new[] { "mixer Music: volume = -100", "Menu: MusicOn = False", "mixer Effects: volume = -100", "Menu: SoundOn = False",
			"mixer Effects: volume = 0", "Menu: SoundOn = True" }, lines.Where(l => !l.StartsWith("play Button")).Skip(12));

		// Same folder, so this second start reads the settings saved by the first.
		lines = game.Play(Game.ToMenu);
		Assert.Contains("mixer Music: volume = -100", lines);
		Assert.Contains("mixer Effects: volume = 0", lines);
		Assert.DoesNotContain("Menu: MusicOn = True", lines);
	}

	[Fact]
	public void QuitButtonQuitsAndIsGoneOnPhones()
	{
		var lines = new Game().Play(Game.ToMenu + "; click QuitButton; click DuelButton");
		Assert.Equal("quit", lines.Last());

		// With the "Android" argument, the menu has no QuitButton to click.
		Assert.Equal("error: ArgumentException: no object named QuitButton", new Game().Play(Game.ToMenu + "; click QuitButton", "Android").Last());
	}

	[Fact]
	public void PressingAndReleasingAButtonPlaysDownThenUp()
	{
		var lines = new Game().Play(Game.ToMenu + "; click InfoButton");
		Assert.Equal(new[] { "play ButtonDown", "play ButtonUp" }, lines.Skip(12).Take(2));
	}

	[Fact]
	public void BackgroundAndItsTrailingCopyPanAtTheirSpeedAndWrapAtTheirPeriod()
	{
		var lines = new Game().Play(Game.ToMenu + "; show Background; frames 30; show Background; show Background(Clone); frames 70; show Background");
		var shown = lines.Where(l => l.StartsWith("Background")).Select(l => Game.Numbers(l)[0]).ToArray();
		// 30 frames move the background 0.6, which is 0.02 a frame. The copy trails 2 behind, and
		// after 100 frames (2 units) it is back at its start.
		Assert.Equal(shown[0] + .6f, shown[1], .01f);
		Assert.Equal(shown[1] - 2, shown[2], .01f);
		Assert.Equal(shown[0], shown[3], .01f);
	}

	[Fact]
	public void CameraFitsItsPaddedFrameAtANarrowAndAWideWindow()
	{
		var lines = new Game().Play(Game.ToMenu + "; screen 900 1600; frames 1; show Camera; screen 3000 1000; frames 1; show Camera");
		var shown = lines.Where(l => l.StartsWith("Camera")).Select(l => Game.Numbers(l).Last()).ToArray();
		// At 900 by 1600 the camera size is 14.22, and at 3000 by 1000 it is 4.5.
		Assert.Equal(new[] { 14.22f, 4.5f }, shown);
	}
}
