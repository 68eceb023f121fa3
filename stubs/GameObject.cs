// Stand-in for the Unity engine: GameObject (components, activity, tags, messages, primitives)
// (no Unity here; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool asset;
		internal bool keepOnLoad;
		private Transform ownTransform;

		public string tag { get; set; }
		public int layer { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			ownTransform = new Transform();
			Attach(ownTransform);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return ownTransform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// Unity 4's `active`: the object's own flag; turning it on wakes what was never awake.
		public bool active
		{
			get { return activeSelf; }
			set
			{
				activeSelf = value;
				Engine.Wake(this);
			}
		}

		internal bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		// A template marked by the host (a prefab) and everything under it: outside the scene.
		internal bool IsAsset
		{
			get { return asset || (transform.parent != null && transform.parent.gameObject.IsAsset); }
		}

		public void SetActiveRecursively(bool state)
		{
			SetActiveTree(state);
			Engine.Wake(this);
		}

		private void SetActiveTree(bool state)
		{
			activeSelf = state;
			foreach (Transform child in transform.children)
			{
				child.gameObject.SetActiveTree(state);
			}
		}

		internal void Attach(Component c)
		{
			c.AttachTo(this);
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(required.type) == null)
				{
					AddComponent(required.type);
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType);
			Attach(c);
			c.EngineAwake();
			Engine.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
				{
					list.Add((T)c);
				}
			}
			return list.ToArray();
		}

		// This object and its descendants, depth first; inactive ones only when asked.
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		private void CollectInChildren<T>(List<T> list, bool includeInactive) where T : Component
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			list.AddRange(GetComponents<T>());
			foreach (Transform child in transform.children)
			{
				child.gameObject.CollectInChildren(list, includeInactive);
			}
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Calls the method on every MonoBehaviour of this object (if active); no receiver is an error, not an exception.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		// The same on this object and all its descendants.
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		private bool Broadcast(string methodName, object value)
		{
			bool received = Deliver(methodName, value);
			foreach (Transform child in transform.children.ToArray())
			{
				received |= child.gameObject.Broadcast(methodName, value);
			}
			return received;
		}

		private bool Deliver(string methodName, object value)
		{
			if (destroyed || !activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed)
				{
					received |= Component.Deliver(c, methodName, value);
				}
			}
			return received;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws for an
		/// undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in AllActiveSceneObjects())
			{
				if (go.tag == tag)
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares the whole name only, so a path such as "Parent/Child" finds nothing here,
		/// whereas Unity walks such a path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in AllActiveSceneObjects())
			{
				if (go.name == name)
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// Only Cube, Sphere and Cylinder get a collider here, and no primitive gets a MeshFilter
		/// or mesh; Unity gives each primitive a mesh and a collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			switch (type)
			{
				case PrimitiveType.Cube:
					go.AddComponent<BoxCollider>();
					break;
				case PrimitiveType.Sphere:
					go.AddComponent<SphereCollider>();
					break;
				case PrimitiveType.Cylinder:
					go.AddComponent<CapsuleCollider>().height = 2f;
					break;
			}
			return go;
		}

		// Active in hierarchy, not destroyed, not templates; in creation order.
		internal static IEnumerable<GameObject> AllActiveSceneObjects()
		{
			// By index: objects made meanwhile are appended and seen too.
			for (int i = 0; i < Engine.objects.Count; i++)
			{
				GameObject go = Engine.objects[i];
				if (!go.destroyed && go.activeInHierarchy && !go.IsAsset)
				{
					yield return go;
				}
			}
		}
	}
}
