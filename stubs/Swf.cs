// Stand-in for the uniSWF Flash runtime (pumpkin.display, pumpkin.events, pumpkin.text, pumpkin.swf):
// a display tree with no art, timelines with labels and frame scripts, and mouse events (no Unity or Flash here; see README).
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.events
{
	public class CEvent
	{
		public string type;
		public object target;
		public object currentTarget;
		// Mouse events bubble from the clip up through its parents, as in Flash.
		public bool bubbles;

		public CEvent(string type, bool bubbles = false)
		{
			this.type = type;
			this.bubbles = bubbles;
		}
	}

	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_ENTER = "mouseEnter";
		public const string MOUSE_LEAVE = "mouseLeave";

		public MouseEvent(string type) : base(type, true)
		{
		}
	}

	public class EventDispatcher
	{
		public delegate void EventCallback(CEvent e);

		private Dictionary<string, List<EventCallback>> listeners = new Dictionary<string, List<EventCallback>>();

		// As in Flash, registering the same listener for the same type again has no effect.
		public void addEventListener(string type, EventCallback callback)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(type, out list))
			{
				list = new List<EventCallback>();
				listeners[type] = list;
			}
			if (!list.Contains(callback))
				list.Add(callback);
		}

		public void removeEventListener(string type, EventCallback callback)
		{
			List<EventCallback> list;
			if (listeners.TryGetValue(type, out list))
				list.Remove(callback);
		}

		public void removeAllEventListeners(string type)
		{
			listeners.Remove(type);
		}

		public bool hasEventListener(string type)
		{
			List<EventCallback> list;
			return listeners.TryGetValue(type, out list) && list.Count > 0;
		}

		// Calls this object's listeners for e.type (those registered when the dispatch reaches it), then, for a
		// bubbling event on a display object, its parent's, and so on up to the root. target is the first object.
		public void dispatchEvent(CEvent e)
		{
			e.target = this;
			EventDispatcher node = this;
			while (node != null)
			{
				List<EventCallback> list;
				if (node.listeners.TryGetValue(e.type, out list))
				{
					e.currentTarget = node;
					foreach (EventCallback callback in list.ToArray())
						callback(e);
				}
				pumpkin.display.DisplayObject shown = node as pumpkin.display.DisplayObject;
				node = (e.bubbles && shown != null) ? shown.parent : null;
			}
		}
	}
}

namespace pumpkin.display
{
	using pumpkin.events;

	public class DisplayObject : EventDispatcher
	{
		public string name;
		public DisplayObjectContainer parent { get; internal set; }
		public float x;
		public float y;
		public float scaleX = 1f;
		public float scaleY = 1f;
		public float alpha = 1f;
		public bool visible = true;
		public bool mouseEnabled = true;
		public Color colorTransform = Color.white;

		// Blank art has no size, whatever its scale; a size can't be set on it.
		public virtual float width
		{
			get { return 0f; }
			set { }
		}

		public float height
		{
			get { return 0f; }
		}
	}

	public class DisplayObjectContainer : DisplayObject
	{
		private List<DisplayObject> children = new List<DisplayObject>();

		public bool mouseChildrenEnabled = true;

		// Children are drawn in index order: the last one is on top.
		public int numChildren
		{
			get { return children.Count; }
		}

		public DisplayObject getChildAt(int index)
		{
			return children[index];
		}

		// The child of that name; blank art has every named child its code asks for, so the first time a name is
		// asked for, a blank one of type T is made and added on top.
		public T getChildByName<T>(string name) where T : DisplayObject, new()
		{
			foreach (DisplayObject child in children)
			{
				if (child.name == name && child is T)
					return (T)child;
			}
			T made = new T();
			made.name = name;
			addChild(made);
			return made;
		}

		// As in Flash, a child that has a parent is taken from it first; adding a child again moves it on top.
		public DisplayObject addChild(DisplayObject child)
		{
			return addChildAt(child, children.Count);
		}

		// An index past the end adds on top: real art would have held the children that blank art only makes
		// when they are asked for.
		public DisplayObject addChildAt(DisplayObject child, int index)
		{
			if (child.parent != null)
				child.parent.removeChild(child);
			children.Insert(System.Math.Min(index, children.Count), child);
			child.parent = this;
			return child;
		}

		// Removing something that is not a child (or null) does nothing.
		public DisplayObject removeChild(DisplayObject child)
		{
			if (child != null && children.Remove(child))
				child.parent = null;
			return child;
		}
	}

	public class Sprite : DisplayObjectContainer
	{
	}

	public class MovieClip : Sprite
	{
		private int frame = 1;
		private bool playing;
		private Dictionary<string, int> labels;
		private Dictionary<int, EventDispatcher.EventCallback> frameScripts = new Dictionary<int, EventDispatcher.EventCallback>();

		// Every blank clip (made here or by getChildByName) starts stopped on frame 1: blank art shows nothing
		// moving, and every frame script in the game is reached after an explicit play/gotoAndPlay.
		public MovieClip()
		{
		}

		// "file.swf:Symbol": a blank clip named after the symbol.
		public MovieClip(string symbol)
		{
			name = symbol.Substring(symbol.LastIndexOf(':') + 1);
		}

		public int totalFrames
		{
			get { return 100; }
		}

		public int currentFrame
		{
			get { return frame; }
		}

		// As in Flash: the label of the current frame, else of the nearest labelled frame before it, else null.
		public string currentLabel
		{
			get
			{
				string found = frame == totalFrames ? "end" : null;
				int foundFrame = 0;
				if (found == null && labels != null)
				{
					foreach (KeyValuePair<string, int> label in labels)
					{
						if (label.Value <= frame && label.Value > foundFrame)
						{
							found = label.Key;
							foundFrame = label.Value;
						}
					}
				}
				return found;
			}
		}

		// "end" is the last frame; any other label names the frame where it was first asked for (2, 3, ... in
		// order of first use on this clip).
		private int LabelFrame(string label)
		{
			if (label == "end")
				return totalFrames;
			if (labels == null)
				labels = new Dictionary<string, int>();
			int found;
			if (!labels.TryGetValue(label, out found))
			{
				found = labels.Count + 2;
				labels[label] = found;
			}
			return found;
		}

		// Frame numbers out of range go to the first or last frame. Arriving on another frame runs its script.
		private void EnterFrame(int f)
		{
			f = System.Math.Max(1, System.Math.Min(f, totalFrames));
			if (f == frame)
				return;
			frame = f;
			EventDispatcher.EventCallback script;
			if (frameScripts.TryGetValue(frame, out script))
			{
				CEvent e = new CEvent("frameScript");
				e.target = this;
				e.currentTarget = this;
				script(e);
			}
		}

		public void gotoAndStop(int f)
		{
			playing = false;
			EnterFrame(f);
		}

		public void gotoAndStop(string label)
		{
			gotoAndStop(LabelFrame(label));
		}

		public void gotoAndPlay(int f)
		{
			playing = true;
			EnterFrame(f);
		}

		public void gotoAndPlay(string label)
		{
			gotoAndPlay(LabelFrame(label));
		}

		public void play()
		{
			playing = true;
		}

		public void stop()
		{
			playing = false;
		}

		// The script runs each time the clip arrives on that frame; null removes it.
		public void addFrameScript(int f, EventDispatcher.EventCallback script)
		{
			if (script == null)
				frameScripts.Remove(f);
			else
				frameScripts[f] = script;
		}

		public void addFrameScript(string label, EventDispatcher.EventCallback script)
		{
			addFrameScript(LabelFrame(label), script);
		}

		// One rendered frame: a playing clip moves to the next frame, from the last back to the first.
		internal void Advance()
		{
			if (playing)
				EnterFrame(frame == totalFrames ? 1 : frame + 1);
		}
	}

	public class Stage : DisplayObjectContainer
	{
		// Moves every clip on the stage one frame (the clips as they were when the frame began); the overlay
		// camera's LateUpdate calls it once a rendered frame.
		public static void Advance()
		{
			if (pumpkin.swf.MovieClipOverlayCameraBehaviour.instance == null)
				return;
			List<MovieClip> clips = new List<MovieClip>();
			Collect(pumpkin.swf.MovieClipOverlayCameraBehaviour.instance.stage, clips);
			foreach (MovieClip clip in clips)
				clip.Advance();
		}

		private static void Collect(DisplayObjectContainer container, List<MovieClip> clips)
		{
			for (int i = 0; i < container.numChildren; i++)
			{
				DisplayObject child = container.getChildAt(i);
				if (child is MovieClip)
					clips.Add((MovieClip)child);
				if (child is DisplayObjectContainer)
					Collect((DisplayObjectContainer)child, clips);
			}
		}
	}
}

namespace pumpkin.text
{
	using pumpkin.display;

	public class TextFormat
	{
		public float letterSpacing;
	}

	public class Glyph
	{
		public float charWidth;
	}

	public class TextField : DisplayObject
	{
		public string text = "";
		public bool multiline;
		public TextFormat textFormat = new TextFormat();
		private float boxWidth;

		public override float width
		{
			get { return boxWidth; }
			set { boxWidth = value; }
		}

		// No font here: every character is 10 wide.
		public Glyph getGlyph(char c)
		{
			Glyph glyph = new Glyph();
			glyph.charWidth = 10f;
			return glyph;
		}
	}
}

namespace pumpkin.swf
{
	using pumpkin.display;

	// On the UI camera: holds the stage the interface draws on and moves its clips once a frame.
	public class MovieClipOverlayCameraBehaviour : MonoBehaviour
	{
		public static string overlayCameraName;
		public static MovieClipOverlayCameraBehaviour instance;

		public Stage stage;

		void Awake()
		{
			instance = this;
			stage = new Stage();
		}

		void LateUpdate()
		{
			Stage.Advance();
		}
	}
}
