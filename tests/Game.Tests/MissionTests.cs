using System.IO;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using Xunit;

// [missions]: each level's side mission completes and fails by playing; the box, the sounds, the reward's +5000.
public class MissionTests
{
	// Starts level n as a player would (level 1 fresh with its tutorial, the others from saved progress), then plays
	// the rest of the script from the moment gameplay starts.
	static string Run(int level, string play)
	{
		if (level == 1)
		{
			return Play.Run(Play.Level1 + play);
		}
		return Play.Run("frames 5\nclick btContinueSP\nwait 3\nclick btStartGame\n" + play, "--prefs", Play.Prefs("cl=" + (level - 1) + "\n"));
	}

	static int Count(string text, string part)
	{
		return text.Split(part).Length - 1;
	}

	static MovieClip Box()
	{
		return Play.Interface().Ingame.getChildByName<MovieClip>("mcSideMission");
	}

	// The run's one result: its sound once, the other sound never, and the box showing it.
	static void AssertMission(string output, bool done)
	{
		Assert.Equal(1, Count(output, done ? "[sound] side_mission_completed" : "[sound] side_mission_failed"));
		Assert.DoesNotContain(done ? "[sound] side_mission_failed" : "[sound] side_mission_completed", output);
		Assert.Equal(done ? 1 : 2, Box().getChildByName<MovieClip>("mcCheck").currentFrame);
		Assert.Equal(done ? "Side mission completed!" : "Side mission failed", Box().getChildByName<TextField>("tfSideMissionTitle").text);
	}

	[Fact]
	public void LevelOneEveryDroneKilledOrOneEscaping()
	{
		AssertMission(Run(1, "mouse 367 328\nwait 3.5\ndown\nwait 5\nmouse 432 328\nwait 5\nmouse 367 328\nwait 4\nup\n"), true);
		// Two drones get away: the first escape fails the mission, the second changes nothing.
		string output = Run(1, "wait 20\n");
		AssertMission(output, false);
		Assert.Equal(1, Count(output, "ACHIEVEMENTS FAILED DRONES"));
	}

	[Fact]
	public void LevelTwoEveryTurretKilledOrOneEscaping()
	{
		AssertMission(Run(2, "mouse 383 362\nwait 3.5\ndown\nwait 1\nup\nwait 9\ndown\nwait 1\nup\n"), true);
		AssertMission(Run(2, "wait 10\n"), false);
	}

	[Fact]
	public void LevelThreeEveryMoneyBonusTakenOrOneMissed()
	{
		// The second money bonus sits at x = -2: one step left to take it, one right to come back.
		AssertMission(Run(3, "wait 9\nkey left\nwait 2\nkey right\nwait 11\n"), true);
		AssertMission(Run(3, "wait 12\n"), false);
	}

	static string Text(string name)
	{
		return ((TextField)Play.Find(name)).text;
	}

	[Fact]
	public void LevelFourFinishedWithoutFiringAddsFiveThousandAndAShotFailsItOnce()
	{
		// The stored done flag is read, but each level start clears it for that level, and nothing saves it.
		string prefs = Play.Prefs("cl=3\nlev4_NO_FIRE=1\n");
		Play.Run("frames 5\n", "--prefs", prefs);
		Assert.True(GameObject.Find("GameManagers").GetComponent<ZG_Achievements>().IsAchievementDone(3, ZG_Achievements.AchievementType.NO_FIRE));
		string output = Play.Run("frames 5\nclick btContinueSP\nwait 3\nclick btStartGame\nwait 21.5\n", "--prefs", prefs);
		AssertMission(output, true);
		// The box fades 1.5 s after the result, in about half a second.
		Play.Frames(0.7f);
		Assert.Equal(1f, Box().alpha);
		Play.Frames(1f);
		Assert.True(Box().alpha <= 0f);
		Play.Frames(3f);
		Assert.Equal(ZG_Interface.RewardPage, Play.Interface().State);
		Assert.Equal("Side mission completed!", Text("tfSideMissionLabel"));
		Assert.Equal("5000", Text("tfSideMissionScore"));
		int parts = int.Parse(Text("tfCurrentScore")) + int.Parse(Text("tfEnergyScore")) + int.Parse(Text("tfAccuracyScore"));
		Assert.Equal(parts + 5000, int.Parse(Text("tfTotalScore")));
		Assert.Equal(new string[] { "lev4_NO_FIRE=1" }, System.Array.FindAll(File.ReadAllLines(prefs), l => l.StartsWith("lev")));

		// A second shot of the same run changes nothing.
		output = Run(4, "wait 3\ndown\nup\nwait 1\ndown\nup\nwait 1\n");
		AssertMission(output, false);
		Assert.Equal(1, Count(output, "ACHIEVEMENTS FAILED SHOOTS"));
	}

	[Fact]
	public void LevelFiveEveryKamikazeKilledOrOneEscaping()
	{
		AssertMission(Run(5, "mouse 377 336\nwait 3.8\ndown\nwait 1\nup\nwait 9\ndown\nwait 1\nup\n"), true);
		AssertMission(Run(5, "wait 7\n"), false);
	}

	[Fact]
	public void LevelSixFinishedWithoutEnergyPackOrHealthAlarm()
	{
		AssertMission(Run(6, "wait 22\n"), true);
		// A level that ends in any state but HappySad rolls the mission back.
		GameObject.Find("GameManagers").SendMessage("OnLevelEnd");
		Assert.False(GameObject.Find("GameManagers").GetComponent<ZG_Achievements>().IsAchievementDone(5, ZG_Achievements.AchievementType.NO_ENERGY_PACK));
		// Two steps right take the energy pack at x = 4; the failed box fades once the level is finished.
		AssertMission(Run(6, "wait 5\nkey right\nwait 0.2\nkey right\nwait 5\n"), false);
		Assert.Equal(1f, Box().alpha);
		Play.Frames(12f);
		Assert.True(Box().alpha <= 0f);
		// Health under half sounds the alarm, which fails it too.
		string output = Run(6, "wait 3\nsend Player OnNotifyHitHealthBar 60.0\n");
		AssertMission(output, false);
		Assert.Contains("ACHIEVEMENTS FAILED HEALTH", output);
	}

	[Fact]
	public void LevelSevenFinishedWithoutTouchingAnObstacle()
	{
		// The rock sits on the centre line: one step right passes beside it.
		AssertMission(Run(7, "wait 7\nkey right\nwait 15\n"), true);
		AssertMission(Run(7, "wait 17\n"), false);
	}

	[Fact]
	public void OnlyTheFirstEscapeOfTheCheckedClassDuringGameplayFailsTheMission()
	{
		Play.Run("frames 5\nclick btContinueSP\nwait 3\n", "--prefs", Play.Prefs("cl=4\n"));
		StringWriter log = new StringWriter();
		Engine.Log = log;
		GameObject managers = GameObject.Find("GameManagers");
		managers.SendMessage("OnEnemyAlive", EnemyManager.EnemyClasses.kamikaze);
		Engine.PressKey("space");
		Play.Frames(0.5f);
		managers.SendMessage("OnEnemyAlive", EnemyManager.EnemyClasses.small);
		Assert.DoesNotContain("FAILED", log.ToString());
		managers.SendMessage("OnEnemyAlive", EnemyManager.EnemyClasses.kamikaze);
		managers.SendMessage("OnEnemyAlive", EnemyManager.EnemyClasses.kamikaze);
		Assert.Equal(1, Count(log.ToString(), "ACHIEVEMENTS FAILED KAMIKAZE"));
		Assert.Equal(1, Count(log.ToString(), "[sound] side_mission_failed"));
	}
}
