// Stand-in for Unity's engine: a plain physics step. Colliders are world-aligned boxes; each fixed step
// moves rigidbodies by their velocity and forces and sends OnTriggerEnter/Stay/Exit for overlaps that
// involve a trigger, OnCollisionEnter/Stay/Exit for those of two solid colliders; Raycast tests the
// boxes. No real collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public struct LayerMask
	{
		static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		// The project's layers are named in its settings; here a new name takes the next free user layer (8 on).
		public static int NameToLayer(string layerName)
		{
			int i = s_names.IndexOf(layerName);
			if (i >= 0) return i;
			while (s_names.Count < 8) s_names.Add("");
			if (s_names.Count >= 32) return -1;
			s_names.Add(layerName);
			return s_names.Count - 1;
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_names.Count ? s_names[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		Vector3 m_direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_direction = direction.normalized; }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return origin + m_direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get { return extents * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Intersects(Bounds b)
		{
			return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				// World-aligned box around the rotated, scaled box.
				var m = transform.localToWorldMatrix;
				Vector3 c = m.MultiplyPoint3x4(center), h = size * 0.5f, e = Vector3.zero;
				foreach (var axis in new[] { new Vector3(h.x, 0, 0), new Vector3(0, h.y, 0), new Vector3(0, 0, h.z) })
				{
					var w = m.MultiplyVector(axis);
					e += new Vector3(Mathf.Abs(w.x), Mathf.Abs(w.y), Mathf.Abs(w.z));
				}
				return new Bounds(c, e * 2f);
			}
		}
	}

	public class Collider2D : Behaviour { }

	// A solid contact as the scripts see it: the other collider's object.
	public class Collision
	{
		readonly Collider m_collider;
		internal Collision(Collider collider) { m_collider = collider; }
		public GameObject gameObject { get { return m_collider.gameObject; } }
		public Transform transform { get { return m_collider.transform; } }
	}

	public class Rigidbody : Component
	{
		Vector3 m_force, m_impulse;
		public Vector3 velocity { get; set; }
		/// <summary>
		/// Integrate stores this value but never turns the body by it, whereas Unity rotates a
		/// rigidbody by its angular velocity on each step.
		/// </summary>
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_force += force; break;
				case ForceMode.Acceleration: m_force += force * mass; break;
				case ForceMode.Impulse: m_impulse += force; break;
				case ForceMode.VelocityChange: m_impulse += force * mass; break;
			}
		}
		/// <summary>
		/// The transform moves at once here, whereas Unity carries the body to the position during
		/// the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }

		internal void Integrate(float dt)
		{
			if (isKinematic) { m_force = m_impulse = Vector3.zero; return; }
			var v = velocity + (m_force / mass) * dt + m_impulse / mass;
			if (useGravity) v += Physics.gravity * dt;
			v *= Mathf.Clamp01(1f - drag * dt);
			velocity = v;
			m_force = m_impulse = Vector3.zero;
			transform.position += v * dt;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public const int DefaultRaycastLayers = ~(1 << 2);
		static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders()
		{
			return Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().ToList();
		}

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody))) rb.Integrate(dt);
			var cols = Colliders();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (a.gameObject == b.gameObject) continue;
					if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now.Add(key);
				}
			foreach (var pair in now) Send(pair, s_touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var pair in s_touching.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit");
			s_touching.Clear();
			s_touching.UnionWith(now);
		}

		// Unity sends the message to the scripts of both objects, naming the other collider (a solid contact:
		// the OnCollision message, with the collision).
		static void Send((Collider a, Collider b) pair, string message)
		{
			if (!pair.a || !pair.b) return;
			if (message != "OnTriggerExit" && (!pair.a.isActiveAndEnabled || !pair.b.isActiveAndEnabled)) return;
			bool solid = !pair.a.isTrigger && !pair.b.isTrigger;
			if (solid) message = message.Replace("Trigger", "Collision");
			foreach (var c in pair.a.gameObject.GetComponents<MonoBehaviour>()) if (c.isActiveAndEnabled) Messages.Send(c, message, solid ? new Collision(pair.b) : (object)pair.b);
			foreach (var c in pair.b.gameObject.GetComponents<MonoBehaviour>()) if (c.isActiveAndEnabled) Messages.Send(c, message, solid ? new Collision(pair.a) : (object)pair.a);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			var dir = direction.normalized;
			foreach (var c in Colliders())
			{
				// Trigger colliders are always skipped here, whereas in Unity a raycast hits
				// triggers too by default.
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// The ray is tested against the world-aligned bounds, so a rotated box can be hit
				// outside its real shape, whereas Unity tests the collider's own shape. A ray that
				// starts inside a box hits it here at distance 0, whereas Unity ignores colliders
				// that contain the ray's origin.
				if (!Slab(c.bounds, origin, dir, out float dist, out Vector3 normal) || dist > maxDistance) continue;
				if (found && dist >= hitInfo.distance) continue;
				found = true;
				hitInfo = new RaycastHit { distance = dist, point = origin + dir * dist, normal = normal, collider = c };
			}
			return found;
		}

		static bool Slab(Bounds b, Vector3 o, Vector3 d, out float dist, out Vector3 normal)
		{
			float tmin = 0f, tmax = float.MaxValue;
			normal = Vector3.zero;
			dist = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float origin = o[axis], dir = d[axis], lo = b.min[axis], hi = b.max[axis];
				if (Mathf.Abs(dir) < 1e-8f)
				{
					if (origin < lo || origin > hi) return false;
					continue;
				}
				float t1 = (lo - origin) / dir, t2 = (hi - origin) / dir;
				float sign = -1f;
				if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
				if (t1 > tmin)
				{
					tmin = t1;
					normal = Vector3.zero;
					normal[axis] = sign;
				}
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			dist = tmin;
			return true;
		}
	}
}
