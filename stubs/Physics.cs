// Stand-in for the Unity engine's physics: Collider, SphereCollider, BoxCollider, CapsuleCollider, Physics (raycasts,
// sphere casts, trigger checks), RaycastHit, LayerMask, Bounds (no Unity here; see README).
// Shapes live in world space from the transform's position and lossyScale; rotation turns capsules but not boxes
// (a box is an axis-aligned box in world space).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public Bounds bounds { get { return WorldBounds(); } }

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		// Distance along the unit direction d from o at which a sphere of radius r first touches the shape; -1 when it
		// never does or when it starts inside (Unity ignores colliders that contain the ray's origin).
		internal virtual float Cast(Vector3 o, Vector3 d, float r) { return -1f; }

		// The point of the shape nearest to p (p itself when inside).
		internal virtual Vector3 ClosestPoint(Vector3 p) { return transform.position; }

		internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }

		internal static float CastSphere(Vector3 o, Vector3 d, Vector3 c, float radius)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d);
			float k = oc.sqrMagnitude - radius * radius;
			float h = b * b - k;
			if (k <= 0f || h < 0f)
			{
				return -1f;
			}
			float t = -b - Mathf.Sqrt(h);
			return t >= 0f ? t : -1f;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(MaxAbs(s.x, s.y), Mathf.Abs(s.z));
			}
		}

		internal override Bounds WorldBounds()
		{
			float r = WorldRadius * 2f;
			return new Bounds(WorldCenter, new Vector3(r, r, r));
		}

		internal override float Cast(Vector3 o, Vector3 d, float r)
		{
			return CastSphere(o, d, WorldCenter, WorldRadius + r);
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 v = p - c;
			return v.sqrMagnitude <= r * r ? p : c + v.normalized * r;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.TransformPoint(center),
				new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
		}

		internal override float Cast(Vector3 o, Vector3 d, float r)
		{
			Bounds b = WorldBounds();
			Vector3 grow = new Vector3(r, r, r);
			float[] lo = ToArray(b.min - grow), hi = ToArray(b.max + grow), po = ToArray(o), pd = ToArray(d);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(pd[i]) < 1e-9f)
				{
					if (po[i] < lo[i] || po[i] > hi[i])
					{
						return -1f;
					}
					continue;
				}
				float ta = (lo[i] - po[i]) / pd[i], tb = (hi[i] - po[i]) / pd[i];
				near = Mathf.Max(near, Mathf.Min(ta, tb));
				far = Mathf.Min(far, Mathf.Max(ta, tb));
			}
			return (near > far || near < 0f) ? -1f : near;
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Bounds b = WorldBounds();
			Vector3 lo = b.min, hi = b.max;
			return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
		}

		static float[] ToArray(Vector3 v) { return new float[] { v.x, v.y, v.z }; }
	}

	// Along the object's local y axis.
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 1f;

		void World(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			r = radius * MaxAbs(s.x, s.z);
			float half = Mathf.Max(0f, height * Mathf.Abs(s.y) * 0.5f - r);
			Vector3 c = transform.TransformPoint(center);
			Vector3 axis = transform.up * half;
			a = c - axis;
			b = c + axis;
		}

		static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		internal override Bounds WorldBounds()
		{
			Vector3 a, b;
			float r;
			World(out a, out b, out r);
			Vector3 size = new Vector3(Mathf.Abs(b.x - a.x) + 2f * r, Mathf.Abs(b.y - a.y) + 2f * r, Mathf.Abs(b.z - a.z) + 2f * r);
			return new Bounds((a + b) * 0.5f, size);
		}

		internal override float Cast(Vector3 o, Vector3 d, float castRadius)
		{
			Vector3 a, b;
			float r;
			World(out a, out b, out r);
			r += castRadius;
			if ((o - OnSegment(a, b, o)).sqrMagnitude <= r * r)
			{
				return -1f;
			}
			float best = -1f;
			// The side of the capsule: a ray against the infinite cylinder, kept where it falls between the ends.
			Vector3 ba = b - a, oa = o - a;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
			float qa = baba - bard * bard;
			float qb = baba * Vector3.Dot(d, oa) - baoa * bard;
			float qc = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
			float h = qb * qb - qa * qc;
			if (qa > 1e-9f && h >= 0f)
			{
				float t = (-qb - Mathf.Sqrt(h)) / qa;
				float y = baoa + t * bard;
				if (t >= 0f && y > 0f && y < baba)
				{
					best = t;
				}
			}
			foreach (float t in new float[] { CastSphere(o, d, a, r), CastSphere(o, d, b, r) })
			{
				if (t >= 0f && (best < 0f || t < best))
				{
					best = t;
				}
			}
			return best;
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 a, b;
			float r;
			World(out a, out b, out r);
			Vector3 q = OnSegment(a, b, p);
			Vector3 v = p - q;
			return v.sqrMagnitude <= r * r ? p : q + v.normalized * r;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public struct LayerMask
	{
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "Ignore Raycast": return 2;
				default: return -1;
			}
		}
	}

	public static class Physics
	{
		const int IgnoreRaycastLayer = 2;

		// Pairs of colliders that overlapped at the last trigger check (unordered, by reference).
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>(new PairComparer());

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
		{
			return Cast(ray, 0f, out hitInfo, maxDistance);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
		{
			return Cast(ray, radius, out hitInfo, maxDistance);
		}

		// The nearest collider the ray (or a sphere of the given radius moved along it) meets within maxDistance.
		static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 d = ray.direction.normalized;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if (c.gameObject.layer == IgnoreRaycastLayer)
				{
					continue;
				}
				float t = c.Cast(ray.origin, d, radius);
				if (t >= 0f && t <= maxDistance && (!found || t < hitInfo.distance))
				{
					found = true;
					hitInfo.collider = c;
					hitInfo.distance = t;
					hitInfo.point = radius > 0f ? c.ClosestPoint(ray.origin + d * t) : ray.origin + d * t;
				}
			}
			return found;
		}

		// Enabled colliders on active scene objects.
		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in GameObject.AllActiveSceneObjects())
			{
				foreach (Collider c in go.GetComponents<Collider>())
				{
					if (c.enabled)
					{
						list.Add(c);
					}
				}
			}
			return list;
		}

		// Called by the frame loop after LateUpdate: a pair of colliders (on different objects) that overlaps now and
		// did not at the last check gets OnTriggerEnter(other) on both sides.
		internal static void CheckTriggers()
		{
			List<Collider> all = Colliders();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>(new PairComparer());
			List<KeyValuePair<Collider, Collider>> begun = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					if ((object)all[i].gameObject == all[j].gameObject || !Overlap(all[i], all[j]))
					{
						continue;
					}
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(all[i], all[j]);
					now.Add(pair);
					if (!touching.Contains(pair))
					{
						begun.Add(pair);
					}
				}
			}
			touching = now;
			foreach (KeyValuePair<Collider, Collider> pair in begun)
			{
				pair.Key.gameObject.SendMessage("OnTriggerEnter", pair.Value, SendMessageOptions.DontRequireReceiver);
				pair.Value.gameObject.SendMessage("OnTriggerEnter", pair.Key, SendMessageOptions.DontRequireReceiver);
			}
		}

		static bool Overlap(Collider a, Collider b)
		{
			Bounds ba = a.WorldBounds(), bb = b.WorldBounds();
			Vector3 d = ba.center - bb.center, e = ba.extents + bb.extents;
			if (Mathf.Abs(d.x) > e.x || Mathf.Abs(d.y) > e.y || Mathf.Abs(d.z) > e.z)
			{
				return false;
			}
			// Alternating projections between the two convex shapes meet in a common point when they overlap.
			Vector3 p = bb.center;
			for (int i = 0; i < 32; i++)
			{
				Vector3 onA = a.ClosestPoint(p);
				Vector3 onB = b.ClosestPoint(onA);
				if ((onA - onB).sqrMagnitude < 1e-8f)
				{
					return true;
				}
				if ((onB - p).sqrMagnitude < 1e-12f)
				{
					return false;
				}
				p = onB;
			}
			return false;
		}

		class PairComparer : IEqualityComparer<KeyValuePair<Collider, Collider>>
		{
			public bool Equals(KeyValuePair<Collider, Collider> x, KeyValuePair<Collider, Collider> y)
			{
				return (ReferenceEquals(x.Key, y.Key) && ReferenceEquals(x.Value, y.Value))
					|| (ReferenceEquals(x.Key, y.Value) && ReferenceEquals(x.Value, y.Key));
			}

			public int GetHashCode(KeyValuePair<Collider, Collider> p)
			{
				return RuntimeHelpers.GetHashCode(p.Key) ^ RuntimeHelpers.GetHashCode(p.Value);
			}
		}
	}
}
