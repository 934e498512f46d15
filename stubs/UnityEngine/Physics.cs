// Stand-in for the Unity engine: plain physics. Bodies move by their velocity, contacts and rays
// are computed from the colliders' positions and sizes; there is no solver and no pushing apart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag;
		public float angularDrag = 0.05f;
		public float mass = 1f;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// The velocity changes at once, as if one fixed step had passed; in Unity the force is
			// held until the next physics step, so velocity read right after AddForce is still the
			// old value.
			velocity += force / mass * Time.fixedDeltaTime;
		}

		/// <summary>
		/// Only translates: angularVelocity and the FreezeRotation flags are never applied, so
		/// bodies here never turn, unlike Unity, which rotates a body by its angular velocity.
		/// </summary>
		internal void Move(float dt)
		{
			velocity *= Math.Max(0f, 1f - drag * dt);
			Vector3 step = velocity * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) step.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) step.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) step.z = 0f;
			transform.position += step;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		internal virtual Vector3 Closest(Vector3 p) { return p; }
		internal virtual float Radius { get { return 0f; } }
		internal virtual float RayDistance(Vector3 origin, Vector3 direction) { return -1f; }

		internal bool Overlaps(Collider other)
		{
			if (this is BoxCollider && other is BoxCollider)
			{
				Vector3 a = transform.position, b = other.transform.position;
				Vector3 ha = ((BoxCollider)this).HalfSize, hb = ((BoxCollider)other).HalfSize;
				return Math.Abs(a.x - b.x) <= ha.x + hb.x && Math.Abs(a.y - b.y) <= ha.y + hb.y && Math.Abs(a.z - b.z) <= ha.z + hb.z;
			}
			Collider sphere = this is SphereCollider ? this : other, rest = sphere == this ? other : this;
			Vector3 centre = sphere.transform.position;
			return Vector3.Distance(rest.Closest(centre), centre) <= sphere.Radius + rest.Radius;
		}
	}

	/// <summary>Centred on its transform; the radius scales with the largest scale axis.</summary>
	public sealed class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override float Radius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override Vector3 Closest(Vector3 p) { return transform.position; }

		internal override float RayDistance(Vector3 origin, Vector3 direction)
		{
			Vector3 oc = origin - transform.position;
			float b = Vector3.Dot(oc, direction), c = Vector3.Dot(oc, oc) - Radius * Radius;
			float disc = b * b - c;
			if (c <= 0f || disc < 0f) return -1f;
			return -b - (float)Math.Sqrt(disc);
		}
	}

	/// <summary>Centred on its transform and aligned with the world axes.</summary>
	public sealed class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal Vector3 HalfSize
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			}
		}

		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 c = transform.position, h = HalfSize;
			return new Vector3(Math.Max(c.x - h.x, Math.Min(p.x, c.x + h.x)), Math.Max(c.y - h.y, Math.Min(p.y, c.y + h.y)), Math.Max(c.z - h.z, Math.Min(p.z, c.z + h.z)));
		}

		internal override float RayDistance(Vector3 origin, Vector3 direction)
		{
			if (Closest(origin) == origin) return -1f;
			Vector3 c = transform.position, h = HalfSize;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
			float[] min = { c.x - h.x, c.y - h.y, c.z - h.z }, max = { c.x + h.x, c.y + h.y, c.z + h.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return -1f;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far && near >= 0f ? near : -1f;
		}
	}

	public sealed class Collision
	{
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		static Dictionary<KeyValuePair<Collider, Collider>, bool> contacts = new Dictionary<KeyValuePair<Collider, Collider>, bool>();

		internal static void Reset() { contacts.Clear(); }

		static List<T> Live<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Host.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (c is T && !c.destroyed) found.Add((T)c);
				}
			}
			return found;
		}

		/// <summary>
		/// The nearest enabled collider along the ray within the distance and layer mask. A ray
		/// that starts inside a collider does not hit it.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = float.PositiveInfinity;
			foreach (Collider c in Live<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float distance = c.RayDistance(origin, d);
				if (distance >= 0f && distance <= maxDistance && distance < best)
				{
					best = distance;
					hitInfo = new RaycastHit { collider = c, point = origin + d * distance, distance = distance };
				}
			}
			return hitInfo.collider != null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		/// <summary>
		/// Moves the bodies, then sends Enter, Stay and Exit for each pair of enabled colliders that
		/// touch where at least one has a rigidbody: collisions when both are solid, triggers
		/// otherwise.
		/// </summary>
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody body in Live<Rigidbody>()) body.Move(dt);

			List<Collider> colliders = Live<Collider>().FindAll(c => c.enabled);
			Dictionary<KeyValuePair<Collider, Collider>, bool> now = new Dictionary<KeyValuePair<Collider, Collider>, bool>();
			List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || a.gameObject == b.gameObject || (ra != null && ra == rb)) continue;
					if (!a.Overlaps(b)) continue;
					KeyValuePair<Collider, Collider> key = new KeyValuePair<Collider, Collider>(a, b);
					now[key] = true;
					touching.Add(key);
				}
			}
			foreach (KeyValuePair<Collider, Collider> key in touching) Contact(key.Key, key.Value, contacts.ContainsKey(key) ? "Stay" : "Enter");
			foreach (KeyValuePair<Collider, Collider> key in contacts.Keys)
			{
				if (!now.ContainsKey(key) && key.Key && key.Value) Contact(key.Key, key.Value, "Exit");
			}
			contacts = now;
		}

		static void Contact(Collider a, Collider b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			Notify(a, b, trigger, phase);
			Notify(b, a, trigger, phase);
		}

		static void Notify(Collider self, Collider other, bool trigger, string phase)
		{
			if (!self || !other) return;
			object argument = other;
			if (!trigger)
			{
				Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
				Vector3 v = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero);
				argument = new Collision { collider = other, relativeVelocity = v };
			}
			foreach (Component c in self.gameObject.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed) Host.Send(c, (trigger ? "OnTrigger" : "OnCollision") + phase, argument);
			}
		}
	}

	public struct LayerMask
	{
		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask layerMask) { return layerMask.mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }

		static Dictionary<string, int> layers;

		/// <summary>
		/// Reads the layer names from the project's settings, ProjectSettings/TagManager.asset;
		/// -1 for a name it does not hold.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			// The names are read once and cached. File.ReadAllLines throws if the settings file is
			// not beside the program, whereas Unity takes layer names from the built project and
			// needs no file.
			if (layers == null)
			{
				layers = new Dictionary<string, int>();
				string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
				foreach (string line in File.ReadAllLines(path))
				{
					Match m = Regex.Match(line, @"^\s*(?:Builtin|User) Layer (\d+):\s*(\S.*?)\s*$");
					if (m.Success) layers[m.Groups[2].Value] = int.Parse(m.Groups[1].Value);
				}
			}
			int layer;
			return layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}

	public class Collider2D : Component
	{
		public bool enabled = true;

		/// <summary>
		/// Only CircleCollider2D overrides this, so any other Collider2D never overlaps in this
		/// stub, while Unity tests every collider shape.
		/// </summary>
		internal virtual bool OverlapsCircle(Vector2 point, float radius) { return false; }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override bool OverlapsCircle(Vector2 point, float r)
		{
			Vector3 s = transform.lossyScale;
			float own = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			return (point - (Vector2)transform.position).magnitude <= r + own;
		}
	}

	public static class Physics2D
	{
		/// <summary>The first enabled Collider2D on the mask's layers that the circle touches.</summary>
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			foreach (GameObject go in Host.objects)
			{
				if (go.destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
				{
					Collider2D collider = c as Collider2D;
					if (collider != null && collider.enabled && !c.destroyed && collider.OverlapsCircle(point, radius)) return collider;
				}
			}
			return null;
		}
	}
}
