// Stand-in for the Unity engine: Application, AsyncOperation, WWW, PlayerPrefs, Time, Input, KeyCode, Screen, Debug;
// the web page around the game is a log of `[page]` and `[www]` lines (no Unity, no network here; see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";

		// The page address the game sees (the host's --url).
		public static string absoluteURL { get { return Engine.AbsoluteURL; } }

		// Loads at the end of the frame (see Engine.Step).
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			op.levelName = levelName;
			Engine.pendingLoads.Add(op);
			return op;
		}

		/// <summary>
		/// Any scene registered with Engine counts as loadable; nothing is streamed, unlike a Unity
		/// web player, where a level can be loadable only once its data has arrived.
		/// </summary>
		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return Engine.scenes.ContainsKey(levelName);
		}

		/// <summary>
		/// Gives only 1 or 0, never the partial progress Unity reports while a level streams in.
		/// </summary>
		public static float GetStreamProgressForLevel(string levelName)
		{
			return CanStreamedLevelBeLoaded(levelName) ? 1f : 0f;
		}

		public static void ExternalEval(string script)
		{
			Engine.Log.WriteLine("[page] " + script);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			string[] parts = new string[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				parts[i] = ToScript(args[i]);
			}
			Engine.Log.WriteLine("[page] " + functionName + "(" + string.Join(", ", parts) + ")");
		}

		private static string ToScript(object arg)
		{
			if (arg is string)
			{
				return "\"" + ((string)arg).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
			}
			if (arg is bool)
			{
				return (bool)arg ? "true" : "false";
			}
			return arg == null ? "null" : Convert.ToString(arg, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Unlike Unity, where progress climbs during loading, progress stays 0 and isDone false until
	/// Engine.Step loads the level at the end of the frame; then they jump to 1 and true together.
	/// </summary>
	public sealed class AsyncOperation : YieldInstruction
	{
		internal string levelName;

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	// No network: the request is logged and done at once.
	public sealed class WWW
	{
		public WWW(string url, byte[] postData)
		{
			Engine.Log.WriteLine("[www] " + url);
		}

		public bool isDone { get { return true; } }
	}

	// Kept in Engine.PrefsFile (one key=value a line), read on first use, written by Save.
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (Engine.PrefsFile != null && File.Exists(Engine.PrefsFile))
					{
						foreach (string line in File.ReadAllLines(Engine.PrefsFile))
						{
							int eq = line.IndexOf('=');
							if (eq > 0)
							{
								values[line.Substring(0, eq)] = line.Substring(eq + 1);
							}
						}
					}
				}
				return values;
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string text;
			int value;
			return Values.TryGetValue(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static void Save()
		{
			if (Engine.PrefsFile == null)
			{
				return;
			}
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(Engine.PrefsFile, lines);
		}

		internal static void Reset()
		{
			values = null;
		}
	}

	public static class Time
	{
		internal static double now;
		internal static int frameCount;

		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Reset()
		{
			now = 0;
			frameCount = 0;
			deltaTime = 0f;
			fixedDeltaTime = 0.02f;
		}
	}

	/// <summary>
	/// Only a handful of Unity's key codes are defined, with Unity's values, so KeyFromName fails
	/// on any other key name.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		RightArrow = 275,
		LeftArrow = 276
	}

	// Fed by the host through Engine; "down" lasts one frame.
	public static class Input
	{
		private static HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static HashSet<KeyCode> down = new HashSet<KeyCode>();
		private static HashSet<KeyCode> pressedOnly = new HashSet<KeyCode>();
		private static bool mouseHeld, mouseDown;
		internal static Vector3 mouse;

		public static Vector3 mousePosition { get { return mouse; } }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyDown(string name) { return down.Contains(KeyFromName(name)); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		/// <summary>
		/// Only the left button (0) is ever reported; Unity also reports the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

		// KeyCode names (any case) and Unity's key names: "space", "p", "1", "[7]", "left", "right".
		internal static KeyCode KeyFromName(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9')
			{
				return KeyCode.Alpha0 + (n[0] - '0');
			}
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9')
			{
				return KeyCode.Keypad0 + (n[1] - '0');
			}
			switch (n)
			{
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
			}
			KeyCode key;
			if (n.Length > 0 && char.IsLetter(n[0]) && Enum.TryParse(n, true, out key))
			{
				return key;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static void Press(KeyCode key)
		{
			down.Add(key);
			if (held.Add(key))
			{
				pressedOnly.Add(key);
			}
		}

		internal static void Hold(KeyCode key)
		{
			if (held.Add(key))
			{
				down.Add(key);
			}
			pressedOnly.Remove(key);
		}

		internal static void Release(KeyCode key)
		{
			held.Remove(key);
			pressedOnly.Remove(key);
		}

		internal static void MouseButton(bool pressed)
		{
			mouseDown |= pressed && !mouseHeld;
			mouseHeld = pressed;
		}

		internal static void EndFrame()
		{
			down.Clear();
			held.ExceptWith(pressedOnly);
			pressedOnly.Clear();
			mouseDown = false;
		}

		internal static void Reset()
		{
			EndFrame();
			held.Clear();
			mouseHeld = false;
			mouse = Vector3.zero;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 800 by 600, whereas Unity reports the player window's actual size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
		public static bool showCursor { get; set; } = true;
	}

	// To Engine.Log; errors marked as such.
	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log.WriteLine(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			Log("[error] " + message);
		}

		// An exception thrown by game code: logged, the frame goes on (as in Unity).
		internal static void LogException(Exception e)
		{
			List<string> lines = new List<string> { e.GetType().Name + ": " + e.Message };
			foreach (string line in (e.StackTrace ?? "").Split('\n'))
			{
				if (!line.Contains(" System.Reflection."))
				{
					lines.Add(line.TrimEnd());
				}
			}
			LogError(string.Join("\n", lines));
		}
	}
}
