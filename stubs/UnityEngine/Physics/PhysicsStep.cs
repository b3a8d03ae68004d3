// Stand-in for Unity's physics (UnityEngine): the step that moves bodies, parts solid contacts and sends
// OnCollisionEnter / OnTriggerEnter / OnTriggerExit, and the registry Engine.Reset clears.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct ContactPoint {
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision {
		public Collider collider;
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public static partial class Physics {
		internal static List<Rigidbody> bodies = new List<Rigidbody>();
		internal static List<Collider> colliders = new List<Collider>();
		// Solid pairs in contact (normal from the second to the first) and trigger pairs overlapping after the last step.
		static Dictionary<(Collider, Collider), ContactPoint> touching = new Dictionary<(Collider, Collider), ContactPoint>();
		static List<(Collider, Collider)> inside = new List<(Collider, Collider)>();

		const float Skin = 0.01f;
		const float BounceThreshold = 2;
		const float LongestMove = 0.25f;
		const int MostSubsteps = 20;

		public static void Reset () {
			bodies.Clear();
			colliders.Clear();
			touching.Clear();
			inside.Clear();
		}

		public static void Simulate (float dt) {
			if (dt <= 0) return;
			bodies.RemoveAll(b => b == null);
			colliders.RemoveAll(c => c == null);
			List<Rigidbody> moving = bodies.FindAll(b => b.Moving);
			float fastest = 0;
			foreach (Rigidbody b in moving) {
				if (b.useGravity) b.velocity += gravity * dt;
				b.velocity = (b.velocity + b.pushPerSecond * dt + b.pushNow) / (1 + b.drag * dt);
				fastest = Math.Max(fastest, b.velocity.magnitude * dt);
			}
			foreach (Rigidbody b in bodies) b.pushPerSecond = b.pushNow = Vector3.zero;

			// Small steps, so that a fast ball cannot pass through a wall.
			int steps = Math.Clamp((int)Math.Ceiling(fastest / LongestMove), 1, MostSubsteps);
			List<Collider> solid = colliders.FindAll(c => c.Live && !c.isTrigger);
			// No script runs during the substeps: each collider's rigidbody is looked up once, and each shape
			// worked out once and then again only where bodies moved (Reshape).
			Rigidbody[] solidBodies = solid.ConvertAll(c => c.attachedRigidbody).ToArray();
			Shape[] shapes = solid.ConvertAll(c => c.Shape()).ToArray();
			var now = new Dictionary<(Collider, Collider), ContactPoint>();
			for (int i = 0; i < steps; i++) {
				foreach (Rigidbody b in moving) b.transform.position += b.velocity * (dt / steps);
				Part(solid, solidBodies, shapes, now);
			}
			var before = touching;
			touching = now;
			foreach (var pair in now) {
				if (before.ContainsKey(pair.Key)) continue;
				Collided(pair.Key.Item1, pair.Key.Item2, pair.Value.point, pair.Value.normal);
				Collided(pair.Key.Item2, pair.Key.Item1, pair.Value.point, -pair.Value.normal);
			}
			Triggers();
		}

		// Pushes overlapping solid shapes apart (by inverse mass) and takes away their closing speed.
		static void Part (List<Collider> solid, Rigidbody[] bodies, Shape[] shapes, Dictionary<(Collider, Collider), ContactPoint> now) {
			Reshape(solid, bodies, shapes);
			for (int i = 0; i < solid.Count; i++) {
				Rigidbody ra = bodies[i];
				bool movesA = ra != null && !ra.isKinematic;
				for (int j = i + 1; j < solid.Count; j++) {
					Rigidbody rb = bodies[j];
					bool movesB = rb != null && !rb.isKinematic;
					if (!movesA && !movesB) continue;
					if (ra == rb || Ignores(solid[i], solid[j])) continue;
					Collider a = solid[i], b = solid[j];
					Vector3 normal, point;
					float depth;
					if (!Touch(shapes[i], shapes[j], out normal, out depth, out point)) continue;
					if (!now.ContainsKey((a, b))) now[(a, b)] = new ContactPoint { point = point, normal = normal };
					float wa = movesA ? 1 / ra.mass : 0, wb = movesB ? 1 / rb.mass : 0;
					if (depth > 0) {
						if (movesA) ra.transform.position += normal * (depth * wa / (wa + wb));
						if (movesB) rb.transform.position -= normal * (depth * wb / (wa + wb));
						Reshape(solid, bodies, shapes);
					}
					Vector3 va = movesA ? ra.velocity : Vector3.zero, vb = movesB ? rb.velocity : Vector3.zero;
					float closing = Vector3.Dot(va - vb, normal);
					if (closing >= 0) continue;
					float bounce = -closing > BounceThreshold ? Math.Max(a.Bounciness, b.Bounciness) : 0;
					float impulse = -(1 + bounce) * closing / (wa + wb);
					if (movesA) ra.velocity += normal * (impulse * wa);
					if (movesB) rb.velocity -= normal * (impulse * wb);
				}
			}
		}

		// Works out again the shapes that can have moved: those on a rigidbody (a collider without one has
		// none above it either, so nothing here moves it).
		static void Reshape (List<Collider> solid, Rigidbody[] bodies, Shape[] shapes) {
			for (int k = 0; k < solid.Count; k++)
				if (bodies[k] != null) shapes[k] = solid[k].Shape();
		}

		// Whether two shapes touch; normal points from b to a, depth is how far they overlap.
		static bool Touch (Shape a, Shape b, out Vector3 normal, out float depth, out Vector3 point) {
			Vector3 nearA, nearB;
			float gap = Shape.Gap(a, b, out nearA, out nearB);
			float reach = a.radius + b.radius;
			if (gap > 0.0001f) {
				normal = (nearA - nearB) / gap;
				depth = reach - gap;
			} else {
				// The cores overlap: leave along the axis that needs the shortest move.
				normal = new Vector3(1, 0, 0);
				depth = b.max.x - a.min.x;
				Shorter(a.max.x - b.min.x, new Vector3(-1, 0, 0), ref depth, ref normal);
				Shorter(b.max.y - a.min.y, new Vector3(0, 1, 0), ref depth, ref normal);
				Shorter(a.max.y - b.min.y, new Vector3(0, -1, 0), ref depth, ref normal);
				Shorter(b.max.z - a.min.z, new Vector3(0, 0, 1), ref depth, ref normal);
				Shorter(a.max.z - b.min.z, new Vector3(0, 0, -1), ref depth, ref normal);
				depth += reach;
			}
			point = nearB + normal * b.radius;
			return depth > -Skin;
		}

		static void Shorter (float move, Vector3 way, ref float depth, ref Vector3 normal) {
			if (move < depth) {
				depth = move;
				normal = way;
			}
		}

		static void Triggers () {
			List<Collider> live = colliders.FindAll(c => c.Live);
			var shapes = live.ConvertAll(c => c.Shape());
			var bodies = live.ConvertAll(c => c.attachedRigidbody);
			var now = new List<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					Collider a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (bodies[i] == bodies[j] || Ignores(a, b)) continue;
					Vector3 nearA, nearB;
					if (Shape.Gap(shapes[i], shapes[j], out nearA, out nearB) <= shapes[i].radius + shapes[j].radius) now.Add((a, b));
				}
			}
			var nowSet = new HashSet<(Collider, Collider)>(now);
			var beforeSet = new HashSet<(Collider, Collider)>(inside);
			// A pair whose member was destroyed, disabled or deactivated is dropped without a message.
			var left = inside.FindAll(p => !nowSet.Contains(p) && p.Item1.Live && p.Item2.Live);
			var entered = now.FindAll(p => !beforeSet.Contains(p));
			inside = now;
			foreach (var p in left) {
				Send(p.Item1, "OnTriggerExit", p.Item2);
				Send(p.Item2, "OnTriggerExit", p.Item1);
			}
			foreach (var p in entered) {
				Send(p.Item1, "OnTriggerEnter", p.Item2);
				Send(p.Item2, "OnTriggerEnter", p.Item1);
			}
		}

		static void Collided (Collider self, Collider other, Vector3 point, Vector3 normal) {
			Rigidbody body = other.attachedRigidbody;
			Send(self, "OnCollisionEnter", new Collision {
				collider = other,
				gameObject = body != null ? body.gameObject : other.gameObject,
				contacts = new[] { new ContactPoint { point = point, normal = normal } }
			});
		}

		// As Unity: the collider's own object hears it, and so does the object of its rigidbody if that is another.
		static void Send (Collider self, string message, object arg) {
			if (self == null) return;
			GameObject go = self.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != go) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
