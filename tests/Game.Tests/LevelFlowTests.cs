/*
 * Runs the game through scripted input and checks each stage of a level's flow. It covers loading
 * over the slideshow, the tutorial and start, the flight and its progress bar, and a finish,
 * timeout or death. It then checks the reward, retry and final pages, the saved preferences and
 * the next level. Most tests split the run's output on "screen: ", so element 0 holds the output
 * before the first printed screen and each later element begins with one screen.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;
using Xunit;

// [levelflow]: loading, slideshow, tutorial, start, flight to the teleport, rewards, next level, final reward, retry.
public class LevelFlowTests
{
	// A fresh start: the start page, Play, level 1 with its tutorial.
	const string Level1 = "frames 5\nclick btPlaySP\nwait 3\n";

	/// <summary>
	/// The game manager component on the GameManagers object, looked up fresh at each call.
	/// </summary>
	static ZG_GameManager Manager()
	{
		return GameObject.Find("GameManagers").GetComponent<ZG_GameManager>();
	}

	/// <summary>
	/// The camera manager's current state, read from the object tagged MainCamera.
	/// </summary>
	static ZG_CameraManager.CamStates CamState()
	{
		return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<ZG_CameraManager>().CamState;
	}

	// The number a text field of that name shows on a printed screen.
	static int Number(string screen, string field)
	{
		// Skips the field name plus a space and an opening quote, reads up to the closing quote,
		// and drops a trailing percent sign. For example, tfLoading "10%" gives 10.
		int start = screen.IndexOf(field + " \"") + field.Length + 2;
		return int.Parse(screen.Substring(start, screen.IndexOf('"', start) - start).TrimEnd('%'));
	}

	[Fact]
	public void FreshStartLoadsLevelOneOverTheSlideshowAndTheTutorialLeadsToTheFlight()
	{
		// The first screen is printed right after the click, while loading shows 10 %. The second
		// comes 1 s later, with level 1 up behind its tutorial.
		string[] screens = Play.Run("frames 5\nclick btPlaySP\nscreen\nwait 1\nscreen\n").Split("screen: ");
		Assert.Contains("tfLoading \"10%\"", screens[1]);
		Assert.Contains("mcLoading [10]", screens[1]);
		Assert.StartsWith("level_1", screens[2]);
		Assert.Contains("btPlayTutorial", screens[2]);
		Assert.DoesNotContain("btStartGame", screens[2]);
		Assert.Equal(ZG_CameraManager.CamStates.slideshow, CamState());
		Animation slides = GameObject.Find("SlideshowRef").animation;
		// Takes the slide clip playing now. After 3 s it has stopped, but another clip plays, and
		// the camera sits on the slideshow object.
		string playing = slides.Cast<AnimationState>().First(a => slides.IsPlaying(a.name)).name;
		Play.Frames(3f);
		Assert.False(slides.IsPlaying(playing));
		Assert.True(slides.isPlaying);
		Assert.Equal(slides.transform.position, GameObject.FindGameObjectWithTag("MainCamera").transform.position);

		// The interface's play press while the tutorial shows only closes it: the flight waits for the next press.
		Play.Run(Level1);
		// The interface's play press comes as a broadcast here, standing for a click while the
		// tutorial is open.
		LevelRoot.Instance.BroadcastMessage("OnInterfacePlayPressed", 0f);
		Play.Frames(0.5f);
		Assert.False(Play.Interface().TutorialVisible);
		Assert.NotEqual(ZG_GameManager.GameStates.Running, Manager().GameState);

		string output = Play.Run(Level1 + "click btPlayTutorial\nscreen\nclick btStartGame\n");
		string tutorialDone = output.Split("screen: ")[1];
		Assert.DoesNotContain("mcPopupTutorial", tutorialDone);
		Assert.Contains("tfClicktoStartLabel \"Destroy every drone.\"", tutorialDone);
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		PlayerAnimations anims = player.GetComponent<PlayerAnimations>();
		PlayerKinematics kinematics = player.GetComponent<PlayerKinematics>();
		Assert.Equal(ZG_GameManager.GameStates.Running, Manager().GameState);
		Assert.Equal(ZG_CameraManager.CamStates.follow, CamState());
		// OnStartGameplay reached the level's player and the kept managers under the level root.
		Assert.Equal(PlayerAnimations.AnimState.LoopStartToIdle, anims.FSMState);
		CheatsManager cheats = GameObject.Find("GameManagers").GetComponent<CheatsManager>();
		// The field is private, so reflection reads it to prove the cheats manager holds this
		// level's player.
		Assert.Same(player, typeof(CheatsManager).GetField("player", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cheats));
		// The flight starts at 70 % of LoopStartToStay, then the animation settles in Idle.
		AnimationState loopToStay = anims.playerAnimation["LoopStartToStay"];
		// The player stays still while LoopStartToStay is below 0.75. The flight begins between
		// 0.7 and 0.85 of the clip.
		while (kinematics.LinearVelocity == 0f)
		{
			Assert.True(loopToStay.normalizedTime < 0.75f);
			Play.Frames(Program.Step);
		}
		Assert.InRange(loopToStay.normalizedTime, 0.7f, 0.85f);
		Play.Frames(1f);
		Assert.Equal(PlayerAnimations.AnimState.Idle, anims.FSMState);
		Vector3 camera = GameObject.FindGameObjectWithTag("MainCamera").transform.position;
		// In follow mode the camera sits 8 behind the player and 2 up.
		Assert.Equal(player.transform.position.z - 8f, camera.z, 2);
		Assert.Equal(2f, camera.y, 2);
	}

	[Fact]
	public void FlightToTheTeleportFinishesTheLevelOnTheRewardPage()
	{
		// Two space presses start the flight. The objective label shows after 3 s and is replaced
		// by the half-way label 9 s later.
		string[] screens = Play.Run(Level1 + "key space\nkey space\nwait 3\nscreen\nwait 9\nscreen\n").Split("screen: ");
		Assert.Contains("tfLabel \"Reach the teleport!\"", screens[1]);
		Assert.Contains("tfLabel \"Half way there!\"", screens[2]);
		Assert.DoesNotContain("Reach the teleport!", screens[2]);
		MovieClip progress = Play.Interface().Ingame.getChildByName<MovieClip>("mcProgressBar").getChildByName<MovieClip>("mcPlayerCheck");
		int share = (int)(Manager().GetPlayerTrackPerc() * 100f);
		Assert.InRange(share, 50, 60);
		// The progress clip's frame is the track share in percent, truncated, give or take one.
		Assert.InRange(progress.currentFrame, share - 1, share);

		// After 9.5 s more the level has finished. 3 s later the hero bar has faded out and the
		// fader sits on top at full alpha, still on the in-game page.
		Play.Frames(9.5f);
		Assert.Equal(ZG_GameManager.GameOverTypes.Finished, Manager().GameOverType);
		Assert.Equal(ZG_CameraManager.CamStates.newHappy, CamState());
		Play.Frames(3f);
		Assert.True(Play.Interface().Ingame.getChildByName<MovieClip>("mcBarHero").alpha <= 0f);
		Stage stage = MovieClipOverlayCameraBehaviour.instance.stage;
		DisplayObject top = stage.getChildAt(stage.numChildren - 1);
		Assert.Equal("mcUIFader", top.name);
		Assert.Equal(1f, top.alpha);
		Assert.Equal(ZG_Interface.IngamePage, Play.Interface().State);
		Play.Frames(1.5f);
		// 1.5 s later the empty scene has loaded with the reward page, and the fader has been
		// removed from the stage.
		Assert.Equal("empty_scene", Application.loadedLevelName);
		Assert.Equal(ZG_Interface.RewardPage, Play.Interface().State);
		Assert.Null(top.parent);
	}

	[Fact]
	public void SessionTimeRunsDownWhilePlayingThenTimesOut()
	{
		// With 5 s left (the game manager's short-time message), the run times out 5 s later.
		Play.Run(Level1 + "key space\nkey space\nwait 1\nsend GameManagers CheatGamplayLittleTime\nwait 4.5\n");
		Assert.InRange(Manager().GameplayTime, 0.1f, 1f);
		Assert.Equal(ZG_GameManager.GameOverTypes.None, Manager().GameOverType);
		Play.Frames(1f);
		Assert.Equal(ZG_GameManager.GameOverTypes.Timeout, Manager().GameOverType);
		Assert.Equal(ZG_GameManager.GameStates.HappySad, Manager().GameState);
		Assert.True(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerAnimations>().IsTimeout);
	}

	[Fact]
	public void RewardPageSumsSavesAndContinueLoadsTheNextLevel()
	{
		// cl=1 continues at level 2. ts and bs are the saved total and best scores.
		string prefs = Play.Prefs("cl=1\nts=1000\nbs=1500\n");
		string[] screens = Play.Run("frames 5\nclick btContinueSP\nwait 3\nclick btStartGame\nwait 25.5\nscreen\nkey space\nwait 3\nscreen\n",
			"--prefs", prefs).Split("screen: ");
		string reward = screens[1];
		Assert.Contains("tfLevelLabel \"Level 2 completed!\"", reward);
		Assert.Contains("tfSideMissionLabel \"Side mission failed\"", reward);
		int score = Number(reward, "tfCurrentScore");
		Assert.Equal(1200, score);
		int energy = Number(reward, "tfEnergyValue");
		Assert.Equal(energy * 10, Number(reward, "tfEnergyScore"));
		int total = Number(reward, "tfTotalScore");
		// Worked sum: the total is the level score plus ten per energy point plus the accuracy
		// score.
		Assert.Equal(score + energy * 10 + Number(reward, "tfAccuracyScore"), total);
		string[] saved = File.ReadAllLines(prefs);
		Assert.Contains("cl=2", saved);
		Assert.Contains("ts=" + total, saved);
		// The saved level moves to 2, ts becomes this total, and bs keeps the larger of the old
		// best and the total.
		Assert.Contains("bs=" + System.Math.Max(1500, total), saved);

		// The next level opens without its tutorial and shows the total as its score.
		Assert.StartsWith("level_3", screens[2]);
		Assert.DoesNotContain("mcPopupTutorial", screens[2]);
		Assert.Contains("tfScore \"" + total + "\"", screens[2]);
	}

	[Fact]
	public void AfterLevelSevenTheFinalRewardAndPlayAgainResetProgress()
	{
		// cl=6 continues at level 7, the last one.
		string prefs = Play.Prefs("cl=6\nts=2000\nbs=2500\n");
		string output = Play.Run("frames 5\nclick btContinueSP\nwait 3\nclick btStartGame\nwait 25.5\nscreen\nclick btRewardContinue\nscreen\n"
			+ "wait 3\nclick btPlayAgain\nwait 1\nscreen\n", "--prefs", prefs);
		string[] screens = output.Split("screen: ");
		Assert.Contains("tfLevelLabel \"Level 7 completed!\"", screens[1]);
		int total = Number(screens[1], "tfTotalScore");
		// The second screen is the final reward with the same total, after the end-game jingle and
		// the highscore save.
		Assert.Contains("tfLevelLabel \"All levels completed!\"", screens[2]);
		Assert.Contains("tfTotalScore \"" + total + "\"", screens[2]);
		Assert.Contains("[sound] end_game_jingle", screens[1]);
		Assert.Contains("[page] SaveHighscore(" + total + ")", screens[1]);
		Assert.DoesNotContain("btContinueSP", screens[3]);
		Assert.Equal(ZG_Interface.StartPage, Play.Interface().State);
		string[] saved = File.ReadAllLines(prefs);
		// Playing again resets the level and total to 0 but keeps the best score. The start page
		// then has no continue button.
		Assert.Contains("cl=0", saved);
		Assert.Contains("ts=0", saved);
		Assert.Contains("bs=" + System.Math.Max(2500, total), saved);
	}

	[Fact]
	public void DeathOpensTheRetryPageWithTryAgainAndMenu()
	{
		// The last level's energy runs out on its two obstacles: the rock straight ahead, then the pillar two steps
		// to the left, after the money bonus is taken (score 200).
		string death = "key space\nwait 17\nkey left\nkey left\nwait 8\n";
		// The death script runs twice: once on the first try, then again after Try again reloads
		// level 7. Both runs score 200 and save that as a highscore. Menu then returns to the
		// start page.
		string[] screens = Play.Run("frames 5\nclick btContinueSP\nwait 3\n" + death + "screen\nclick btTryAgain\nwait 3\nscreen\n" + death
			+ "click btMenu\nwait 1\nscreen\n", "--prefs", Play.Prefs("cl=6\n")).Split("screen: ");
		Assert.Contains("[sound] sad_jingle", screens[0]);
		Assert.Contains("tfLevelLabel \"Mission failed\"", screens[1]);
		Assert.Contains("tfTotalScore \"200\"", screens[1]);
		Assert.Contains("[page] SaveHighscore(200)", screens[0]);
		Assert.StartsWith("level_7", screens[2]);
		Assert.Contains("[page] SaveHighscore(200)", screens[2]);
		Assert.Contains("btPlaySP", screens[3]);
		Assert.Equal(ZG_Interface.StartPage, Play.Interface().State);
		Assert.Equal(ZG_GameManager.GameOverTypes.NoEnergy, Manager().GameOverType);
	}

	[Fact]
	public void KeypadSevenEightNineOpenRewardRetryAndFinalPages()
	{
		// Keypad keys jump straight to the reward, retry and final pages from a running flight.
		// Each page is printed once, and the run follows the reward's continue into level 2 and a
		// Try again on it.
		string output = Play.Run(Level1 + "key space\nkey space\nwait 1\nkey Keypad7\nkey Keypad9\nwait 1\nscreen\n"
			+ "click btRewardContinue\nwait 3\nclick btStartGame\nwait 1\nkey Keypad8\nwait 1\nscreen\n"
			+ "click btTryAgain\nwait 3\nclick btStartGame\nwait 1\nkey Keypad9\nwait 1\nscreen\n");
		string[] screens = output.Split("screen: ");
		Assert.Contains("tfLevelLabel \"Level 1 completed!\"", screens[1]);
		Assert.StartsWith("level_2", screens[2]);
		Assert.Contains("tfLevelLabel \"Mission failed\"", screens[2]);
		// The retry page for level 2 logs the achievements level id as 1.
		Assert.Contains("ACHIEVEMENTS LEVEL ID = 1", screens[2]);
		Assert.StartsWith("level_2", screens[3]);
		Assert.Contains("tfLevelLabel \"All levels completed!\"", screens[3]);
	}

	[Fact]
	public void SpaceOnTheRetryPageDoesNothingWhileItsHelpIsOpen()
	{
		// Keypad8 opens the retry page, and its help is opened before space is pressed. The reward
		// exit is logged only after Back and a second space, which return to the game.
		string output = Play.Run(Level1 + "key space\nkey space\nwait 1\nkey Keypad8\nwait 1\nclick btHelp\nkey space\nwait 1\nscreen\n"
			+ "click btBack\nkey space\nwait 1\nscreen\n");
		string[] screens = output.Split("screen: ");
		Assert.Contains("mcRewNegAnim", screens[1]);
		Assert.Contains("tfHelp1", screens[1]);
		Assert.DoesNotContain("ON REWARD EXIT", screens[0]);
		Assert.Contains("ON REWARD EXIT", screens[1]);
		Assert.Contains("mcIngameClass", screens[2]);
	}

	[Fact]
	public void TrackShareRunsToLevelEndAndNinetyFivePercentFinishes()
	{
		// The asserted values fit a share of z / 400. z 100 gives 0.25. z 379 gives 0.9475, frame
		// 94, and no finish. z 381 gives 0.9525, which finishes the level.
		Play.Run(Level1);
		Transform player = GameObject.FindGameObjectWithTag("Player").transform;
		MovieClip progress = Play.Interface().Ingame.getChildByName<MovieClip>("mcProgressBar").getChildByName<MovieClip>("mcPlayerCheck");
		player.position = new Vector3(0f, 0f, 100f);
		Assert.Equal(0.25f, Manager().GetPlayerTrackPerc(), 4);
		Play.Frames(Program.Step);
		Assert.Equal(25, progress.currentFrame);
		player.position = new Vector3(0f, 0f, 379f);
		Play.Frames(Program.Step);
		Assert.Equal(94, progress.currentFrame);
		Assert.Equal(ZG_GameManager.GameOverTypes.None, Manager().GameOverType);
		player.position = new Vector3(0f, 0f, 381f);
		Play.Frames(Program.Step);
		Assert.Equal(ZG_GameManager.GameOverTypes.Finished, Manager().GameOverType);
	}

	[Fact]
	public void NextLevelAdvancesAndReportsTheLastLevel()
	{
		// Runs without a loaded scene. The log goes to a null writer, and only a prefs file is
		// set.
		Engine.Reset();
		Engine.Log = TextWriter.Null;
		Engine.PrefsFile = Play.Prefs("cl=5\n");
		ZG_Interface.PlayerPersistentData data = new ZG_Interface.PlayerPersistentData();
		// From cl=5, the first advance reports false with current level 6. The second reports true
		// and reaches LevelsCount.
		Assert.False(data.NextLevel());
		Assert.Equal(6, data.GetCurrentLevel());
		Assert.True(data.NextLevel());
		Assert.Equal(ZG_Interface.LevelsCount, data.GetCurrentLevel());
	}
}
