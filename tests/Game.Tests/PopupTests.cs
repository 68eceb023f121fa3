/*
 * Plays level 3 from saved progress, or level 1 fresh when the tutorial is needed, and checks the
 * in-game popup stack, pausing and the sound buttons. Pausing is read from TimeManager's master
 * source. Whether time moved is read from the mcPlayerCheck frame in successive screen dumps.
 * Because the game's objects outlive Run, some tests keep stepping the engine or call ShowPopup
 * and RemovePopup directly afterwards.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// [popups]: the in-game popup stack, pause and resume, quit, help, tutorial and sound buttons, run through the host.
public class PopupTests
{
	// Level 3 (progress 2 saved), gameplay started: no tutorial.
	const string InLevel3 = "frames 5\nclick btContinueSP\nwait 2\nclick btStartGame\n";

	/// <summary>
	/// cl=2 makes Continue start level 3. Passing "" writes an empty prefs file, so Play starts
	/// level 1 fresh, with its tutorial.
	/// </summary>
	static string Run(string script, string prefs = "cl=2\nts=0\nbs=0\n")
	{
		return Play.Run(script, "--prefs", Play.Prefs(prefs));
	}

	static bool Paused()
	{
		return TimeManager.Instance.MasterSource.IsPaused;
	}

	// The progress bar's frame on each screen: it follows the player along the track.
	static int[] Progress(string output)
	{
		// Takes the frame number after each "mcPlayerCheck [" in the order the dumps printed them,
		// so index i belongs to the i-th dump that shows the bar.
		MatchCollection m = Regex.Matches(output, @"mcPlayerCheck \[(\d+)");
		int[] frames = new int[m.Count];
		for (int i = 0; i < m.Count; i++)
		{
			frames[i] = int.Parse(m[i].Groups[1].Value);
		}
		return frames;
	}

	[Fact]
	public void PauseStopsMasterTimeAndResumes()
	{
		// Dumps 1 and 2 are one second apart while paused, and dump 3 comes after resuming. The
		// final key p pauses again for the checks below.
		string output = Run(InLevel3 + "wait 3\nclick btPause\nscreen\nwait 1\nscreen\nclick btPlayPopup\nwait 1\nscreen\nkey p\n");
		string[] screens = output.Split("screen: ");
		Assert.Contains("tfPopup \"Game paused\"", screens[1]);
		Assert.Contains("tfSideMissionText \"Collect every score bonus.\"", screens[1]);
		int[] progress = Progress(output);
		// The bar stands still for the paused second and moves on after resume.
		Assert.Equal(progress[0], progress[1]);
		Assert.True(progress[2] > progress[1]);
		Assert.DoesNotContain("mcPopupIngame", screens[3]);

		// Paused again by P: the cursor shows, the player, the enemy and master time stand still.
		Assert.True(Paused());
		Assert.True(Screen.showCursor);
		Transform player = GameObject.FindGameObjectWithTag("Player").transform;
		Transform enemy = GameObject.FindGameObjectWithTag("Enemy_Small").transform;
		Vector3 playerAt = player.position, enemyAt = enemy.position;
		float time = TimeManager.Instance.MasterSource.TotalTime;
		// Thirty engine steps while paused must not move anything.
		for (int i = 0; i < 30; i++)
		{
			Engine.Step(Program.Step);
		}
		Assert.Equal(playerAt, player.position);
		Assert.Equal(enemyAt, enemy.position);
		Assert.Equal(time, TimeManager.Instance.MasterSource.TotalTime);

		Engine.PressKey("p");
		// After two steps the game runs again and the player has moved on along z.
		Engine.Step(Program.Step);
		Engine.Step(Program.Step);
		Assert.False(Paused());
		Assert.True(player.position.z > playerAt.z);
	}

	[Fact]
	public void QuitPopupNoResumesYesGoesToTheStartPage()
	{
		// Quit pauses like the pause popup. No resumes, while Quit followed by Yes leaves for the
		// start page.
		string output = Run(InLevel3 + "wait 3\nclick btQuit\nscreen\nwait 1\nscreen\nclick btNo\nwait 1\nscreen\nclick btQuit\nclick btYes\nwait 1\nscreen\n");
		string[] screens = output.Split("screen: ");
		Assert.Contains("tfPopup \"Quit the game?\"", screens[1]);
		int[] progress = Progress(output);
		Assert.Equal(progress[0], progress[1]);
		Assert.DoesNotContain("mcPopupIngame", screens[3]);
		Assert.True(progress[2] > progress[1]);
		// The start page comes back in empty_scene, with master time no longer paused.
		Assert.StartsWith("empty_scene", screens[4]);
		Assert.Contains("btPlaySP", screens[4]);
		Assert.False(Paused());
	}

	[Fact]
	public void TutorialStaysAndBlocksHelpThenHelpOpensAndCloses()
	{
		// Level 1 from a fresh start shows the tutorial: it does not pause, and help is off while it shows.
		string output = Run("frames 5\nclick btPlaySP\nwait 2\nclick btHelp\nscreen\nkey p\nscreen\nkey p\nscreen\n"
			+ "click btPlayTutorial\nclick btHelp\nscreen\nclick btNo\nscreen\n", "");
		string[] screens = output.Split("screen: ");
		// While the tutorial shows, help sits in its "gh" frame and opens nothing. P still opens
		// the pause popup over the tutorial, and a second P closes it again.
		Assert.Contains("btHelp [3 gh]", screens[1]);
		Assert.DoesNotContain("mcPopupIngame", screens[1]);
		Assert.Contains("tfPopup \"Game paused\"", screens[2]);
		Assert.Contains("btPlayTutorial", screens[3]);
		Assert.DoesNotContain("mcPopupIngame", screens[3]);
		// Once the tutorial is closed, help opens, and No closes it back to btStartGame.
		Assert.Contains("mcPopupIngame [2 help]", screens[4]);
		Assert.Contains("tfHelp1 \"Move the mouse", screens[4]);
		Assert.DoesNotContain("mcPopupIngame", screens[5]);
		Assert.Contains("btStartGame", screens[5]);
		Assert.False(Paused());
	}

	[Fact]
	public void PagePauseSwapsButtonsStopsFlyersAndResumeRestartsThem()
	{
		// The page's OnPause arrives at 4.9 s. A second later btPlay resumes the game, and the
		// page's OnResume follows.
		string output = Run(InLevel3 + "wait 4.9\nsend Interface OnPause\nscreen\nwait 1\nscreen\nclick btPlay\nscreen\n"
			+ "send Interface OnResume\nframes 2\nscreen\n");
		string[] screens = output.Split("screen: ");
		Assert.Contains("btPlay [", screens[1]);
		Assert.DoesNotContain("btPause", screens[1]);
		Assert.Contains("tfPopup \"Game paused\"", screens[1]);
		Assert.DoesNotContain("mcSvolazSmallBigFadeClass", screens[1]);
		// Captures a flyer's name and frame, e.g. "mcSvolazScoreLeftToRightClass [12". Seeing the
		// same text one second later proves its animation stood still.
		string flyer = Regex.Match(screens[1], @"mcSvolazScoreLeftToRightClass \[\d+").Value;
		// Guards against no flyer on screen, where the Contains below would pass with an empty
		// string.
		Assert.NotEqual("", flyer);
		Assert.Contains(flyer, screens[2]);
		// Play resumes the game; the buttons swap back only when the page says OnResume.
		Assert.DoesNotContain("mcPopupIngame", screens[3]);
		Assert.Contains("btPlay [", screens[3]);
		Assert.False(Paused());
		Assert.Contains("btPause", screens[4]);
		Assert.Contains("mcSvolazSmallBigFadeClass", screens[4]);
		// With "]" added, the exact frozen frame must be gone after the restart.
		Assert.DoesNotContain(flyer + "]", screens[4]);
	}

	[Fact]
	public void SoundButtonsInGameStopAndRestartTheMusic()
	{
		// Over the nav bar the cursor replaces the crosshair; leaving it brings the crosshair back.
		string output = Run(InLevel3 + "hover mcNavBarIngame\nclick btSoundOn\nscreen\nclick btSoundOff\nleave mcNavBarIngame\nscreen\n");
		string[] screens = output.Split("screen: ");
		// btSoundOn stops the in-game music before the first dump, and btSoundOff starts it again.
		Assert.Contains("[sound] stop ingame_music", screens[0]);
		Assert.Contains("btSoundOff", screens[1]);
		Assert.DoesNotContain("btSoundOn", screens[1]);
		Assert.DoesNotContain("mcCrosshairClass", screens[1]);
		Assert.Contains("[sound] ingame_music", screens[1]);
		Assert.Contains("btSoundOn", screens[2]);
		Assert.Contains("mcCrosshairClass", screens[2]);
		Assert.False(Screen.showCursor);
		Assert.True(SoundsManager.Instance.SoundsActive && SoundsManager.Instance.MusicActive);
	}

	[Fact]
	public void RemovingAPopupWhenNoneIsOpenHidesTheCursorAndReturnsNothing()
	{
		// RemovePopup with nothing open logs no error and brings the crosshair back.
		string output = Run(InLevel3 + "wait 1\nsend Interface RemovePopup\nscreen\n");
		Assert.DoesNotContain("[error]", output);
		Assert.Contains("mcCrosshairClass", output.Split("screen: ")[1]);
		Assert.False(Screen.showCursor);
		Assert.Null(Play.Interface().RemovePopup());
	}

	[Fact]
	public void AnOpenPopupMovesToTheTopAndTutorialsNeverPause()
	{
		// A fresh level 1, so the tutorial sits at the bottom of the stack.
		Run("frames 5\nclick btPlaySP\nwait 2\n", "");
		ZG_Interface ui = Play.Interface();
		Assert.False(Paused());
		ui.ShowPopup("paused");
		ui.ShowPopup("quit");
		// Showing "paused" again moves it to the top instead of adding a second entry. The
		// removals yield paused, quit and tutorial, then null once the stack is empty.
		ui.ShowPopup("paused");
		Assert.True(Paused());
		Assert.Equal("paused", ui.RemovePopup());
		Assert.Equal("quit", ui.RemovePopup());
		Assert.Equal("tutorial", ui.RemovePopup());
		Assert.Null(ui.RemovePopup());
		// Shown alone, "popup_tutorial" leaves time running.
		ui.ShowPopup("popup_tutorial");
		Assert.False(Paused());
	}
}
