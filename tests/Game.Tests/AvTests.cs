using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// [av]: music and sounds, the camera's states and shakes, the image effects, animation events.
public class AvTests
{
	// The lines appear in this order; returns what follows the last one.
	static string InOrder(string output, params string[] lines)
	{
		foreach (string line in lines)
		{
			int at = output.IndexOf(line + "\n");
			Assert.True(at >= 0, "missing in order: " + line);
			output = output.Substring(at + line.Length + 1);
		}
		return output;
	}

	static AudioSource Music(string managerObject)
	{
		return GameObject.Find(managerObject).GetComponents<AudioSource>()[0];
	}

	static Transform Camera { get { return GameObject.FindGameObjectWithTag("MainCamera").transform; } }

	[Fact]
	public void MusicFollowsThePagesWithJinglesAtTheEnds()
	{
		// Dying in level 1, the retry page, then the menu: its music is already playing.
		string output = Play.Run(Play.Level1 + "wait 2\nsend Player OnNotifyHitHealthBar 100.0\nwait 6\nclick btMenu\nwait 1\n");
		string menu = InOrder(output, "[sound] interface_music", "[sound] stop interface_music", "[sound] ingame_music",
			"[sound] sad_jingle", "[sound] stop ingame_music", "ON NEGATIVE REWARD ENTER", "[sound] interface_music");
		Assert.Contains("STARTPAGE enter", menu);
		Assert.DoesNotContain("interface_music", menu);

		// Level 7 finished, its reward page, then the final page's end jingle followed by the menu music.
		output = Play.Run(Play.Continue + "wait 27\nclick btRewardContinue\nwait 3.9\n", "--prefs", Play.Prefs("cl=6\n"));
		Assert.Equal("", InOrder(output, "[sound] ingame_music", "[sound] happy_jingle", "[sound] stop ingame_music",
			"ON REWARD ENTER", "[sound] interface_music", "ON FINAL REWARD ENTER", "[sound] stop interface_music",
			"[sound] end_game_jingle", "SAVE TOTAL SCORE0", "[page] SaveHighscore(400)"));
		StringWriter log = Play.Listen();
		Play.Frames(0.2f);
		Assert.Equal("[sound] interface_music\n", log.ToString());
	}

	[Fact]
	public void FadesMoveAtTheirRatesStopAtTheirTargetsAndAboveOneRestore()
	{
		Play.Run(Play.Level1);
		// In game 1.5 a second, the menu's 1 a second; fading out stops at the first step past its target.
		foreach (string manager in new string[] { "IngameSounds", "Interface" })
		{
			float rate = manager == "IngameSounds" ? 1.5f : 1f;
			AudioSource music = Music(manager);
			GameObject.Find(manager).SendMessage("FadeOutMusic", 0.3f);
			Play.Frames(0.2f);
			Assert.Equal(0.7f - 0.2f * rate, music.volume, 3);
			Play.Frames(1f);
			Assert.InRange(music.volume, 0.3f - rate * Program.Step, 0.3f);
			GameObject.Find(manager).SendMessage("FadeInMusic", 0.5f);
			Play.Frames(0.5f);
			Assert.Equal(0.5f, music.volume);
			GameObject.Find(manager).SendMessage("FadeInMusic", 2f);
			Play.Frames(0.5f);
			Assert.Equal(0.7f, music.volume);
		}
	}

	[Fact]
	public void GameSoundsPlayForBonusesMissionsEnemiesAndThePlayer()
	{
		string output = Play.Run(Play.Level1 + "key right\nwait 1.5\nkey right\nkey left\n");
		// No turn before the ship flies.
		Assert.Equal(2, Play.Count(output, "[sound] rockets"));
		Assert.EndsWith("[sound] rockets\n[sound] rockets\n", output);

		// Aim at each enemy on screen and fire at it: shots, hits, explosions where the enemies die.
		StringWriter log = Play.Listen();
		Camera view = Camera.GetComponent<Camera>();
		List<Vector3> deaths = new List<Vector3>();
		Enemy target = null;
		for (int i = 0; i < 450; i++)
		{
			if (target != null && !target.gameObject.active)
			{
				deaths.Add(target.transform.position);
			}
			Enemy[] enemies = GameObject.Find("EnemyManager").GetComponentsInChildren<Enemy>();
			target = enemies.Length > 0 ? enemies[0] : null;
			if (target != null)
			{
				Vector3 aim = view.WorldToScreenPoint(target.transform.position);
				Engine.SetMouse(aim.x, aim.y);
			}
			if ((target != null) != Input.GetMouseButton(0))
			{
				if (target != null) Engine.MouseDown(); else Engine.MouseUp();
			}
			Play.Frames(Program.Step);
		}
		Engine.MouseUp();
		string sounds = log.ToString();

		InOrder(sounds, "[sound] enemy_entering", "[sound] default_shot", "[sound] enemy_hit", "[sound] bonus_money", "[sound] bonus_weapon",
			"[sound] powered_shot", "[sound] bonus_weapon", "[sound] laser", "[sound] side_mission_completed");
		Assert.Equal(3, Play.Count(sounds, "[sound] explosion_"));
		Assert.Equal(3, deaths.Count);
		// The pool's first free source took the last explosion, placed where that enemy died.
		Assert.Equal(deaths[2], GameObject.Find("EffectSound0").transform.position);

		// Four explosions at once at most.
		Engine.Log = log = new StringWriter();
		for (int i = 0; i < 5; i++)
		{
			GameObject.Find("IngameSounds").SendMessage("PlayEffectSound", new ZG_SoundsManager.EffectData(Vector3.zero, ZG_SoundsManager.EffectType.explosion));
		}
		Assert.Equal(4, Play.Count(log.ToString(), "[sound] explosion_"));

		// Kamikaze drones beep as they come, then pass (the mission to blow them all up fails); a drone shoots.
		output = Play.Run(Play.Continue + "wait 12\n", "--prefs", Play.Prefs("cl=4\n"));
		System.Console.WriteLine("OUT5: " + output);
		InOrder(output, "[sound] enemy_entering", "[sound] kamikaze_beep", "[sound] kamikaze_beep", "[sound] kamikaze_pass",
			"[sound] side_mission_failed", "[sound] enemy_shot");
	}

	[Fact]
	public void AnimationEventsPlayEmittersAndClipsOnThePlayersSources()
	{
		string output = Play.Run(Play.Level1 + "send Player PlayRandomClip\nsend Player PlayRandomClip\nsend Player PlayRandomClip\n"
			+ "send Player PlaySingleClip\nwait 1\nsend Player PlaySound 1\nsend Player PlaySourceSound 1,0\nsend Player PlayEmitter Sparks\n");
		AnimEvents events = GameObject.Find("Player").GetComponent<AnimEvents>();
		Assert.True(events.emitters[0].isPlaying);
		Assert.False(events.emitters[1].isPlaying);
		// A random clip on each free source (the third finds none), both sources with clip 1, clip 0 on source 1.
		Assert.Equal("", InOrder(output, "[sound] whoosh_1", "[sound] whoosh_2", "[sound] engine_burst", "[sound] whoosh_2",
			"[sound] whoosh_2", "[sound] whoosh_1"));
		Assert.Equal(5, Play.Count(output, "[sound] whoosh_"));
		Assert.Equal("whoosh_2", events.audioSources[0].clip.name);
		Assert.Equal("whoosh_1", events.audioSources[1].clip.name);
		GameObject.Find("Player").SendMessage("OnReset");
		Assert.False(events.emitters[0].isPlaying);
	}

	[Fact]
	public void SourceSoundPartThatIsNoNumberReadsAsZero()
	{
		string output = Play.Run(Play.Level1 + "send Player PlaySourceSound x,1\nsend Player PlaySourceSound 1,y\n");
		AnimEvents events = GameObject.Find("Player").GetComponent<AnimEvents>();
		Assert.EndsWith("[sound] whoosh_2\n[sound] whoosh_1\n", output);
		Assert.Equal("whoosh_2", events.audioSources[0].clip.name);
		Assert.Equal("whoosh_1", events.audioSources[1].clip.name);
		Assert.DoesNotContain("[error]", output);
	}

	[Fact]
	public void ImageEffectsRenderEachFrameThroughTheirMaterials()
	{
		Play.Run(Play.Level1 + "frames 1\n");
		Assert.Equal(3, Graphics.frameBlits.Count);
		Assert.Equal("Hidden/Sepiatone Effect", Graphics.frameBlits[0].material.shader.name);
		Assert.Equal("Hidden/Twirl Effect", Graphics.frameBlits[1].material.shader.name);
		Assert.Equal("Hidden/Vortex Effect", Graphics.frameBlits[2].material.shader.name);
		Assert.Same(Graphics.frameBlits[0].destination, Graphics.frameBlits[1].source);
		Assert.Same(Graphics.frameBlits[1].destination, Graphics.frameBlits[2].source);
		Assert.Equal(new Vector4(0.5f, 0.5f, 0.3f, 0.3f), (Vector4)Graphics.frameBlits[1].values["_CenterRadius"]);
		Assert.Equal(new Vector4(0.5f, 0.5f, 0.4f, 0.4f), (Vector4)Graphics.frameBlits[2].values["_CenterRadius"]);
		// A turn by -50 degrees about z.
		Matrix4x4 rotation = (Matrix4x4)Graphics.frameBlits[1].values["_RotationMatrix"];
		Assert.Equal((float)System.Math.Cos(50.0 * System.Math.PI / 180.0), rotation.m00, 4);
		Assert.Equal(-(float)System.Math.Sin(50.0 * System.Math.PI / 180.0), rotation.m10, 4);

		// Each frame hands the current angle; without a shader an effect switches itself off.
		Camera.GetComponent<TwirlEffect>().angle = 90f;
		GameObject other = new GameObject("EffectCamera");
		other.AddComponent<Camera>();
		VortexEffect bare = other.AddComponent<VortexEffect>();
		Play.Frames(Program.Step);
		Assert.False(bare.enabled);
		Assert.Equal(3, Graphics.frameBlits.Count);
		Assert.Equal(-1f, ((Matrix4x4)Graphics.frameBlits[1].values["_RotationMatrix"]).m10, 4);
	}

	static ZG_CameraManager.CamStates CamState { get { return Camera.GetComponent<ZG_CameraManager>().CamState; } }

	[Fact]
	public void CameraShowsTheSlideshowFollowsShakesAndEndsTheFinishedLevel()
	{
		// Before play the slideshow loops its clips in one of its three orders.
		Play.Run("frames 5\nclick btPlaySP\n");
		Animation slides = GameObject.FindGameObjectWithTag("SlideshowRef").GetComponent<Animation>();
		string shown = "";
		for (int i = 0; i < 450; i++)
		{
			Play.Frames(Program.Step);
			foreach (AnimationState clip in slides)
			{
				string number = clip.name.Substring(clip.name.Length - 1);
				if (slides.IsPlaying(clip.name) && !shown.EndsWith(number))
				{
					shown += number;
				}
			}
		}
		Assert.Equal(ZG_CameraManager.CamStates.slideshow, CamState);
		Assert.True(shown.Length >= 5 && ("1234123412341234" + "|2143214321432143" + "|3423342334233423").Contains(shown), shown);

		// Play: the camera follows; a shot shakes it, and the shake dies out.
		Play.Run(Play.Level1 + "wait 2\n");
		Assert.Equal(ZG_CameraManager.CamStates.follow, CamState);
		Assert.Equal(new Vector3(0f, 2f, -8f), Camera.position - GameObject.Find("Player").transform.position);
		Engine.MouseDown();
		Play.Frames(2f * Program.Step);
		Engine.MouseUp();
		Assert.NotEqual(2f, Camera.position.y);
		Play.Frames(1f);
		Assert.Equal(2f, Camera.position.y);

		// The finished level: fade out after 2 s, back to the offgame pages after 4 s.
		StringWriter log = Play.Listen();
		List<string> frames = new List<string>();
		for (int i = 0; i < 30 * 25; i++)
		{
			int before = log.ToString().Length;
			Play.Frames(Program.Step);
			frames.Add(log.ToString().Substring(before));
		}
		int finished = frames.FindIndex(f => f.Contains("[sound] happy_jingle"));
		Assert.InRange(frames.FindIndex(finished + 1, f => f.Contains("[sound] rocket_start")) - finished, 60, 61);
		Assert.InRange(frames.FindIndex(f => f.Contains("ReturnToOffgame")) - finished, 120, 121);
	}
}
