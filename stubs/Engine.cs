// Stand-in for the Unity player's own part: the scene registry, the frame loop and the input feed that the host
// drives (no Unity here; see README).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> pendingDestroys = new List<Object>();
		internal static List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static bool building;

		// Where PlayerPrefs live (null: in memory only).
		public static string PrefsFile;

		// What Application.absoluteURL returns.
		public static string AbsoluteURL = "";

		// Debug.Log, [page] and [www] lines (null: the console's current output).
		private static TextWriter log;

		public static TextWriter Log
		{
			get { return log ?? Console.Out; }
			set { log = value; }
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		// A template (prefab): it and everything under it stay outside the scene, only Instantiate copies it.
		// Mark it before adding components, as a prefab never wakes.
		public static void MarkAsset(GameObject go)
		{
			go.asset = true;
		}

		// Destroys every root not kept by DontDestroyOnLoad, then builds the scene; Awake runs once it is all built.
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.asset)
				{
					Object.DestroyImmediate(go);
				}
			}
			Application.loadedLevelName = name;
			building = true;
			try
			{
				build();
			}
			finally
			{
				building = false;
			}
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null)
				{
					Wake(go);
				}
			}
		}

		// One frame: Start, Update, coroutines, LateUpdate, built-in components, triggers, cameras, end of frame.
		public static void Step(float dt)
		{
			objects.RemoveAll(go => go.destroyed);
			Time.deltaTime = dt;
			Time.now += dt;
			Time.frameCount++;

			bool started = true;
			while (started)
			{
				started = false;
				foreach (MonoBehaviour mb in Behaviours())
				{
					if (!mb.started && mb.awoken && Runs(mb))
					{
						mb.started = true;
						started = true;
						Component.CallMethod(mb, "Start");
					}
				}
			}
			Call("Update");
			Coroutine.ResumeAll(false);
			Call("LateUpdate");
			foreach (GameObject go in GameObject.AllActiveSceneObjects())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (!c.destroyed && !(c is Behaviour && !((Behaviour)c).enabled))
					{
						try
						{
							c.EngineFrame(dt);
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
					}
				}
			}
			Physics.CheckTriggers();
			Camera.RenderAll();

			Coroutine.ResumeAll(true);
			List<Object> destroys = pendingDestroys;
			pendingDestroys = new List<Object>();
			foreach (Object o in destroys)
			{
				Object.DestroyImmediate(o);
			}
			List<AsyncOperation> loads = pendingLoads;
			pendingLoads = new List<AsyncOperation>();
			foreach (AsyncOperation op in loads)
			{
				LoadScene(op.levelName);
				op.isDone = true;
				op.progress = 1f;
			}
			Input.EndFrame();
		}

		// Forgets every object (they read as destroyed), scene, coroutine, the time, input and the prefs cache.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects = new List<GameObject>();
			pendingDestroys = new List<Object>();
			pendingLoads = new List<AsyncOperation>();
			scenes = new Dictionary<string, Action>();
			building = false;
			Coroutine.Reset();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Application.loadedLevelName = "";
			Screen.showCursor = true;
		}

		public static void Seed(int seed)
		{
			Random.SetSeed(seed);
		}

		// Key names: KeyCode names in any case ("Space", "Keypad7", "LeftArrow") or Unity's ("space", "[7]", "left", "1").
		public static void PressKey(string name) { Input.Press(Input.KeyFromName(name)); }
		public static void HoldKey(string name) { Input.Hold(Input.KeyFromName(name)); }
		public static void ReleaseKey(string name) { Input.Release(Input.KeyFromName(name)); }
		public static void SetMouse(float x, float y) { Input.mouse = new Vector3(x, y, 0f); }
		public static void MouseDown() { Input.MouseButton(true); }
		public static void MouseUp() { Input.MouseButton(false); }

		// Awake of a component on an active scene object (not while a scene is being built: then all wake after).
		internal static void Awaken(Component c)
		{
			if (building || c.awoken || c.destroyed || !c.gameObject.activeInHierarchy || c.gameObject.IsAsset)
			{
				return;
			}
			c.awoken = true;
			if (c is MonoBehaviour)
			{
				Component.CallMethod(c, "Awake");
			}
		}

		internal static void Wake(GameObject go)
		{
			if (building || !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				Awaken(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Wake(child.gameObject);
			}
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.AllActiveSceneObjects())
			{
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour)
					{
						list.Add((MonoBehaviour)c);
					}
				}
			}
			return list;
		}

		private static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.destroyed;
		}

		private static void Call(string method)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && Runs(mb))
				{
					Component.CallMethod(mb, method);
				}
			}
		}
	}
}
