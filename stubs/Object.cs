// Stand-in for the Unity engine: Object, Component, Behaviour, MonoBehaviour, messages, coroutines, attributes
// (no Unity here; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Provides Unity-style objects, components, messages and coroutines. Object compares a
	/// destroyed instance equal to null; Destroy only queues the object in Engine.pendingDestroys,
	/// while DestroyImmediate marks a GameObject, its children and its components destroyed at
	/// once. Instantiate rebuilds the whole GameObject tree, copies each component's fields through
	/// Remap so references into the original tree point into the copy, then calls EngineAwake on
	/// every copy and Engine.Wake on the new root. Components find message receivers by name
	/// through a per-type cache of reflected methods. Coroutine.Start runs a routine to its first
	/// yield; ResumeAll then resumes each one whose wait is over and drops those whose owner is
	/// gone or inactive.
	/// </summary>
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	/// <summary>
	/// Only Sphere, Cylinder and Cube are defined here; Unity's enum also has Capsule (1), Plane
	/// (4) and Quad (5).
	/// </summary>
	public enum PrimitiveType
	{
		Sphere = 0,
		Cylinder = 2,
		Cube = 3
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is dropped in this stub; in Unity it sets where the script appears in the
		/// Component menu.
		/// </summary>
		public AddComponentMenu(string menuName) {}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type type;

		/// <summary>
		/// Only the one-type constructor exists here; Unity's attribute also has constructors
		/// taking two or three types.
		/// </summary>
		public RequireComponent(Type requiredComponent)
		{
			type = requiredComponent;
		}
	}

	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		private static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
			{
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		// Removed at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (obj != null)
			{
				Engine.pendingDestroys.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
				return;
			}
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					DestroyImmediate(child.gameObject);
				}
				foreach (Component comp in go.components)
				{
					comp.destroyed = true;
				}
				go.transform.Link(null);
			}
			else if (c != null)
			{
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Component c = target as Component;
			GameObject go = c != null ? c.gameObject : target as GameObject;
			if (go != null)
			{
				go.keepOnLoad = true;
			}
		}

		// Deep-copies the GameObject tree (of a component's GameObject), remapping references into the copy.
		private static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			Component comp = original as Component;
			GameObject go = comp != null ? comp.gameObject : original as GameObject;
			if (go == null)
			{
				Object plain = (Object)original.MemberwiseClone();
				plain.name = original.name + "(Clone)";
				return plain;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> copied = new List<Component>();
			GameObject root = CopyTree(go, null, map, copied);
			foreach (Component c in copied)
			{
				c.CopyTo((Component)map[c], map);
			}
			root.name = go.name + "(Clone)";
			root.transform.localPosition = place ? position : go.transform.position;
			root.transform.localRotation = place ? rotation : go.transform.rotation;
			root.transform.localScale = go.transform.lossyScale;
			foreach (Component c in copied)
			{
				((Component)map[c]).EngineAwake();
			}
			Engine.Wake(root);
			return comp != null ? map[comp] : root;
		}

		private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> copied)
		{
			GameObject dst = new GameObject(src.name);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.activeSelf = src.activeSelf;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			dst.transform.Link(parent);
			foreach (Component c in src.components)
			{
				if (!(c is Transform))
				{
					Component n = (Component)Activator.CreateInstance(c.GetType());
					dst.Attach(n);
					map[c] = n;
					copied.Add(c);
				}
			}
			foreach (Transform child in src.transform.children.ToArray())
			{
				CopyTree(child.gameObject, dst.transform, map, copied);
			}
			return dst;
		}
	}

	public class Component : Object
	{
		private GameObject owner;
		internal bool awoken;
		internal bool started;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Animation animation { get { return owner.animation; } }

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool active
		{
			get { return owner.active; }
			set { owner.active = value; }
		}

		internal void AttachTo(GameObject go)
		{
			owner = go;
		}

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { owner.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { owner.BroadcastMessage(methodName, value, options); }

		// Built-in components' setup, right after AddComponent (and on the copies Instantiate makes).
		internal virtual void EngineAwake() {}

		// Built-in components' per-frame work, after LateUpdate.
		internal virtual void EngineFrame(float dt) {}

		// Instantiate: copies every field below Component into the copy, references into the copied tree remapped.
		internal virtual void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(copy, Remap(f.GetValue(this), map));
				}
			}
		}

		// Objects of the copied tree become their copies; arrays and lists are copied element by element.
		internal static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(Remap(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
				{
					list.Add(Remap(item, map));
				}
				return list;
			}
			return value;
		}

		private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// Methods of that name, any visibility, the most derived class first (engine base classes excluded).
		internal static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!methodCache.TryGetValue(type, out byName))
			{
				methodCache[type] = byName = new Dictionary<string, MethodInfo[]>();
			}
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name)
						{
							list.Add(m);
						}
					}
				}
				byName[name] = found = list.ToArray();
			}
			return found;
		}

		private static bool Fits(MethodInfo m, object[] args)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length != args.Length)
			{
				return false;
			}
			for (int i = 0; i < ps.Length; i++)
			{
				if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
				{
					return false;
				}
			}
			return true;
		}

		// Finds a method of that name taking these arguments and calls it; exceptions are logged, as Unity does.
		internal static bool CallMethod(Component target, string method, params object[] args)
		{
			foreach (MethodInfo m in Methods(target.GetType(), method))
			{
				if (Fits(m, args))
				{
					Invoke(target, m, args);
					return true;
				}
			}
			return false;
		}

		internal static void Invoke(Component target, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		// A message: the method with the value, or with no parameter.
		internal static bool Deliver(Component target, string method, object value)
		{
			MethodInfo[] methods = Methods(target.GetType(), method);
			if (methods.Length == 0)
			{
				return false;
			}
			if ((value != null && CallMethod(target, method, value)) || CallMethod(target, method))
			{
				return true;
			}
			Debug.LogError("Failed to call function " + method + " of class " + target.GetType().Name + ": wrong parameters");
			return true;
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Only the IEnumerator form exists in this stub; Unity can also start a coroutine by
		/// method name and has StopCoroutine.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.Start(this, routine);
		}
	}

	public class YieldInstruction
	{
	}

	// A running coroutine: Coroutine.Start runs it to its first yield, the frame loop resumes it.
	public sealed class Coroutine : YieldInstruction
	{
		private static List<Coroutine> running = new List<Coroutine>();

		private MonoBehaviour owner;
		private IEnumerator routine;
		private object wait;
		private int waitFrame;
		private double waitUntil;
		internal bool done;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			c.Advance();
			if (!c.done)
			{
				running.Add(c);
			}
			return c;
		}

		internal static void Reset()
		{
			running = new List<Coroutine>();
		}

		private void Advance()
		{
			try
			{
				if (!routine.MoveNext())
				{
					done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				done = true;
				return;
			}
			wait = routine.Current;
			waitFrame = Time.frameCount;
			WaitForSeconds seconds = wait as WaitForSeconds;
			if (seconds != null)
			{
				waitUntil = Time.now + seconds.seconds;
			}
			IEnumerator nested = wait as IEnumerator;
			if (nested != null)
			{
				wait = Start(owner, nested);
			}
		}

		private bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || waitFrame == Time.frameCount)
			{
				return false;
			}
			if (wait is WaitForSeconds)
			{
				return Time.now >= waitUntil;
			}
			if (wait is AsyncOperation)
			{
				return ((AsyncOperation)wait).isDone;
			}
			if (wait is WWW)
			{
				return ((WWW)wait).isDone;
			}
			if (wait is Coroutine)
			{
				return ((Coroutine)wait).done;
			}
			return true;
		}

		// Resumes the waiting coroutines whose wait is over; those whose object is gone or inactive stop.
		internal static void ResumeAll(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done)
				{
					continue;
				}
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
				{
					c.done = true;
				}
				else if (c.Ready(endOfFrame))
				{
					c.Advance();
				}
			}
			running.RemoveAll(c => c.done);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
