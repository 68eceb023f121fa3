using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// [enemies]: spawning, flight, fire, damage, death and escape. Spawners stand at z 100, 200, 300 (x -3, 3, -3); each
// makes its enemy at its spawn point 20 further and 8 up, bound for the waypoint at the spawner's place, 2 up.
// Level 1 holds small drones, level 2 a two-gun turret first, level 5 a kamikaze first.
public class EnemiesTests
{
	const string Continue = "frames 5\nclick btContinueSP\nwait 3\nkey space\n";

	static string[] Level(int level)
	{
		return new string[] { "--prefs", Play.Prefs("cl=" + (level - 1) + "\n") };
	}

	static Transform Player { get { return GameObject.FindGameObjectWithTag("Player").transform; } }
	static Enemy[] Enemies { get { return GameObject.Find("EnemyManager").GetComponentsInChildren<Enemy>(true); } }
	static Enemy First { get { return Enemies[0]; } }
	static ZG_GameManager Game { get { return GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>(); } }
	static Animation Model(Enemy enemy) { return enemy.gameObject.GetComponentInChildren<Animation>(); }

	[Fact]
	public void SpawnedOnceThenFlownByClass()
	{
		// Level 5: the kamikaze is made when the player comes within 80 of its spawner.
		Play.Run(Continue + "wait 2.5\n", Level(5));
		Assert.Empty(Enemies);
		Material made = new Material(Shader.Find("Specular"));
		made.name = "hull";
		GameObject.Find("EnemyManager").GetComponent<EnemyManager>().kamikazeTemplate.transform.GetChild(0).renderer.sharedMaterial = made;
		StringWriter log = Play.Listen();
		while (Enemies.Length == 0)
		{
			Play.Steps(1);
		}
		Assert.True(100f - Player.position.z < 80f);
		Enemy kamikaze = First;
		Assert.True((kamikaze.transform.position - new Vector3(-3f, 8f, 120f)).magnitude < 1f);
		// Its hull wears a Diffuse copy of the template's material, by the same name.
		Material hull = kamikaze.transform.GetChild(0).renderer.sharedMaterial;
		Assert.Equal("Diffuse", hull.shader.name);
		Assert.Equal("hull", hull.name);

		// To the waypoint, where it stops and spins up for 0.4 s with its pass sound, then dives at the player.
		while (!Model(kamikaze).isPlaying)
		{
			Play.Steps(1);
		}
		Vector3 stop = kamikaze.transform.position;
		Play.Steps(11);
		Assert.Equal(stop, kamikaze.transform.position);
		Assert.Equal(1, Play.Count(log, "[sound] kamikaze_pass"));
		foreach (AnimationState state in Model(kamikaze))
		{
			Assert.True(state.speed > 4f);
		}
		Play.Steps(10);
		Assert.True(kamikaze.transform.position.z < stop.z - 1f);

		// The small drone of the second spawner keeps 40 ahead of the player; the first spawner made nothing more.
		Play.Steps(150);
		Assert.Equal(2, Enemies.Length);
		Assert.Equal(2, Play.Count(log, "[sound] enemy_entering"));
		Transform drone = Enemies[1].transform;
		float ahead = drone.position.z - Player.position.z;
		Play.Steps(30);
		Assert.Equal(ahead, drone.position.z - Player.position.z, 1);
	}

	// Each frame for that long: the enemy's shots as "gun@frame", with the bullets they sent.
	static List<string> Shots(Enemy enemy, int frames, List<GameObject> bullets)
	{
		List<Transform> guns = enemy.GetComponent<EnemyShootBehaviour>().burstOrigins;
		StringWriter log = Play.Listen();
		List<string> shots = new List<string>();
		for (int frame = 0; frame < frames; frame++)
		{
			int before = Play.Count(log, "[sound] enemy_shot");
			Play.Steps(1);
			if (Play.Count(log, "[sound] enemy_shot") > before)
			{
				int gun = guns[0].gameObject.active ? 0 : 1;
				Assert.False(guns[1 - gun].gameObject.active);
				GameObject bullet = GameObject.Find("Bullet_" + bullets.Count);
				Vector3 target = Player.position + new Vector3(0f, 0f, 20f);
				Assert.True(Vector3.Dot(bullet.transform.forward, (target - bullet.transform.position).normalized) > 0.99f);
				bullets.Add(bullet);
				shots.Add(gun + "@" + frame);
			}
		}
		return shots;
	}

	[Fact]
	public void BurstsOfFireAtThePlayer()
	{
		// Level 6 opens with a two-gun medium drone that keeps ahead of the player.
		Play.Run(Continue + "wait 5.5\n", Level(6));
		List<GameObject> bullets = new List<GameObject>();
		List<string> shots = Shots(First, 150, bullets);
		// Guns in order, 0.3 s apart; after the burst 2 s of reloading, then the next burst from the first gun again.
		Assert.Equal(new string[] { "0@13", "1@23", "0@94", "1@104" }, shots.ToArray());
		Assert.Equal(bullets[0], BulletManager.Instance.GetUnusedEnemyBullet());

		// Level 2: the turret stays where it was made and holds its fire once the player is within 20 of it.
		Play.Run(Continue + "wait 3.5\n", Level(2));
		Enemy turret = First;
		Vector3 place = turret.transform.position;
		shots = Shots(turret, 150, new List<GameObject>());
		Assert.Equal(new string[] { "0@21", "1@31" }, shots.ToArray());
		Assert.True(Player.position.z > 100f);
		Assert.Equal(place, turret.transform.position);
	}

	[Fact]
	public void HitFlashesAndDeathScores()
	{
		string output = Play.Run(Play.Level1 + "wait 5\nmouse 367 328\nframes 2\ndown\nup\n");
		Assert.Equal(1, Play.Count(output, "[sound] enemy_hit"));
		Enemy drone = First;
		Material hull = drone.transform.GetChild(0).renderer.material;
		StringWriter log = Play.Listen();
		// The hit came two frames ago: red from 0.25 s after it, for 0.25 s, then white again.
		Play.Steps(5);
		Assert.Equal(Color.white, hull.color);
		Play.Steps(2);
		Assert.Equal(Color.red, hull.color);
		Play.Steps(8);
		Assert.Equal(Color.white, hull.color);

		ZG_GameManager game = Game;
		int score = game.Score;
		Camera camera = GameObject.FindGameObjectWithTag("MainCamera").camera;
		Vector3 screen = camera.WorldToScreenPoint(drone.transform.position);
		Engine.MouseDown();
		while (drone.gameObject.active)
		{
			Play.Steps(1);
		}
		Engine.MouseUp();
		Assert.Equal(score + 200, game.Score);
		Assert.Equal((int)screen.x, Play.Find("mcSvolazScoreFastClass").x, 0);
		Assert.Equal(1, Play.Count(log, "[sound] explosion_"));
		GameObject explosion = GameObject.Find("EnemyExplosion_0");
		Assert.True(explosion.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.Equal(drone.transform.position, explosion.transform.position);
		float shake = 0f;
		for (int i = 0; i < 5; i++)
		{
			Play.Steps(1);
			Vector3 off = camera.transform.position - Player.position;
			shake = Mathf.Max(shake, new Vector3(off.x, off.y - 2f, 0f).magnitude);
		}
		Assert.True(shake > 0.05f);
		Play.Steps(30);
		Assert.Equal(score + 200, game.Score);
		Assert.False(drone.ImAlive);
	}

	[Fact]
	public void DroneLeftBehindAliveEscapes()
	{
		string output = Play.Run(Play.Level1 + "wait 14\n");
		Assert.True(First.gameObject.active);
		StringWriter log = Play.Listen();
		while (First.transform.position.z >= Player.position.z)
		{
			Play.Steps(1);
		}
		Play.Steps(1);
		Assert.False(First.gameObject.active);
		Assert.Contains("ACHIEVEMENTS FAILED DRONES", log.ToString());
		Assert.DoesNotContain("explosion", output + log);
	}

	[Fact]
	public void EmptyBulletPoolFiresNothing()
	{
		Play.Run(Continue + "wait 3.5\n", Level(2));
		List<Vector3> parked = new List<Vector3>();
		GameObject bullet;
		while ((bullet = BulletManager.Instance.GetUnusedEnemyBullet()) != null)
		{
			parked.Add(bullet.transform.position);
		}
		StringWriter log = Play.Listen();
		Play.Steps(90);
		// Both steps of the burst went by (their shot sounds), no bullet flew, the turret reloads.
		Assert.Equal(2, Play.Count(log, "[sound] enemy_shot"));
		for (int i = 0; i < parked.Count; i++)
		{
			Assert.Equal(parked[i], GameObject.Find("Bullet_" + i).transform.position);
		}
		Assert.DoesNotContain("[error]", log.ToString());

		// No pool at all (no bullets set): gameplay starts as well.
		Play.Run("frames 5\nclick btContinueSP\nwait 3\n", Level(2));
		BulletManager.Instance.numEnemyBullets = 0;
		BulletManager.Instance.Start();
		log = Play.Listen();
		Engine.PressKey("space");
		Play.Steps(90);
		Assert.Equal(ZG_GameManager.GameStates.Running, Game.GameState);
		Assert.DoesNotContain("[error]", log.ToString());
	}

	[Fact]
	public void BlockedLineOfFireWaitsHalfASecond()
	{
		Play.Run(Continue + "wait 3.5\n", Level(2));
		Transform gun = First.GetComponent<EnemyShootBehaviour>().burstOrigins[0];
		GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
		wall.transform.position = gun.position + new Vector3(0f, 0f, -2f);
		// Its first shot is due at frame 21: blocked, it looks again 0.5 s later (frame 36), when the line is clear.
		StringWriter log = Play.Listen();
		Play.Steps(25);
		Object.DestroyImmediate(wall);
		Play.Steps(9);
		Assert.Equal(0, Play.Count(log, "[sound] enemy_shot"));
		Play.Steps(6);
		Assert.Equal(1, Play.Count(log, "[sound] enemy_shot"));
	}

	[Fact]
	public void BrakesToAStopAtTheWaypoint()
	{
		// Full speed (16) until within 7 of the waypoint, then slower each frame, stopping on it.
		Play.Run(Play.Level1 + "wait 3.2\n");
		Enemy drone = First;
		Vector3 waypoint = new Vector3(-3f, 2f, 100f);
		Vector3 last = drone.transform.position;
		float step = float.MaxValue;
		while (true)
		{
			Play.Steps(1);
			if (Model(drone).isPlaying)
			{
				break;
			}
			float moved = (drone.transform.position - last).magnitude;
			if ((waypoint - last).magnitude >= 7f)
			{
				Assert.Equal(16f * Program.Step, moved, 3);
			}
			Assert.True(moved <= step);
			step = moved;
			last = drone.transform.position;
		}
		Assert.True(step < 0.01f);
		Assert.True((waypoint - drone.transform.position).magnitude < 0.3f);
	}

	[Fact]
	public void KamikazeBeepsComeFasterDownToEveryFrame()
	{
		Play.Run(Play.Level1 + "wait 1\n");
		// A kamikaze bound for a waypoint it never reaches, far ahead: it beeps all the way.
		Transform from = new GameObject("From").transform;
		from.position = Player.position + new Vector3(0f, 0f, 300f);
		Transform[] to = { new GameObject("To").transform };
		to[0].position = from.position + new Vector3(0f, 0f, 300f);
		GameObject.Find("EnemyManager").GetComponent<EnemyManager>().SpawnEnemy(EnemyManager.EnemyClasses.kamikaze, from, to, 16f, 8f, 1f);
		StringWriter log = Play.Listen();
		List<int> beeps = new List<int>();
		for (int frame = 0; frame < 180; frame++)
		{
			int before = Play.Count(log, "kamikaze_beep");
			Play.Steps(1);
			if (Play.Count(log, "kamikaze_beep") > before)
			{
				beeps.Add(frame);
			}
		}
		// 0.45 s, then 0.025 s less each time; at the 0.005 s floor one a frame.
		Assert.Equal(13, beeps[0]);
		for (int i = 2; i < beeps.Count; i++)
		{
			Assert.True(beeps[i] - beeps[i - 1] <= beeps[i - 1] - beeps[i - 2]);
		}
		Assert.Equal(beeps[beeps.Count - 10] + 9, beeps[beeps.Count - 1]);
	}

	[Fact]
	public void ScorePerEnemyClass()
	{
		Play.Run(Play.Level1 + "frames 1\n");
		ZG_GameManager game = Game;
		int[] values = { 200, 300, 400, 350, 450 };
		for (int c = 0; c < values.Length; c++)
		{
			int score = game.Score;
			game.SendMessage("EnemyKilled", new Enemy.EnemyDatas((EnemyManager.EnemyClasses)c, new Vector3(400f, 300f, 10f)));
			Assert.Equal(score + values[c], game.Score);
		}
	}
}
