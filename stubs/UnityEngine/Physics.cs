// Stand-in for the Unity engine: physics in its plainest form. Colliders are boxes along the
// world axes; a body that is not kinematic flies under gravity and stops at the first solid
// collider it touches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Collider : Component {
		public bool isTrigger;
		public Vector3 center;
		internal virtual Vector3 box { get { return Vector3.zero; } }
		/// <summary>
		/// Boxes ignore the transform's rotation for their extent and its scale entirely, and
		/// capsules and spheres are treated as boxes; Unity's colliders turn and scale with the
		/// transform and keep their shapes.
		/// </summary>
		internal Vector3 min { get { return transform.position + transform.rotation * center - box * 0.5f; } }
		internal Vector3 max { get { return min + box; } }
		internal bool Contains (Vector3 p) {
			Vector3 a = min, b = max;
			return p.x > a.x && p.x < b.x && p.y > a.y && p.y < b.y && p.z > a.z && p.z < b.z;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3 (1, 1, 1);
		internal override Vector3 box { get { return size; } }
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
		internal override Vector3 box { get { return new Vector3 (2, 2, 2) * radius; } }
	}

	public class CapsuleCollider : Collider {
		public float radius = 0.5f, height = 2;
		internal override Vector3 box { get { return new Vector3 (2 * radius, height, 2 * radius); } }
	}

	public class Rigidbody : Component {
		public float mass = 1;
		public bool isKinematic, useGravity = true;
		public Vector3 velocity;
		internal bool resting;

		// A force over one physics step.
		public void AddForce (Vector3 force) {
			if (isKinematic) return;
			velocity += force / mass * Time.deltaTime;
			resting = false;
		}
		/// <summary>
		/// Radius and upwardsModifier are ignored and the full force is applied at any distance,
		/// unlike Unity, which applies nothing outside the radius and weakens the force with
		/// distance.
		/// </summary>
		public void AddExplosionForce (float force, Vector3 position, float radius, float upwardsModifier) {
			AddForce ((transform.position - position).normalized * force);
		}
	}

	public class Collision {
		public Collider collider;
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class Physics {
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) {
			return Raycast (new Ray (origin, direction), out hit, distance);
		}
		public static bool Raycast (Ray ray, out RaycastHit hit, float distance) { return Cast (ray, distance, null, out hit); }

		// The nearest solid collider on the ray, past any that it starts inside.
		static bool Cast (Ray ray, float distance, GameObject skip, out RaycastHit hit) {
			hit = new RaycastHit ();
			foreach (var c in Engine.LiveComponents<Collider> ()) {
				// Triggers are passed over, whereas Unity's raycasts hit triggers by default.
				if (c.isTrigger || c.gameObject == skip || c.Contains (ray.origin)) continue;
				float t = Enter (ray, c.min, c.max);
				if (t >= 0 && t <= distance && (hit.collider == null || t < hit.distance)) {
					hit = new RaycastHit { point = ray.GetPoint (t), distance = t, collider = c };
				}
			}
			return hit.collider != null;
		}

		static float Enter (Ray r, Vector3 min, Vector3 max) {
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float o = Axis (r.origin, i), d = Axis (r.direction, i), lo = Axis (min, i), hi = Axis (max, i);
				if (Math.Abs (d) < 1e-7f) {
					if (o < lo || o > hi) return -1;
					continue;
				}
				float a = (lo - o) / d, b = (hi - o) / d;
				near = Math.Max (near, Math.Min (a, b));
				far = Math.Min (far, Math.Max (a, b));
				if (near > far) return -1;
			}
			return near;
		}
		static float Axis (Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		public static Collider[] OverlapSphere (Vector3 position, float radius) {
			return Engine.LiveComponents<Collider> ().Where (c => {
				Vector3 a = c.min, b = c.max;
				var nearest = new Vector3 (Mathf.Clamp (position.x, a.x, b.x), Mathf.Clamp (position.y, a.y, b.y), Mathf.Clamp (position.z, a.z, b.z));
				return Vector3.Distance (position, nearest) <= radius;
			}).ToArray ();
		}

		static bool Overlap (Collider a, Collider b) {
			Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
			return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z;
		}

		internal static void Step () {
			foreach (var body in Engine.LiveComponents<Rigidbody> ()) {
				if (body.isKinematic || body.resting) continue;
				if (body.useGravity) body.velocity += new Vector3 (0, -9.81f, 0) * Time.deltaTime;
				Vector3 from = body.transform.position, move = body.velocity * Time.deltaTime;
				RaycastHit hit;
				if (Cast (new Ray (from, move), move.magnitude, body.gameObject, out hit)) {
					body.transform.position = hit.point;
					body.velocity = Vector3.zero;
					body.resting = true;
					Engine.Message (body.gameObject, "OnCollisionEnter", new Collision { collider = hit.collider });
				} else {
					body.transform.position = from + move;
				}
			}

			var colliders = Engine.LiveComponents<Collider> ();
			var now = new HashSet<(Collider, Collider)> ();
			foreach (var a in colliders.Where (c => c.isTrigger)) {
				foreach (var b in colliders) {
					// Any overlap with a trigger fires, with no Rigidbody needed on either object,
					// unlike Unity.
					if (b.gameObject != a.gameObject && !now.Contains ((b, a)) && Overlap (a, b)) now.Add ((a, b));
				}
			}
			foreach (var p in now.Where (p => !touching.Contains (p)).ToList ()) Touch (p, "OnTriggerEnter");
			foreach (var p in touching.Where (p => !now.Contains (p) && p.Item1.gameObject.live && p.Item2.gameObject.live).ToList ()) Touch (p, "OnTriggerExit");
			touching = now;
		}

		static void Touch ((Collider, Collider) p, string message) {
			Engine.Message (p.Item1.gameObject, message, p.Item2);
			Engine.Message (p.Item2.gameObject, message, p.Item1);
		}

		internal static void Clear () { touching.Clear (); }
	}
}
