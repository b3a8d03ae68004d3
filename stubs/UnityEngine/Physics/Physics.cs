// Stand-in for Unity's physics (UnityEngine): scene queries (rays, sphere sweeps, overlaps) over the live colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
	}

	public static partial class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		// The project's layer collision matrix: pairs of layers whose colliders pass through one another.
		static readonly bool[,] ignoredLayers = new bool[32, 32];

		public static void IgnoreLayerCollision (int layer1, int layer2, bool ignore = true) {
			ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;
		}

		internal static bool Ignores (Collider a, Collider b) {
			return ignoredLayers[a.gameObject.layer, b.gameObject.layer];
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return SphereCast(origin, 0, direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Linecast (Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) {
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		// Nearest hit; colliders the sphere already touches at the start are not hit, as in Unity.
		public static bool SphereCast (Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = default(RaycastHit);
			foreach (RaycastHit hit in Sweep(origin, radius, direction, maxDistance, layerMask, false))
				if (hitInfo.collider == null || hit.distance < hitInfo.distance) hitInfo = hit;
			return hitInfo.collider != null;
		}

		// Every hit; colliders touched at the start come with distance 0 and point zero, as in Unity.
		public static RaycastHit[] SphereCastAll (Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return Sweep(origin, radius, direction, maxDistance, layerMask, true).ToArray();
		}

		public static Collider[] OverlapSphere (Vector3 position, float radius, int layerMask = DefaultRaycastLayers) {
			var found = new List<Collider>();
			foreach (Collider c in colliders)
				if (Queried(c, layerMask) && Apart(c.Shape(), position, radius) <= 0) found.Add(c);
			return found.ToArray();
		}

		static bool Queried (Collider c, int layerMask) {
			return c.Live && (layerMask & (1 << c.gameObject.layer)) != 0;
		}

		// How far the point is from touching the shape with a ball of the given radius (negative: overlapping).
		static float Apart (Shape s, Vector3 p, float radius) {
			Vector3 a, b;
			return Shape.Gap(Shape.Point(p), s, out a, out b) - s.radius - radius;
		}

		static List<RaycastHit> Sweep (Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, bool keepStarting) {
			var hits = new List<RaycastHit>();
			float length = direction.magnitude;
			if (length == 0) return hits;
			Vector3 dir = direction / length;
			foreach (Collider c in colliders) {
				if (!Queried(c, layerMask)) continue;
				Shape s = c.Shape();
				if (Apart(s, origin, radius) <= 0) {
					if (keepStarting) hits.Add(new RaycastHit { collider = c, normal = -dir });
					continue;
				}
				// The stretch of the line inside a ball around the whole shape.
				Vector3 mid = (s.min + s.max) / 2;
				float bound = (s.max - s.min).magnitude / 2 + s.radius + radius;
				Vector3 off = origin - mid;
				float along = Vector3.Dot(off, dir);
				float disc = along * along - (off.sqrMagnitude - bound * bound);
				if (disc < 0) continue;
				float low = Math.Max(0, -along - (float)Math.Sqrt(disc));
				float high = Math.Min(maxDistance, -along + (float)Math.Sqrt(disc));
				if (low > high) continue;
				// Along a line, the distance to a convex shape falls and then rises: find its lowest point...
				float a = low, b = high;
				for (int i = 0; i < 40; i++) {
					float m1 = a + (b - a) / 3, m2 = b - (b - a) / 3;
					if (Apart(s, origin + dir * m1, radius) < Apart(s, origin + dir * m2, radius)) b = m2;
					else a = m1;
				}
				float closest = (a + b) / 2;
				if (Apart(s, origin + dir * closest, radius) > 0) continue;
				// ...then the first point before it where the ball touches the shape.
				a = low;
				b = closest;
				for (int i = 0; i < 30; i++) {
					float m = (a + b) / 2;
					if (Apart(s, origin + dir * m, radius) > 0) a = m;
					else b = m;
				}
				hits.Add(HitAt(c, s, origin + dir * b, b, dir));
			}
			return hits;
		}

		static RaycastHit HitAt (Collider c, Shape s, Vector3 p, float distance, Vector3 dir) {
			Vector3 onCore, unused;
			float gap = Shape.Gap(s, Shape.Point(p), out onCore, out unused);
			Vector3 normal;
			if (gap > 0.0001f) normal = (p - onCore) / gap;
			else normal = FaceNormal(s, p, dir);
			return new RaycastHit { collider = c, point = onCore + normal * s.radius, normal = normal, distance = distance };
		}

		// A bare ray meets a box on a face: the face nearest the point, turned against the ray.
		static Vector3 FaceNormal (Shape s, Vector3 p, Vector3 dir) {
			float dx = Math.Min(Math.Abs(p.x - s.min.x), Math.Abs(p.x - s.max.x));
			float dy = Math.Min(Math.Abs(p.y - s.min.y), Math.Abs(p.y - s.max.y));
			float dz = Math.Min(Math.Abs(p.z - s.min.z), Math.Abs(p.z - s.max.z));
			if (dx <= dy && dx <= dz) return new Vector3(dir.x > 0 ? -1 : 1, 0, 0);
			if (dy <= dz) return new Vector3(0, dir.y > 0 ? -1 : 1, 0);
			return new Vector3(0, 0, dir.z > 0 ? -1 : 1);
		}
	}
}
