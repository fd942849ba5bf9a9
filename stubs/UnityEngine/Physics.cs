// Engine stand-in: colliders as boxes, ray and sphere casts against them turned with their objects, rigid bodies
// integrated each fixed step without collision response, and trigger/collision enter messages on first overlap
// (of world-aligned bounds).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Provides layer masks, hit records, box-shaped colliders and rigid bodies stepped by plain
	/// Euler moves. Physics casts against the colliders, and its step method moves the bodies and
	/// raises enter messages for new overlaps.
	/// </summary>
	public struct LayerMask
	{
		public int value;
		public static implicit operator int (LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask (int mask) { return new LayerMask { value = mask }; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
	}

	public abstract class Collider : Behaviour
	{
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody> (); } }

		internal abstract Vector3 half_size { get; }
		internal abstract Vector3 local_center { get; }

		/// The collider's box in its own frame: world center and scaled half extents.
		internal void box (out Vector3 c, out Vector3 h)
		{
			c = transform.TransformPoint (local_center);
			h = half_size;
			var s = transform.lossyScale;
			h = new Vector3 (Math.Abs (h.x * s.x), Math.Abs (h.y * s.y), Math.Abs (h.z * s.z));
		}

		/// World-aligned bounds of the collider: its center and half extents.
		internal void bounds (out Vector3 min, out Vector3 max)
		{
			box (out var c, out var h);
			var r = transform.rotation;
			var e = Vector3.zero;
			foreach (var axis in new[] { new Vector3 (h.x, 0, 0), new Vector3 (0, h.y, 0), new Vector3 (0, 0, h.z) }) {
				var a = r * axis;
				e += new Vector3 (Math.Abs (a.x), Math.Abs (a.y), Math.Abs (a.z));
			}
			min = c - e;
			max = c + e;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 half_size { get { return size * 0.5f; } }
		internal override Vector3 local_center { get { return center; } }
	}

	/// Upright (Y axis) capsule.
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>
		/// The capsule is handled as its bounding box, so casts and overlaps can hit its corners,
		/// which Unity's rounded capsule does not have.
		/// </summary>
		internal override Vector3 half_size { get { return new Vector3 (radius, Math.Max (height * 0.5f, radius), radius); } }
		internal override Vector3 local_center { get { return center; } }
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public Vector3 angularVelocity = Vector3.zero;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>
		/// The body moves at once; Unity moves a kinematic body there during the next physics step.
		/// </summary>
		public void MovePosition (Vector3 position) { transform.position = position; }
		public void MoveRotation (Quaternion rotation) { transform.rotation = rotation; }

		public void AddForce (Vector3 force) { AddForce (force, ForceMode.Force); }

		public void AddForce (Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode) {
			case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
			case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
			case ForceMode.Impulse: velocity += force / mass; break;
			case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		/// The push moves the body; the turn it would give is not simulated.
		public void AddForceAtPosition (Vector3 force, Vector3 position, ForceMode mode) { AddForce (force, mode); }

		/// Degrees per second about each axis, applied as angular velocity.
		public void AddTorque (float x, float y, float z)
		{
			// The torque is divided by mass, whereas Unity divides torque by the body's inertia
			// tensor.
			if (!isKinematic) angularVelocity += new Vector3 (x, y, z) * (Time.fixedDeltaTime / mass);
		}

		internal void integrate (float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			transform.position = transform.position + velocity * dt;
			// No drag or angular drag is applied, so a spin never slows, unlike under Unity's
			// default angular drag.
			if (angularVelocity.sqrMagnitude > 0f)
				transform.rotation = Quaternion.Euler (angularVelocity * (dt * Mathf.Rad2Deg)) * transform.rotation;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3 (0f, -9.81f, 0f);
		const int all_layers = -1;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();

		static IEnumerable<Collider> colliders (int mask)
		{
			return Object.FindObjectsOfType<Collider> ().Where (c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = all_layers)
		{
			return SphereCast (origin, 0f, direction, out hit, maxDistance, layerMask);
		}

		public static bool SphereCast (Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return SphereCast (origin, radius, direction, out hitInfo, maxDistance, all_layers);
		}

		/// The nearest collider whose box (turned with it), grown by the radius, the ray enters; boxes that hold the start are skipped.
		public static bool SphereCast (Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit ();
			var dir = direction.normalized;
			if (dir.sqrMagnitude == 0f) return false;
			bool found = false;
			foreach (var col in colliders (layerMask)) {
				col.box (out var c, out var h);
				h += new Vector3 (radius, radius, radius);
				var r = col.transform.rotation;
				var inv = Quaternion.Inverse (r);
				if (enter (inv * (origin - c), inv * dir, -h, h, out float t, out var normal) && t <= maxDistance
					&& (!found || t < hitInfo.distance)) {
					normal = r * normal;
					found = true;
					hitInfo = new RaycastHit { distance = t, normal = normal, collider = col, point = origin + dir * t - normal * radius };
				}
			}
			return found;
		}

		/// Slab test; false when the ray starts inside the box or misses it.
		static bool enter (Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs (ds[i]) < 1e-9f) {
					if (os[i] < mins[i] || os[i] > maxs[i]) return false;
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > near) {
					near = t1;
					axis = i;
				}
				far = Math.Min (far, t2);
			}
			if (axis < 0 || near > far || near < 0f) return false;
			t = near;
			var n = new float[3];
			n[axis] = ds[axis] > 0 ? -1f : 1f;
			normal = new Vector3 (n[0], n[1], n[2]);
			return true;
		}

		static bool overlap (Collider a, Collider b)
		{
			a.bounds (out var amin, out var amax);
			b.bounds (out var bmin, out var bmax);
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		/// Moves the bodies, then sends OnTriggerEnter or OnCollisionEnter to both sides of each new overlap.
		internal static void step (float dt)
		{
			foreach (var body in Object.FindObjectsOfType<Rigidbody> ()) body.integrate (dt);
			var all = colliders (all_layers).ToArray ();
			var moving = all.Select (c => c.attachedRigidbody != null).ToArray ();
			var now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++) {
					var a = all[i];
					var b = all[j];
					// Any rigidbody, kinematic or not, lets a pair send messages, whereas Unity
					// needs a non-kinematic body for OnCollisionEnter. Stay and Exit messages are
					// never sent.
					if (a.transform.root == b.transform.root || !(moving[i] || moving[j]) || !overlap (a, b))
						continue;
					now.Add ((a, b));
					if (touching.Contains ((a, b))) continue;
					if (a.isTrigger || b.isTrigger) {
						send (a, "OnTriggerEnter", b);
						send (b, "OnTriggerEnter", a);
					} else {
						send (a, "OnCollisionEnter", new Collision { gameObject = b.gameObject, collider = b });
						send (b, "OnCollisionEnter", new Collision { gameObject = a.gameObject, collider = a });
					}
				}
			touching = now;
		}

		static void send (Collider target, string message, object arg)
		{
			if (target.destroyed) return;
			foreach (var comp in target.gameObject.GetComponents<MonoBehaviour> ())
				if (comp.live) Engine.Send (comp, message, arg);
		}
	}
}
