/*
 * Plays short scripted runs and checks the player's health against the interface. Hits, heals and
 * bonuses change HealthValue at once, and the yellow bar's frame follows it. The red bar trails
 * behind through FakeHealtValue. Collisions set the collision type, the hit animation and the
 * camera shake, and steering shows in the boosters and turn clips. Running out of health ends the
 * enemies' fire.
 */
using System.IO;
using pumpkin.display;
using UnityEngine;
using Xunit;

// [health]: the player's health, the energy bars and flyers, bonuses, obstacles, steering, death.
public class HealthTests
{
	static GameObject Player { get { return GameObject.Find("Player"); } }
	static HealthManager Health { get { return Player.GetComponent<HealthManager>(); } }
	static Animation Ship { get { return Player.GetComponent<PlayerAnimations>().playerAnimation; } }

	// The visible clip of that name on the interface stage.
	static MovieClip Clip(string name)
	{
		// The explicit cast throws if the found display object is not a MovieClip.
		return (MovieClip)Play.Find(name);
	}

	[Fact]
	public void EnemyBulletTakesItsDamageAndMovesTheBarsThenLowHealthIsTold()
	{
		// cl=1 starts on the level that opens with the two-gun turret, whose shots hit the player
		// head on.
		string output = Play.Run(Play.Continue + "wait 6\n", "--prefs", Play.Prefs("cl=1\n"));
		// Each turret bullet takes a multiple of 10, so health stays on a multiple of 10 below
		// 100.
		Assert.True(Health.HealthValue < 100f && Health.HealthValue % 10f == 0f, "turret bullets hit: " + Health.HealthValue);
		Assert.Equal(PlayerKinematics.CollisionTypes.shot, Player.GetComponent<PlayerKinematics>().LastCollisionType);
		// The turret's shots come at the player head on.
		Assert.Equal(PlayerKinematics.ShotDirections.center, Player.GetComponent<PlayerKinematics>().ShotDirection);
		// The yellow bar shows health directly, one frame per point.
		Assert.Equal((int)Health.HealthValue, Clip("mcEnergyYellowBar").currentFrame);
		// Right after the hits the red bar is still full. It only catches up to health/100 after
		// some delay.
		Assert.Equal(1f, Clip("mcEnergyRedBar").scaleX);
		// The bullets that hit are used up: their colliders are off until they are fired again.
		Assert.False(GameObject.Find("Bullet_0").collider.enabled);
		Play.Frames(2.5f);
		Assert.Equal(Health.HealthValue / 100f, Clip("mcEnergyRedBar").scaleX, 3);

		StringWriter log = Play.Listen();
		// The first message drops health to exactly 45 and the second to 25. Across both, the
		// low-health achievement is logged once and the blinking "Low energy!" label shows.
		Player.SendMessage("OnNotifyHitHealthBar", Health.HealthValue - 45f);
		Play.Frames(0.1f);
		Player.SendMessage("OnNotifyHitHealthBar", 20f);
		Play.Frames(0.1f);
		Assert.Equal(1, Play.Count(log.ToString(), "Achievements OnPlayerHealthLow"));
		Assert.Equal("Low energy!", Clip("mcSvolazFastBlinkClass").getChildByName<MovieClip>("mcText").getChildByName<pumpkin.text.TextField>("tfLabel").text);
	}

	[Fact]
	public void BonusesAreTakenOnceForScoreEnergyAndTheirSounds()
	{
		// 40 off first, then the money on the centre line, then two steps right to the energy at x 4.
		string[] output = Play.Run(Play.Level1 + "send Player OnNotifyHitHealthBar 40.0\nwait 5\nscreen\nwait 0.5\nkey right\nkey right\nwait 3.5\n").Split("screen: ");
		Assert.Contains("mcSvolazScoreLeftToRightClass", output[1]);
		Assert.Contains("tfLabel \"200\"", output[1]);
		Assert.Equal(200, GameObject.Find("GameManagers").GetComponent<ZG_GameManager>().Score);
		Assert.Equal(85f, Health.HealthValue);
		Assert.Equal(85f, Health.FakeHealtValue);
		Assert.Equal(0.85f, Clip("mcEnergyRedBar").scaleX, 3);
		Assert.Equal(85, Clip("mcEnergyYellowBar").currentFrame);
		Assert.Equal(1, Play.Count(output[0] + output[1], "[sound] bonus_money"));
		Assert.Equal(1, Play.Count(output[0] + output[1], "[sound] bonus_energy"));
		foreach (Bonus bonus in GameObject.FindGameObjectWithTag("BonusManager").GetComponentsInChildren<Bonus>(true))
		{
			// On the taken path, only bonuses before z 150 count: those on x 0 below z 80 and
			// those on x 4 after. Every other bonus must still be active and untaken.
			bool taken = bonus.transform.position.z < 150f && bonus.transform.position.x == (bonus.transform.position.z < 80f ? 0f : 4f);
			Assert.Equal(taken, bonus.playerTookMe);
			Assert.Equal(!taken, bonus.gameObject.active);
		}
	}

	// Puts an object where the player will be after one more frame, offset across the track, and runs that frame.
	static void MeetPlayer(GameObject thing, float across)
	{
		// The z offset is one frame of travel at 20 units a second. The across offset then decides
		// which side of the player is hit.
		thing.transform.position = Player.transform.position + new Vector3(across, 0f, 20f * Program.Step);
		Play.Frames(Program.Step);
	}

	[Fact]
	public void ObstaclesHitOrPassBesideShakingTheCamera()
	{
		// The rock at z 280 is met on the centre line; one step left, the pillar at x -4 passes beside.
		string output = Play.Run(Play.Level1 + "wait 16.2\nkey left\nwait 1\n");
		// The frontal rock takes 20, from 100 to 80.
		Assert.Equal(80f, Health.HealthValue);
		Assert.Equal(PlayerKinematics.CollisionTypes.obstacleFront, Player.GetComponent<PlayerKinematics>().LastCollisionType);
		// The collision logs its achievement and then the pass_by sound, in that order.
		Assert.Contains("Achievements OnPlayerCollided\n[sound] pass_by", output);
		Assert.DoesNotContain("avoid_obstacle", output);

		Transform cam = GameObject.FindGameObjectWithTag("MainCamera").transform;
		StringWriter log = Play.Listen();
		for (int i = 0; i < 60 && !log.ToString().Contains("avoid_obstacle"); i++)
		{
			// The camera height stays at 2 until the pillar passing beside logs avoid_obstacle.
			Assert.Equal(2f, cam.position.y);
			Play.Frames(Program.Step);
		}
		Assert.Equal(1, Play.Count(log.ToString(), "avoid_obstacle"));
		Play.Frames(Program.Step);
		// The frame after avoid_obstacle shows the shake. It has settled back to 2 within 0.5 s,
		// and passing beside costs no health.
		Assert.NotEqual(2f, cam.position.y);
		Play.Frames(0.5f);
		Assert.Equal(2f, cam.position.y);
		Assert.Equal(80f, Health.HealthValue);

		// Beside the player (where the left collider follows it) only other things count.
		GameObject bullet = BulletManager.Instance.GetUnusedEnemyBullet();
		GameObject bonus = GameObject.FindGameObjectWithTag("BonusManager").GetComponentsInChildren<Bonus>(true)[5].gameObject;
		bonus.active = true;
		GameObject crate = GameObject.CreatePrimitive(PrimitiveType.Cube);
		foreach (GameObject thing in new GameObject[] { bullet, bonus, crate })
		{
			// x -1.6 and 1.5 short of the next position place each thing on the player's left
			// side. A bullet and a bonus leave the avoid count at 1, and only the crate raises it
			// to 2.
			thing.transform.position = Player.transform.position + new Vector3(-1.6f, 0f, 20f * Program.Step - 1.5f);
			Play.Frames(Program.Step);
			Assert.Equal(thing == crate ? 2 : 1, Play.Count(log.ToString(), "avoid_obstacle"));
		}
	}

	[Fact]
	public void HitAnimationFitsTheCollisionAndTheShotsSide()
	{
		Play.Run(Play.Level1 + "wait 5\n");
		PlayerKinematics kinematics = Player.GetComponent<PlayerKinematics>();
		GameObject rock = GameObject.Find("Rock");
		// Pairs of offset and expected clip. The first three go to bullets, the last three to the
		// rock. Both sides use HitLeft and HitRight, while centre hits use Hit1 for a shot and
		// Hit2 for an obstacle.
		object[] cases = { -0.8f, "HitLeft", 0f, "Hit1", 0.8f, "HitRight", -0.9f, "HitLeft", 0f, "Hit2", 0.9f, "HitRight" };
		for (int i = 0; i < cases.Length; i += 2)
		{
			GameObject thing = rock;
			if (i < 6)
			{
				thing = BulletManager.Instance.GetUnusedEnemyBullet();
				// Used bullets keep their colliders off, so it is switched on here for the hit to
				// count.
				thing.collider.enabled = true;
			}
			MeetPlayer(thing, (float)cases[i]);
			Assert.Equal(i < 6, kinematics.LastCollisionType == PlayerKinematics.CollisionTypes.shot);
			Assert.True(Ship.IsPlaying((string)cases[i + 1]), (string)cases[i + 1]);
			// 0.8 s is enough for each hit clip to return to Idle before the next case.
			Play.Frames(0.8f);
			Assert.True(Ship.IsPlaying("Idle"));
		}
		// The six hits cost 90 together, leaving 10.
		Assert.Equal(10f, Health.HealthValue);
	}

	[Fact]
	public void SteeringMovesAcrossWithBoosterRocketsAndQueuedTurns()
	{
		string output = Play.Run(Play.Level1 + "wait 2\nkey left\n");
		BoostersManager boosters = Player.GetComponent<BoostersManager>();
		// Turning left fires the right booster only, together with the rockets sound as the last
		// output.
		Assert.True(boosters.rightBooster.gameObject.active);
		Assert.False(boosters.leftBooster.gameObject.active);
		Assert.EndsWith("[sound] rockets\n", output);
		Assert.True(Ship.IsPlaying("TurnLeft"));
		Play.Frames(0.14f);
		Assert.False(boosters.rightBooster.gameObject.active || boosters.leftBooster.gameObject.active);

		// A second turn during the first waits for it to end, then plays the clip again.
		Play.Frames(0.16f);
		float played = Ship["TurnLeft"].normalizedTime;
		Engine.PressKey("left");
		Play.Frames(Program.Step);
		Assert.True(Ship["TurnLeft"].normalizedTime > played);
		Play.Frames(0.3f);
		Assert.True(Ship.IsPlaying("TurnLeft") && Ship["TurnLeft"].normalizedTime < 0.5f);
		Play.Frames(0.5f);
		Assert.True(Ship.IsPlaying("Idle"));
		// After both presses the ship rests at x -4.
		Assert.Equal(-4f, Player.transform.position.x);
	}

	[Fact]
	public void EmptyHealthKillsThePlayerAndStopsTheEnemiesFire()
	{
		// On the turret level, a 100 hit empties health. The output is split at the sad jingle to
		// compare fire before and after the death.
		string output = Play.Run(Play.Continue + "wait 5\nsend Player OnNotifyHitHealthBar 100.0\nwait 1\nscreen\n", "--prefs", Play.Prefs("cl=1\n"));
		string afterDeath = output.Substring(output.IndexOf("[sound] sad_jingle"));
		Assert.Contains("[sound] enemy_shot", output.Substring(0, output.IndexOf("[sound] sad_jingle")));
		Assert.DoesNotContain("enemy_shot", afterDeath);
		// The yellow bar bottoms out at frame 1, not 0.
		Assert.Contains("mcEnergyYellowBar [1]", afterDeath);
		Assert.True(Player.GetComponent<PlayerKinematics>().PlayerIsDead);
		Assert.False(GameObject.Find("EnemyManager").GetComponent<EnemyManager>().EnemyCanShoot);
		Assert.True(Ship.IsPlaying("Dead"));
		// The first in-game audio source is muted on death.
		Assert.Equal(0f, GameObject.Find("IngameSounds").GetComponents<AudioSource>()[0].volume);
		// A respawned ship flies on as in idle.
		Player.SendMessage("OnRespawn");
		Assert.True(Ship.IsPlaying("Idle"));
	}

	[Fact]
	public void NegativeDamageHealsAndHitsAtZeroRepeatHarmlessly()
	{
		// 40 damage, then a 20 heal, leaves 80. FakeHealtValue is also 80 at once, so healing does
		// not wait for the red bar's delay.
		string output = Play.Run(Play.Level1 + "send Player OnNotifyHitHealthBar 40.0\nwait 0.3\nsend Player OnNotifyHitHealthBar -20.0\n");
		Assert.Equal(80f, Health.HealthValue);
		Assert.Equal(80f, Health.FakeHealtValue);
		Assert.Equal(0.8f, Clip("mcEnergyRedBar").scaleX, 3);
		Player.SendMessage("OnNotifyHitHealthBar", -50f);
		// A further 50 heal would reach 130, but the bar stops at frame 100.
		Assert.Equal(100, Clip("mcEnergyYellowBar").currentFrame);

		StringWriter log = Play.Listen();
		Player.SendMessage("OnNotifyHitHealthBar", 100f);
		Play.Frames(0.5f);
		// A hit at zero health keeps it at 0. The sad jingle still plays only once, and nothing is
		// logged as an error.
		Player.SendMessage("OnNotifyHitHealthBar", 10f);
		Play.Frames(0.5f);
		Assert.Equal(0f, Health.HealthValue);
		Assert.Equal(1, Clip("mcEnergyYellowBar").currentFrame);
		Assert.Equal(1, Play.Count(log.ToString(), "[sound] sad_jingle"));
		Assert.DoesNotContain("[error]", output + log);
	}

	[Fact]
	public void HealthIsClampedAndTheRedBarFollowsAfterItsDelayAtItsSpeed()
	{
		Play.Run(Play.Level1 + "wait 1\n");
		Player.SendMessage("OnNotifyHitHealthBar", 40f);
		// For the first 0.6 s after the hit, the red bar's value stays at 100.
		Play.Frames(0.6f);
		Assert.Equal(100f, Health.FakeHealtValue);
		Play.Frames(2f * Program.Step);
		// 10 a second plus a fifth of the gap.
		float fake = Health.FakeHealtValue;
		Play.Frames(Program.Step);
		// Each frame it drops by (10 + gap × 0.2) × Step. With the value at 100 and health at 60,
		// the gap of 40 gives 10 + 8 = 18 a second.
		Assert.Equal(fake - (10f + (fake - 60f) * 0.2f) * Program.Step, Health.FakeHealtValue, 3);
		Play.Frames(3f);
		Assert.Equal(60f, Health.FakeHealtValue);
		Assert.Equal(0.6f, Clip("mcEnergyRedBar").scaleX, 3);

		// Health is clamped to 0..100. A 500 heal stops at 100, an energy bonus at full changes
		// nothing, and 500 damage stops at 0.
		Player.SendMessage("OnNotifyHitHealthBar", -500f);
		Assert.Equal(100f, Health.HealthValue);
		LevelRoot.Instance.BroadcastMessage("OnBonusHit", Bonus.BonusTypes.energy);
		Assert.Equal(100f, Health.HealthValue);
		Player.SendMessage("OnNotifyHitHealthBar", 500f);
		Assert.Equal(0f, Health.HealthValue);
	}
}
