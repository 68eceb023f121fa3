// Stand-in for the Unity engine's rendering: Renderer, MeshRenderer, Material, Shader, Texture, RenderTexture, Graphics,
// Camera (no Unity here; see README). Nothing is drawn: materials keep their values, Graphics.Blit records what a frame
// went through, and the camera is a pinhole camera over Screen.width x Screen.height for projections.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

		public bool isSupported { get { return true; } }
	}

	public class Texture : Object
	{
	}

	public class RenderTexture : Texture
	{
		public int width;
		public int height;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	// Values by property name: Color, float, Vector4, Matrix4x4, Texture, and a texture's offset under "<name>.offset".
	public class Material : Object
	{
		public Shader shader;
		internal Dictionary<string, object> values = new Dictionary<string, object>();
		// The renderer this material was instanced for by Renderer.material/materials.
		internal Renderer owner;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			values = new Dictionary<string, object>(source.values);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { object t; return values.TryGetValue("_MainTex", out t) ? (Texture)t : null; }
			set { values["_MainTex"] = value; }
		}

		// A colour never set reads as white, the usual shader default.
		public Color GetColor(string propertyName)
		{
			object c;
			return values.TryGetValue(propertyName, out c) ? (Color)c : Color.white;
		}

		public void SetColor(string propertyName, Color color) { values[propertyName] = color; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			object o;
			return values.TryGetValue(propertyName + ".offset", out o) ? (Vector2)o : new Vector2(0f, 0f);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { values[propertyName + ".offset"] = offset; }

		public void SetFloat(string propertyName, float value) { values[propertyName] = value; }

		public void SetVector(string propertyName, Vector4 vector) { values[propertyName] = vector; }

		public void SetMatrix(string propertyName, Matrix4x4 matrix) { values[propertyName] = matrix; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		Material[] shared = new Material[] { new Material(Shader.Find("Diffuse")) };

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { shared = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); }
		}

		// As in Unity, reading material/materials gives this renderer its own copies of the materials the first time
		// (so changing them changes this object only); the array returned is a copy.
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] own = new Material[shared.Length];
				for (int i = 0; i < shared.Length; i++)
				{
					own[i] = shared[i];
					if (own[i] != null && own[i].owner != this)
					{
						own[i] = new Material(shared[i]);
						own[i].owner = this;
					}
				}
				shared = own;
				return (Material[])own.Clone();
			}
			// A material no renderer has yet becomes this one's own, so reading it back gives it, not a copy.
			set
			{
				sharedMaterials = value;
				foreach (Material m in shared)
				{
					if (m != null && m.owner == null)
						m.owner = this;
				}
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	// One Graphics.Blit: the material it was given and a copy of the material's values at that moment.
	public class BlitRecord
	{
		public RenderTexture source;
		public RenderTexture destination;
		public Material material;
		public Dictionary<string, object> values;
	}

	public class Graphics
	{
		// The Blits of the last rendered frame (Camera.RenderAll starts a new list each frame), for the host and tests.
		public static List<BlitRecord> frameBlits = new List<BlitRecord>();

		public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
		{
			BlitRecord record = new BlitRecord();
			record.source = source;
			record.destination = dest;
			record.material = mat;
			record.values = new Dictionary<string, object>(mat.values);
			frameBlits.Add(record);
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		const float NearClipPlane = 0.3f;

		float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		// Screen pixels (origin bottom left) to a world ray from the near plane through that pixel.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = (position.x / Screen.width * 2f - 1f) * TanHalfFov * Aspect;
			float y = (position.y / Screen.height * 2f - 1f) * TanHalfFov;
			Vector3 local = new Vector3(x, y, 1f);
			return new Ray(transform.position + transform.rotation * (local * NearClipPlane), transform.rotation * local);
		}

		// World point to screen pixels; z is the depth in world units in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x = local.x / (local.z * TanHalfFov * Aspect);
			float y = local.y / (local.z * TanHalfFov);
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
		}

		// Called by the frame loop after the trigger checks: each enabled camera's frame goes through OnRenderImage of
		// the enabled behaviours on its object, in component order, each one's destination the next one's source.
		internal static void RenderAll()
		{
			Graphics.frameBlits = new List<BlitRecord>();
			foreach (GameObject go in new List<GameObject>(GameObject.AllActiveSceneObjects()))
			{
				foreach (Camera cam in go.GetComponents<Camera>())
				{
					if (!cam.enabled)
					{
						continue;
					}
					RenderTexture source = new RenderTexture(Screen.width, Screen.height, 24);
					RenderTexture destination = new RenderTexture(Screen.width, Screen.height, 24);
					foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
					{
						if (behaviour.enabled && Component.CallMethod(behaviour, "OnRenderImage", source, destination))
						{
							source = destination;
							destination = new RenderTexture(Screen.width, Screen.height, 24);
						}
					}
				}
			}
		}
	}
}
