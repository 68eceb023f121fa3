// The start: does the part a Unity player would do. It builds the scenes (Scenes.cs), runs the frame loop at a
// fixed step and takes input as typed commands, one a line; the game's log is the output.
using System;
using System.Globalization;
using System.IO;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Every engine frame advances by this fixed time, so "wait" converts seconds to frames with
	/// it: "wait 1" runs 30 frames, and "wait 0.5" rounds 15 to 15.
	/// </summary>
	public const float Step = 1f / 30f;

	public static int Main(string[] args)
	{
		return Run(Console.In, Console.Out, args);
	}

	// Runs the game on a script of commands; tests call it in-process.
	public static int Run(TextReader input, TextWriter output, string[] args)
	{
		// The engine is reset first so that a second in-process run starts fresh, and the defaults
		// are set before the arguments can override them.
		Engine.Reset();
		Engine.Log = output;
		Engine.PrefsFile = null;
		Engine.AbsoluteURL = "http://localhost/game/index.html?lang=en";
		// Arguments are read in pairs. A trailing flag with no value is ignored, and an unknown
		// flag is skipped together with its value.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--prefs")
			{
				Engine.PrefsFile = args[i + 1];
			}
			else if (args[i] == "--url")
			{
				Engine.AbsoluteURL = args[i + 1];
			}
		}
		// Seeding before any scene loads means the same script always produces the same log.
		Engine.Seed(1);
		Scenes.Register();
		Engine.LoadScene("main");
		string line;
		while ((line = input.ReadLine()) != null)
		{
			// A null separator set splits on any whitespace. Blank lines and lines starting with
			// "#" are treated as script comments.
			string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#"))
			{
				continue;
			}
			if (w[0] == "quit")
			{
				break;
			}
			// Any exception from a command, such as a missing argument, a bad number or a failure
			// inside the game, is written on one "?" line, and the script continues.
			try
			{
				Command(w, output);
			}
			catch (Exception e)
			{
				output.WriteLine("? " + line.Trim() + ": " + e.Message);
			}
		}
		output.Flush();
		return 0;
	}

	static void Command(string[] w, TextWriter output)
	{
		switch (w[0])
		{
		case "wait":
			Frames(Mathf.RoundToInt(Number(w, 1) / Step));
			break;
		case "frames":
			Frames((int)Number(w, 1));
			break;
		// A key press runs one frame so the game sees it. "hold" and "release" only change key
		// state and run no frame.
		case "key":
			Engine.PressKey(Arg(w, 1));
			Frames(1);
			break;
		case "hold":
			Engine.HoldKey(Arg(w, 1));
			break;
		case "release":
			Engine.ReleaseKey(Arg(w, 1));
			break;
		case "mouse":
			Engine.SetMouse(Number(w, 1), Number(w, 2));
			break;
		case "down":
			Engine.MouseDown();
			Frames(1);
			break;
		case "up":
			Engine.MouseUp();
			Frames(1);
			break;
		case "click":
			// A click dispatches down, up and click in that order, then runs one frame.
			Mouse(Arg(w, 1), output, MouseEvent.MOUSE_DOWN, MouseEvent.MOUSE_UP, MouseEvent.CLICK);
			break;
		case "hover":
			Mouse(Arg(w, 1), output, MouseEvent.MOUSE_ENTER);
			break;
		case "leave":
			Mouse(Arg(w, 1), output, MouseEvent.MOUSE_LEAVE);
			break;
		case "send":
			Send(w, output);
			break;
		case "screen":
			output.WriteLine("screen: " + Application.loadedLevelName);
			Print(MovieClipOverlayCameraBehaviour.instance.stage, "", output);
			break;
		default:
			output.WriteLine("? unknown command: " + w[0]);
			break;
		}
	}

	static string Arg(string[] w, int i)
	{
		if (i >= w.Length)
		{
			throw new ArgumentException("missing argument");
		}
		return w[i];
	}

	static float Number(string[] w, int i)
	{
		return float.Parse(Arg(w, i), CultureInfo.InvariantCulture);
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Engine.Step(Step);
		}
	}

	// The page (or a tester) calls a method on a named object: the value is a number when it reads as one.
	static void Send(string[] w, TextWriter output)
	{
		// If no object has this name, no message is sent and no frame runs.
		GameObject go = GameObject.Find(Arg(w, 1));
		if (go == null)
		{
			output.WriteLine("? no object: " + w[1]);
			return;
		}
		if (w.Length > 3)
		{
			int i;
			float f;
			object value = w[3];
			// The value is an int if it parses as one, otherwise a float, otherwise it stays a
			// string: "5" gives 5, "2.5" gives 2.5f and "on" gives "on". Words after the fourth
			// are ignored.
			if (int.TryParse(w[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				value = i;
			}
			else if (float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				value = f;
			}
			go.SendMessage(Arg(w, 2), value);
		}
		else
		{
			go.SendMessage(Arg(w, 2));
		}
		Frames(1);
	}

	// uniSWF mouse events go to the topmost visible clip of that name.
	static void Mouse(string name, TextWriter output, params string[] types)
	{
		// The search starts with no match, and a later match overwrites an earlier one.
		DisplayObject target = Find(MovieClipOverlayCameraBehaviour.instance.stage, name, null);
		if (target == null)
		{
			output.WriteLine("? no visible clip: " + name);
			return;
		}
		foreach (string type in types)
		{
			target.dispatchEvent(new MouseEvent(type));
		}
		Frames(1);
	}

	// Depth first, children in drawing order: the last match is drawn on top.
	static DisplayObject Find(DisplayObjectContainer parent, string name, DisplayObject found)
	{
		for (int i = 0; i < parent.numChildren; i++)
		{
			DisplayObject child = parent.getChildAt(i);
			// An invisible child hides its whole subtree from the search.
			if (!child.visible)
			{
				continue;
			}
			if (child.name == name && child.mouseEnabled)
			{
				found = child;
			}
			DisplayObjectContainer container = child as DisplayObjectContainer;
			// A container can match even when its children are closed to the mouse; only the
			// descent is skipped.
			if (container != null && container.mouseChildrenEnabled)
			{
				found = Find(container, name, found);
			}
		}
		return found;
	}

	static void Print(DisplayObjectContainer parent, string indent, TextWriter output)
	{
		for (int i = 0; i < parent.numChildren; i++)
		{
			DisplayObject child = parent.getChildAt(i);
			if (!child.visible)
			{
				continue;
			}
			string line = indent + child.name;
			MovieClip clip = child as MovieClip;
			if (clip != null)
			{
				// A clip on frame 3 labelled "idle" prints as "name [3 idle]". Without a label it
				// prints as "name [3]".
				line += " [" + clip.currentFrame + (clip.currentLabel != null ? " " + clip.currentLabel : "") + "]";
			}
			TextField field = child as TextField;
			if (field != null)
			{
				line += " \"" + field.text + "\"";
			}
			output.WriteLine(line);
			if (child is DisplayObjectContainer)
			{
				// Each level of depth adds two spaces of indent.
				Print((DisplayObjectContainer)child, indent + "  ", output);
			}
		}
	}
}
