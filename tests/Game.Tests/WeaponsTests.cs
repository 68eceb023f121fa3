using System.IO;
using pumpkin.display;
using UnityEngine;
using Xunit;

// [weapons]: aiming and the four weapons, played on level 1. Its first drone settles at screen (367, 328), the
// second at (432, 328); the player meets the machine gun at about 6.4 s of play, the laser at 12.4 s, the bomb at 13.9 s.
public class WeaponsTests
{
	static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }
	static WeaponsManager Weapons { get { return Player.GetComponent<WeaponsManager>(); } }
	static MouseAim.AimInfo Aim { get { return Player.GetComponent<MouseAim>().GetLastAim(); } }
	static Enemy Drone(int i) { return GameObject.Find("EnemyManager").transform.GetChild(i).GetComponent<Enemy>(); }

	static MovieClip Clip(string name)
	{
		return (MovieClip)Play.Find(name);
	}

	static bool Playing(GameObject go) { return go.GetComponentInChildren<ParticleSystem>().isPlaying; }

	[Fact]
	public void DefaultWeaponShootsTheAimedEnemy()
	{
		Play.Run(Play.Level1 + "wait 5\nmouse 367 328\nframes 2\n");
		Enemy drone = Drone(0);
		Assert.Equal(Color.red, Clip("mcCrosshairClass").colorTransform);

		StringWriter log = Play.Listen();
		Engine.MouseDown();
		Play.Steps(1);
		Assert.Equal(1, Play.Count(log, "[sound] default_shot"));
		Assert.Equal(1, Play.Count(log, "[sound] enemy_hit"));
		Vector3 aimed = Aim.AimedPoint;
		PlayerMuzzles muzzles = Player.GetComponent<PlayerMuzzles>();
		Assert.True(Playing(muzzles.MuzzleLeft) && Playing(muzzles.MuzzleRight));
		Transform tracer = GameObject.Find("FakeBullet(Clone)").transform;
		Assert.True(Vector3.Dot(tracer.forward, (aimed - tracer.position).normalized) > 0.999f);
		GameObject impact = GameObject.Find("MetalImpact_0");
		Assert.True(Playing(impact) && (impact.transform.position - aimed).magnitude < 0.01f);
		// The camera shakes from the next frame: it leaves the player's line.
		Play.Steps(1);
		Assert.NotEqual(Player.transform.position.x, GameObject.FindGameObjectWithTag("MainCamera").transform.position.x);

		// 10 damage a shot: the drone's 25 last two shots, the third kills it.
		while (Play.Count(log, "[sound] default_shot") < 3)
		{
			Assert.True(drone.gameObject.active);
			Play.Steps(1);
		}
		Assert.False(drone.gameObject.active);
		Assert.Equal(1, Play.Count(log, "[sound] explosion_"));

		Engine.SetMouse(100, 100);
		Play.Steps(2);
		Assert.Equal(Color.white, Clip("mcCrosshairClass").colorTransform);
		Assert.False(Aim.IsAimingSomething);
		Engine.MouseUp();
		Play.Steps(1);
		int shots = Play.Count(log, "[sound] default_shot");
		Play.Steps(30);
		Assert.Equal(shots, Play.Count(log, "[sound] default_shot"));
	}

	[Fact]
	public void MachineGunBonusUntilItsAmmoRunsOut()
	{
		string output = Play.Run(Play.Level1 + "wait 6.6\n");
		Assert.Contains("[sound] bonus_weapon", output);
		Assert.Equal(WeaponsManager.WeaponType.Powered, Weapons.CurrentWeaponType);
		Assert.Equal("Powered", Clip("mcCrosshairClass").currentLabel);
		Assert.Equal("Powered", Clip("mcIcoWeapon").currentLabel);

		StringWriter log = Play.Listen();
		Engine.SetMouse(367, 328);
		Engine.MouseDown();
		Play.Steps(15);
		int shots = 60 - (int)Weapons.CurrentWeaponAmmo;
		Assert.Equal(shots, Play.Count(log, "[sound] powered_shot"));
		Assert.Equal(100 * (60 - shots) / 60, Clip("mcAmmoBar").currentFrame);
		// Two hits of 15 killed the drone; the other shots met nothing.
		Assert.False(Drone(0).gameObject.active);
		ZG_GameManager game = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>();
		Assert.Equal(200 / shots, game.Accuracy);

		Play.Steps(110);
		Assert.Equal(WeaponsManager.WeaponType.Default, Weapons.CurrentWeaponType);
		Assert.Equal("Default", Clip("mcCrosshairClass").currentLabel);
		Assert.Equal("Default", Clip("mcIcoWeapon").currentLabel);
		Assert.Equal("Default", Clip("mcBarWeapon").currentLabel);
	}

	[Fact]
	public void LaserBonusBeamDamagesAndDrains()
	{
		Play.Run(Play.Level1 + "wait 12.6\nmouse 432 328\n");
		Assert.Equal(WeaponsManager.WeaponType.Laser, Weapons.CurrentWeaponType);
		GameObject beam = Weapons.CurrentWeaponObject.GetComponentInChildren<Laser>().gameObject;
		Assert.False(beam.renderer.enabled);
		Enemy drone = Drone(1);

		StringWriter log = Play.Listen();
		Engine.MouseDown();
		Play.Steps(3);
		Assert.True(beam.renderer.enabled);
		Vector3 toAim = Aim.AimedPoint - beam.transform.position;
		Assert.True(Vector3.Dot(beam.transform.forward, toAim.normalized) > 0.999f);
		Assert.Equal(toAim.magnitude * 10f, beam.transform.localScale.z, 2);
		Assert.Equal(1, Play.Count(log, "[sound] laser"));
		// 150 a second: 5 a frame, so the drone's 25 last five frames.
		Assert.True(drone.gameObject.active);
		Play.Steps(3);
		Assert.False(drone.gameObject.active);
		Assert.Equal(100f - 35f * 6 * Program.Step, Weapons.CurrentWeaponAmmo, 2);

		Engine.MouseUp();
		Play.Steps(1);
		Assert.False(beam.renderer.enabled);
		Assert.Equal(1, Play.Count(log, "[sound] stop laser"));

		Engine.MouseDown();
		Play.Steps(90);
		Assert.Equal(WeaponsManager.WeaponType.Default, Weapons.CurrentWeaponType);
		Assert.Equal(2, Play.Count(log, "[sound] stop laser"));
	}

	[Fact]
	public void BombBonusDropsOneWave()
	{
		string output = Play.Run(Play.Level1 + "wait 14.5\nscreen\nkey space\n");
		Assert.Contains("\"Press the space bar to drop a bomb.\"", output);
		Assert.Equal(2, Clip("mcSpecialWeaponIco").currentFrame);
		StringWriter log = Play.Listen();
		GameObject wave = GameObject.Find("BombWave(Clone)");
		// Dropped where the player was this frame, before it moved on.
		Assert.True((wave.transform.position - Player.transform.position).magnitude < 1f);
		Material[] materials = wave.renderer.materials;

		Play.Steps(15);
		Assert.True(wave.transform.position.z > Player.transform.position.z + 20f);
		Assert.True(wave.transform.localScale.x > 3f);
		Assert.Equal(2f / 3f, materials[0].GetColor("_TintColor").a, 2);
		Assert.Equal(0.5f, materials[0].GetTextureOffset("_MainTex").y, 2);
		Assert.Equal(0.5f, materials[1].GetTextureOffset("_MainTex").x, 2);
		Play.Steps(15);
		Assert.False(Drone(1).gameObject.active || Drone(2).gameObject.active);
		Assert.Equal(2, Play.Count(log, "[sound] explosion_"));
		Play.Steps(16);
		Assert.True(wave == null);

		Engine.PressKey("space");
		Play.Steps(1);
		Assert.True(GameObject.Find("BombWave(Clone)") == null);
	}

	[Fact]
	public void FireWhilePausedShootsNothing()
	{
		string output = Play.Run(Play.Level1 + "wait 5\nmouse 367 328\nkey p\ndown\nwait 0.5\nup\n");
		Assert.DoesNotContain("_shot", output);
		Assert.True(Drone(0).gameObject.active);
		Assert.False(Player.GetComponent<PlayerInputs>().IsShooting);
	}

	[Fact]
	public void DefaultFireCadenceEarlyPressAndInfiniteAmmo()
	{
		// Held: a shot each 1/6 s cycle, a cycle ending on the first frame of the host's 1/30 s past it (the sixth).
		string held = Play.Run(Play.Level1 + "wait 1\ndown\nframes 29\nup\n");
		Assert.Equal(5, Play.Count(held, "[sound] default_shot"));
		Assert.Equal(WeaponsManager.INFINITE_AMMO_AMOUNT, (int)Weapons.CurrentWeaponAmmo);
		Assert.Equal(100, Clip("mcAmmoBar").currentFrame);
		// A new press before the cycle is over fires at once.
		string pressed = Play.Run(Play.Level1 + "wait 1\ndown\nup\ndown\nup\n");
		Assert.Equal(2, Play.Count(pressed, "[sound] default_shot"));
	}

	[Fact]
	public void AimRules()
	{
		// A hit on a child collider reports the parent: the drone, by its tag.
		Play.Run(Play.Level1 + "wait 5\nmouse 367 328\nframes 1\n");
		Assert.Equal(Drone(0).gameObject, Aim.AimedObject);
		Assert.True(Aim.IsAimingAtEnemy());

		// A hit behind the player (the side collider that follows it) is no hit: the aim goes to the far point.
		Camera camera = GameObject.FindGameObjectWithTag("MainCamera").camera;
		Vector3 screen = camera.WorldToScreenPoint(GameObject.Find("BigColliderLeft").transform.position);
		Engine.SetMouse(screen.x, screen.y);
		Play.Steps(1);
		Assert.False(Aim.IsAimingSomething);
		Assert.True(Aim.AimedPoint.z > Player.transform.position.z + 100f);

		MouseAim.AimInfo info = new MouseAim.AimInfo();
		GameObject thing = new GameObject("Thing");
		foreach (string tag in new string[] { "Enemy_Small", "Enemy_Medium", "Enemy_Big", "Enemy_Turret", "Enemy_Kamikaze" })
		{
			thing.tag = tag;
			info.Set(true, thing, Vector3.zero);
			Assert.True(info.IsAimingAtEnemy());
			info.Set(false, thing, Vector3.zero);
			Assert.False(info.IsAimingAtEnemy());
		}
		thing.tag = "BonusManager";
		info.Set(true, thing, Vector3.zero);
		Assert.False(info.IsAimingAtEnemy());

		// Shots start where the held weapon sits, also with the player turned.
		Player.transform.rotation = Quaternion.Euler(0f, 30f, 20f);
		Assert.True((Weapons.WeaponShootPoint - Weapons.CurrentWeaponObject.transform.position).magnitude < 0.001f);
	}
}
