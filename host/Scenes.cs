// The scenes a Unity scene file would hold, built in code from the game's own components with the settings a
// scene would give them. Art is blank: primitives, empty textures, clips that only have a name and a length.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		// Program loads "main" first. "empty_scene" builds nothing.
		Engine.RegisterScene("main", MainScene);
		Engine.RegisterScene("empty_scene", delegate { });
		// A fresh local is copied on each pass so that each delegate keeps its own level number. A
		// closure over i would see the value i has after the loop ends. For example, LevelNames[0]
		// builds Level(1).
		for (int i = 0; i < ZG_Interface.LevelsCount; i++)
		{
			int level = i + 1;
			Engine.RegisterScene(ZG_Interface.LevelNames[i], delegate { Level(level); });
		}
	}

	/// <summary>
	/// The tag is set only when one is given. The position is set after parenting, so it is a world
	/// position.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, string tag, Vector3 position)
	{
		GameObject go = new GameObject(name);
		if (tag != null)
		{
			go.tag = tag;
		}
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// A primitive comes with a renderer and a collider. The Laser and FakeBullet shapes have their
	/// colliders removed afterwards.
	/// </summary>
	static GameObject Shape(PrimitiveType type, string name, GameObject parent, Vector3 position)
	{
		GameObject go = GameObject.CreatePrimitive(type);
		go.name = name;
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// Returns the same object it was given, so an object can be marked and stored in one
	/// expression.
	/// </summary>
	static GameObject Prefab(GameObject go)
	{
		Engine.MarkAsset(go);
		return go;
	}

	static AudioClip Clip(string name, float length)
	{
		return new AudioClip(name, length);
	}

	/// <summary>
	/// The parent must not be null, since its position is read. The system does not loop, so it
	/// stops after its duration, and EffectBehaviour can then see that it has finished.
	/// </summary>
	static ParticleSystem Particles(string name, GameObject parent, float duration)
	{
		ParticleSystem ps = Obj(name, parent, null, parent.transform.position).AddComponent<ParticleSystem>();
		ps.duration = duration;
		ps.loop = false;
		return ps;
	}

	/// <summary>
	/// Arguments alternate between name and length. Each length must be a boxed float such as 2f,
	/// because an int would fail the unboxing cast, and an odd count would index past the end. The
	/// first clip added becomes the default clip.
	/// </summary>
	static Animation Clips(GameObject go, params object[] nameLength)
	{
		Animation anim = go.AddComponent<Animation>();
		for (int i = 0; i < nameLength.Length; i += 2)
		{
			AnimationClip clip = new AnimationClip((string)nameLength[i], (float)nameLength[i + 1]);
			anim.AddClip(clip, clip.name);
			if (anim.clip == null)
			{
				anim.clip = clip;
			}
		}
		return anim;
	}

	/// <summary>
	/// An effect is an asset with a single child particle system, which sets its lifetime.
	/// DustPuff, for example, plays for 0.5 s.
	/// </summary>
	static GameObject Effect(string name, float duration)
	{
		GameObject go = Prefab(new GameObject(name));
		Particles("Particles", go, duration);
		return go;
	}

	// The first scene: the kept managers under their holder, the interface camera, and the adder that starts them.
	static void MainScene()
	{
		GameObject uiCamera = Obj("UICamera", null, null, Vector3.zero);
		// Program finds and prints clips through this behaviour's stage.
		uiCamera.AddComponent<pumpkin.swf.MovieClipOverlayCameraBehaviour>();

		GameObject holder = Obj("Managers", null, null, Vector3.zero);
		holder.AddComponent<ManagersHolder>();
		// Master time moves first, so every script reads this frame's time.
		Obj("TimeManager", holder, null, Vector3.zero).AddComponent<TimeManager>();
		// The UI camera is moved under the holder only after TimeManager is added, so it sits
		// after TimeManager among the holder's children.
		uiCamera.transform.parent = holder.transform;

		GameObject inter = Obj("Interface", holder, "Interface", Vector3.zero);
		inter.AddComponent<ZG_Interface>();
		ZG_OffgameSoundsManager offgameSounds = inter.AddComponent<ZG_OffgameSoundsManager>();
		offgameSounds.click = Clip("click", 0.2f);
		offgameSounds.music = Clip("menu_music", 60f);
		offgameSounds.interfaceMusic = Clip("interface_music", 60f);
		offgameSounds.endGame = Clip("end_game_jingle", 4f);
		inter.AddComponent<UIFader>();

		// Other scripts find this object by its tag. BombTrigger and EnemyManager both look up
		// "GameManagers" this way.
		GameObject managers = Obj("GameManagers", holder, "GameManagers", Vector3.zero);
		managers.AddComponent<ZG_GameManager>();
		managers.AddComponent<ZG_Achievements>();
		WeaponsRepository repository = managers.AddComponent<WeaponsRepository>();
		// BombTrigger copies this sphere at the player's position and adds the BombWave to the
		// copy.
		GameObject bomb = Prefab(Shape(PrimitiveType.Sphere, "BombWave", null, Vector3.zero));
		bomb.renderer.sharedMaterials = new Material[] { new Material(Shader.Find("Particles/Additive")), new Material(Shader.Find("Particles/Additive")) };
		repository.BombPrefab = bomb;
		GameObject bullet = Prefab(Shape(PrimitiveType.Cylinder, "EnemyBullet", null, Vector3.zero));
		repository.EnemyBullet = bullet;
		managers.AddComponent<LocalizationUtils>();
		managers.AddComponent<NorronorAPIManager>();
		managers.AddComponent<CheatsManager>();
		// BulletManager is given 20 enemy bullets.
		managers.AddComponent<BulletManager>().numEnemyBullets = 20;
		EffectsManager effects = managers.AddComponent<EffectsManager>();
		// Each effect prefab comes with a count. For example, 4 enemy explosions each play for 1.5
		// s.
		effects.EnemyExplosionPrefab = Effect("EnemyExplosion", 1.5f);
		effects.NumEnemyExplosion = 4;
		effects.DustPuffPrefab = Effect("DustPuff", 0.5f);
		effects.NumDustPuffs = 2;
		effects.SparksPrefab = Effect("Sparks", 0.5f);
		effects.NumSparks = 2;
		effects.MetalImpact = Effect("MetalImpact", 0.3f);
		effects.NumMetalImpacts = 6;
		effects.LaserImpact = Effect("LaserImpact", 0.3f);
		effects.NumLaserImpacts = 4;

		GameObject ingameSounds = Obj("IngameSounds", holder, "IngameSounds", Vector3.zero);
		ZG_SoundsManager sounds = ingameSounds.AddComponent<ZG_SoundsManager>();
		sounds.sideMissionCompleted = Clip("side_mission_completed", 2f);
		sounds.sideMissionFailed = Clip("side_mission_failed", 2f);
		sounds.bonusMoney = Clip("bonus_money", 1f);
		sounds.bonusEnergy = Clip("bonus_energy", 1f);
		sounds.bonusWeapon = Clip("bonus_weapon", 1f);
		sounds.posJingle = Clip("happy_jingle", 3f);
		sounds.negJingle = Clip("sad_jingle", 3f);
		sounds.ingameMusic = Clip("ingame_music", 90f);
		sounds.ready = Clip("ready", 1f);
		sounds.go = Clip("go", 1f);
		sounds.kamikazePass = Clip("kamikaze_pass", 1f);
		sounds.explosions = new AudioClip[] { Clip("explosion_1", 1.5f), Clip("explosion_2", 1.5f) };

		// The SoundsManager uses the same menu music clip as the off-game sounds.
		Obj("SoundsManager", holder, null, Vector3.zero).AddComponent<SoundsManager>().musicClip = offgameSounds.music;

		Obj("Main Camera", null, "MainCamera", new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
		// The adder is the last object created in the scene.
		Obj("ManagersAdder", null, null, Vector3.zero).AddComponent<ManagersAdder>();
	}

	// Which enemies each level's spawners make: level 1 holds small drones only (its mission counts every spawner).
	static readonly EnemyManager.EnemyClasses[][] LevelEnemies =
	{
		new EnemyManager.EnemyClasses[] { EnemyManager.EnemyClasses.small, EnemyManager.EnemyClasses.small, EnemyManager.EnemyClasses.small },
		new EnemyManager.EnemyClasses[] { EnemyManager.EnemyClasses.turret, EnemyManager.EnemyClasses.small, EnemyManager.EnemyClasses.turret },
		new EnemyManager.EnemyClasses[] { EnemyManager.EnemyClasses.small, EnemyManager.EnemyClasses.medium, EnemyManager.EnemyClasses.big },
		new EnemyManager.EnemyClasses[] { EnemyManager.EnemyClasses.small, EnemyManager.EnemyClasses.medium, EnemyManager.EnemyClasses.small },
		new EnemyManager.EnemyClasses[] { EnemyManager.EnemyClasses.kamikaze, EnemyManager.EnemyClasses.small, EnemyManager.EnemyClasses.kamikaze },
		new EnemyManager.EnemyClasses[] { EnemyManager.EnemyClasses.medium, EnemyManager.EnemyClasses.big, EnemyManager.EnemyClasses.small },
		new EnemyManager.EnemyClasses[] { EnemyManager.EnemyClasses.big, EnemyManager.EnemyClasses.medium, EnemyManager.EnemyClasses.kamikaze }
	};

	/// <summary>
	/// This is the z coordinate of LevelEnd. The spawners at z 100 to 300 and the obstacles up to z
	/// 320 all lie before it.
	/// </summary>
	public const float TrackLength = 400f;

	// One layout for the seven levels: the track runs along +z from "Start" to "LevelEnd"; the player steers
	// across x in steps of 2. Bonuses and obstacles on x = 0 are met by flying straight, the others by steering.
	static void Level(int level)
	{
		GameObject root = Obj("Root", null, null, Vector3.zero);
		// Bonus broadcasts OnBonusHit from LevelRoot.Instance, which reaches every object under
		// this root, including the player.
		root.AddComponent<LevelRoot>();
		// The last level gives the least energy: its two obstacles are enough to end it.
		root.AddComponent<LevelSettings>().playerMaxEnergy = level == ZG_Interface.LevelsCount ? 40f : 100f;
		Obj("Start", root, null, Vector3.zero);

		// Bonus.OnTriggerEnter checks this tag, and the spawners, enemy manager and bomb look the
		// player up by it. The player starts at the origin, beside "Start".
		GameObject player = Shape(PrimitiveType.Sphere, "Player", root, Vector3.zero);
		player.tag = "Player";
		player.AddComponent<PlayerInputs>();
		player.AddComponent<PlayerKinematics>();
		PlayerSounds playerSounds = player.AddComponent<PlayerSounds>();
		playerSounds.rocketStart = Clip("rocket_start", 1.5f);
		playerSounds.passBy = Clip("pass_by", 1f);
		playerSounds.avoidObstacle = Clip("avoid_obstacle", 1f);
		playerSounds.rockets = Clip("rockets", 1f);
		playerSounds.defaultShot = Clip("default_shot", 0.1f);
		playerSounds.poweredShot = Clip("powered_shot", 0.1f);
		playerSounds.laser = Clip("laser", 1f);
		player.AddComponent<VehicleTrackData>();
		WeaponsManager weapons = player.AddComponent<WeaponsManager>();
		// The player is at the origin, so this world position is also the anchor's offset from the
		// player: slightly above and ahead.
		weapons.weaponAnchor = Obj("WeaponAnchor", player, null, new Vector3(0f, 0.3f, 0.8f)).transform;
		GameObject laser = Prefab(Shape(PrimitiveType.Cube, "Laser", null, Vector3.zero));
		// Without a collider, the laser and its copies are drawn but touch nothing.
		Object.DestroyImmediate(laser.collider);
		weapons.LaserPrefab = laser;
		GameObject fake = Prefab(Shape(PrimitiveType.Sphere, "FakeBullet", null, Vector3.zero));
		Object.DestroyImmediate(fake.collider);
		weapons.FakeBulletPrefab = fake;
		player.AddComponent<MouseAim>();
		PlayerAnimations animations = player.AddComponent<PlayerAnimations>();
		// "Idle" is the first clip listed, so it becomes the ship's default animation.
		animations.playerAnimation = Clips(Obj("Ship", player, null, Vector3.zero), "Idle", 2f, "Hit1", 0.8f, "Hit2", 0.8f,
			"HitLeft", 0.8f, "HitRight", 0.8f, "TurnLeft", 0.6f, "TurnRight", 0.6f, "LoopStart", 2f, "LoopStartToStay", 1.5f, "Dead", 1.5f);
		PlayerMuzzles muzzles = player.AddComponent<PlayerMuzzles>();
		muzzles.MuzzleRight = Particles("MuzzleRight", player, 0.1f).gameObject;
		muzzles.MuzzleLeft = Particles("MuzzleLeft", player, 0.1f).gameObject;
		// The muzzle time is half the 0.1 s duration of each muzzle particle system.
		muzzles.muzzleTime = 0.05f;
		BoostersManager boosters = player.AddComponent<BoostersManager>();
		boosters.leftBooster = Particles("LeftBooster", player, 0.1f);
		boosters.rightBooster = Particles("RightBooster", player, 0.1f);
		AnimEvents animEvents = player.AddComponent<AnimEvents>();
		animEvents.emitters = new ParticleSystem[] { Particles("Sparks", player, 0.3f), Particles("Smoke", player, 0.5f) };
		// The player ends up with three AudioSource components: two in the list and one single
		// source.
		animEvents.audioSources = new AudioSource[] { player.AddComponent<AudioSource>(), player.AddComponent<AudioSource>() };
		animEvents.singleSource = player.AddComponent<AudioSource>();
		animEvents.audioClips = new AudioClip[] { Clip("whoosh_1", 0.5f), Clip("whoosh_2", 0.5f) };
		animEvents.singleClip = Clip("engine_burst", 0.5f);

		// The camera starts 3 units above and 8 behind the player. Its state machine begins in the
		// slideshow state.
		GameObject cam = Obj("Main Camera", root, "MainCamera", new Vector3(0f, 3f, -8f));
		cam.AddComponent<Camera>();
		FiniteStateMachine fsm = cam.AddComponent<FiniteStateMachine>();
		fsm.startState = (int)ZG_CameraManager.CamStates.slideshow;
		// Each camera state names its enter, exec and exit messages. Follow and interpolate have
		// no exit message.
		fsm.stateMessages = new List<FiniteStateMachine.StateMessages>
		{
			new FiniteStateMachine.StateMessages((int)ZG_CameraManager.CamStates.follow, "OnFollowCameraEnter", "OnFollowCameraExec", null),
			new FiniteStateMachine.StateMessages((int)ZG_CameraManager.CamStates.happy, "OnHappyCameraEnter", "OnHappyCameraExec", "OnHappyCameraExit"),
			new FiniteStateMachine.StateMessages((int)ZG_CameraManager.CamStates.slideshow, "OnSlideshowCameraEnter", "OnSlideshowCameraExec", "OnSlideshowCameraExit"),
			new FiniteStateMachine.StateMessages((int)ZG_CameraManager.CamStates.interpolate, "OnInterpolateCameraEnter", "OnInterpolateCameraExec", null),
			new FiniteStateMachine.StateMessages((int)ZG_CameraManager.CamStates.newHappy, "OnNewHappyCameraEnter", "OnNewHappyCameraExec", "OnNewHappyCameraExit")
		};
		cam.AddComponent<InterpolateState>();
		cam.AddComponent<ZG_CameraStates>();
		cam.AddComponent<ZG_CameraManager>();
		cam.AddComponent<FollowCharacter>();
		Clips(cam, "camera_idle", 1f);
		cam.AddComponent<SepiaToneEffect>().shader = Shader.Find("Hidden/Sepiatone Effect");
		cam.AddComponent<TwirlEffect>().shader = Shader.Find("Hidden/Twirl Effect");
		cam.AddComponent<VortexEffect>().shader = Shader.Find("Hidden/Vortex Effect");

		GameObject slideshow = Obj("SlideshowRef", root, "SlideshowRef", new Vector3(0f, 6f, -12f));
		// The first of the four 3 s slideshow clips is the default.
		Clips(slideshow, "camera_show_1", 3f, "camera_show_2", 3f, "camera_show_3", 3f, "camera_show_4", 3f);

		GameObject enemies = Obj("EnemyManager", root, "EnemyManager", Vector3.zero);
		EnemyManager enemyManager = enemies.AddComponent<EnemyManager>();
		// The second argument is the number of guns: medium, big and turret enemies get two, while
		// small and kamikaze enemies get one.
		enemyManager.smallTemplate = Enemy("Enemy_Small", 1);
		enemyManager.mediumTemplate = Enemy("Enemy_Medium", 2);
		enemyManager.bigTemplate = Enemy("Enemy_Big", 2);
		enemyManager.kamikazeTemplate = Enemy("Enemy_Kamikaze", 1);
		enemyManager.turretTemplate = Enemy("Enemy_Turret", 2);
		// Levels are numbered from 1, so level 1 reads row 0.
		EnemyManager.EnemyClasses[] classes = LevelEnemies[level - 1];
		for (int i = 0; i < classes.Length; i++)
		{
			// Spawners alternate sides: i = 0 gives (-3, 0, 100), i = 1 gives (3, 0, 200) and i =
			// 2 gives (-3, 0, 300). With the default spawnDistance of 80, the first spawner fires
			// once the player's z passes 20.
			float z = 100f + 100f * i;
			float x = (i % 2 == 0) ? -3f : 3f;
			EnemySpawner spawner = Obj("Spawner_" + classes[i], root, null, new Vector3(x, 0f, z)).AddComponent<EnemySpawner>();
			spawner.enemyClass = classes[i];
			// The enemy enters from 8 units up and 20 further along the track, then flies to a
			// waypoint 2 units up at the spawner's own z.
			spawner.spawnPoint = Obj("SpawnPoint", spawner.gameObject, null, new Vector3(x, 8f, z + 20f)).transform;
			spawner.waypoints = new Transform[] { Obj("Waypoint", spawner.gameObject, null, new Vector3(x, 2f, z)).transform };
			// Each enemy stays 8 s after reaching its waypoint.
			spawner.lifeTime = 8f;
		}

		GameObject bonuses = Obj("BonusManager", root, "BonusManager", Vector3.zero);
		// Inside this class, the simple name Bonus in an expression means the method below, so
		// global:: is needed to reach the type.
		Bonus(bonuses, global::Bonus.BonusTypes.money, new Vector3(0f, 0f, 60f));
		Bonus(bonuses, global::Bonus.BonusTypes.machineGun, new Vector3(0f, 0f, 90f));
		Bonus(bonuses, global::Bonus.BonusTypes.energy, new Vector3(4f, 0f, 130f));
		Bonus(bonuses, global::Bonus.BonusTypes.money, new Vector3(-2f, 0f, 170f));
		Bonus(bonuses, global::Bonus.BonusTypes.laser, new Vector3(0f, 0f, 210f));
		Bonus(bonuses, global::Bonus.BonusTypes.bomb, new Vector3(0f, 0f, 240f));

		// Both obstacles are cubes, so each has a collider for its PassingByBehaviour.
		Shape(PrimitiveType.Cube, "Rock", root, new Vector3(0f, 0f, 280f)).AddComponent<PassingByBehaviour>();
		Shape(PrimitiveType.Cube, "Pillar", root, new Vector3(-4f, 0f, 320f)).AddComponent<PassingByBehaviour>();

		// These flank the start 1.6 units to each side and 1.5 behind. Only the left one sets
		// isLeft.
		Shape(PrimitiveType.Cube, "BigColliderLeft", root, new Vector3(-1.6f, 0f, -1.5f)).AddComponent<BigCollider>().isLeft = true;
		Shape(PrimitiveType.Cube, "BigColliderRight", root, new Vector3(1.6f, 0f, -1.5f)).AddComponent<BigCollider>();

		// LevelEnd is a child of Teleport, which sits at the origin. LevelEnd itself is placed at
		// the end of the track.
		GameObject end = Obj("LevelEnd", Obj("Teleport", root, null, Vector3.zero), "LevelEnd", new Vector3(0f, 0f, TrackLength));
		end.AddComponent<VehicleTrackData>();
	}

	// An enemy template: the tagged root with its scripts, the hull collider on a child (aiming reports the parent),
	// one burst origin a gun, on the nose (local +z, which faces the player once set up) clear of the hull so its line
	// of fire is free, the idle animation.
	static GameObject Enemy(string tag, int guns)
	{
		// The name and the tag are the same string, and the template is marked as an asset.
		GameObject enemy = Prefab(Obj(tag, null, tag, Vector3.zero));
		// Scaling the unit sphere by 2 gives a hull of radius 1, so the guns at z 1.5 sit outside
		// it.
		Shape(PrimitiveType.Sphere, "Hull", enemy, Vector3.zero).transform.localScale = new Vector3(2f, 2f, 2f);
		Clips(Obj("Model", enemy, null, Vector3.zero), "fly", 1f);
		Enemy script = enemy.AddComponent<Enemy>();
		// The whole enemy turns, not a child part.
		script.rotatingPart = enemy.transform;
		EnemySounds sounds = enemy.AddComponent<EnemySounds>();
		sounds.explosions = new AudioClip[] { Clip("enemy_explosion", 1.5f) };
		sounds.kamikaze = Clip("kamikaze_beep", 0.1f);
		sounds.weapons = Clip("enemy_shot", 0.2f);
		sounds.enemyHit = Clip("enemy_hit", 0.3f);
		sounds.enemyEntering = Clip("enemy_entering", 1f);
		EnemyShootBehaviour shoot = enemy.AddComponent<EnemyShootBehaviour>();
		shoot.burstOrigins = new List<Transform>();
		for (int i = 0; i < guns; i++)
		{
			// The first gun sits at x = -0.5 and every later one at x = +0.5. With two guns this
			// gives Beam0 at (-0.5, 0, 1.5) and Beam1 at (0.5, 0, 1.5).
			shoot.burstOrigins.Add(Obj("Beam" + i, enemy, null, new Vector3(i == 0 ? -0.5f : 0.5f, 0f, 1.5f)).transform);
		}
		// The burst timings are the same for every class.
		shoot.shotsDeltaTime = 0.3f;
		shoot.afterBurstReloadTime = 2f;
		shoot.beamOnTime = 0.1f;
		enemy.AddComponent<EnemyDamageFx>();
		return enemy;
	}

	static void Bonus(GameObject parent, Bonus.BonusTypes type, Vector3 position)
	{
		// The object's name is built from the bonus type's name.
		GameObject go = Shape(PrimitiveType.Sphere, "Bonus_" + type, parent, position);
		go.AddComponent<Bonus>().bonusType = type;
		// Bonuses carry VehicleTrackData, as do the player and LevelEnd.
		go.AddComponent<VehicleTrackData>();
	}
}
