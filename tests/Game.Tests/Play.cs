using System.IO;
using System.Text.RegularExpressions;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the host in-process on a script of typed commands and returns what it printed; the game's objects stay
// in place afterwards for the test to look at. Also the helpers several test classes share.
public static class Play
{
	// Level 1 from a fresh start, gameplay started (tutorial hidden, then play).
	public const string Level1 = "frames 5\nclick btPlaySP\nwait 3\nkey space\nkey space\n";
	// The level the prefs file holds, from the start page's Continue, gameplay started the same way.
	public const string Continue = "frames 5\nclick btContinueSP\nwait 3\nkey space\nkey space\n";

	public static string Run(string script, params string[] args)
	{
		StringWriter output = new StringWriter();
		Program.Run(new StringReader(script), output, args);
		return output.ToString();
	}

	// A new temp file holding that text, for --prefs.
	public static string Prefs(string content)
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, content);
		return file;
	}

	// What the game prints from now on.
	public static StringWriter Listen()
	{
		StringWriter log = new StringWriter();
		Engine.Log = log;
		return log;
	}

	// Runs on from where the script left off (no input) for that long, in the host's steps.
	public static void Frames(float seconds)
	{
		for (int i = Mathf.RoundToInt(seconds / Program.Step); i > 0; i--)
		{
			Engine.Step(Program.Step);
		}
	}

	// Runs on from where the script left off (no input) for n of the host's steps.
	public static void Steps(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Engine.Step(Program.Step);
		}
	}

	// How often the line occurs in the text (or a log's text so far).
	public static int Count(object text, string line)
	{
		return Regex.Matches(text.ToString(), Regex.Escape(line)).Count;
	}

	// The topmost visible display object of that name on the interface stage, or under parent: depth first,
	// children in drawing order, so the last match is drawn on top.
	public static DisplayObject Find(string name)
	{
		return Find(MovieClipOverlayCameraBehaviour.instance.stage, name);
	}

	public static DisplayObject Find(DisplayObjectContainer parent, string name)
	{
		DisplayObject found = null;
		for (int i = 0; i < parent.numChildren; i++)
		{
			DisplayObject child = parent.getChildAt(i);
			if (child.visible)
			{
				found = child.name == name ? child : found;
				DisplayObject inside = child is DisplayObjectContainer ? Find((DisplayObjectContainer)child, name) : null;
				found = inside ?? found;
			}
		}
		return found;
	}

	// The game's interface, found by name.
	public static ZG_Interface Interface()
	{
		return GameObject.Find("Interface").GetComponent<ZG_Interface>();
	}
}
