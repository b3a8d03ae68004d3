// Stand-in for Unity's physics (UnityEngine): the colliders (sphere, upright capsule, axis-aligned box).
using System;

namespace UnityEngine {
	public class PhysicMaterial {
		public float bounciness;
	}

	// Each shape is a box "core" grown by a radius: a sphere is a point core, an upright capsule a
	// vertical segment, a box its own core with radius 0. Distances between such shapes are exact.
	internal struct Shape {
		public Vector3 min, max;
		public float radius;

		public static Shape Point (Vector3 p) {
			return new Shape { min = p, max = p };
		}

		// Distance between the cores of a and b, and the nearest point of each core to the other.
		public static float Gap (Shape a, Shape b, out Vector3 nearA, out Vector3 nearB) {
			float ax, bx, ay, by, az, bz;
			Near(a.min.x, a.max.x, b.min.x, b.max.x, out ax, out bx);
			Near(a.min.y, a.max.y, b.min.y, b.max.y, out ay, out by);
			Near(a.min.z, a.max.z, b.min.z, b.max.z, out az, out bz);
			nearA = new Vector3(ax, ay, az);
			nearB = new Vector3(bx, by, bz);
			return (nearA - nearB).magnitude;
		}

		static void Near (float aLow, float aHigh, float bLow, float bHigh, out float a, out float b) {
			if (aHigh < bLow) { a = aHigh; b = bLow; }
			else if (bHigh < aLow) { a = aLow; b = bHigh; }
			else a = b = (Math.Max(aLow, bLow) + Math.Min(aHigh, bHigh)) / 2;
		}
	}

	public abstract class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;

		protected Collider () {
			Physics.colliders.Add(this);
		}

		public Rigidbody attachedRigidbody {
			get { return gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody>(); }
		}

		internal bool Live {
			get { return this != null && enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		internal float Bounciness {
			get { return material == null ? 0 : material.bounciness; }
		}

		internal abstract Shape Shape ();

		internal Vector3 Scale () {
			Vector3 s = transform.lossyScale;
			return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;

		internal override Shape Shape () {
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = Scale();
			return new Shape { min = c, max = c, radius = radius * Math.Max(s.x, Math.Max(s.y, s.z)) };
		}
	}

	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;

		internal override Shape Shape () {
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = Scale();
			float r = radius * Math.Max(s.x, s.z);
			var half = new Vector3(0, Math.Max(0, height * s.y / 2 - r), 0);
			return new Shape { min = c - half, max = c + half, radius = r };
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal override Shape Shape () {
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = Scale();
			var half = new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) / 2;
			return new Shape { min = c - half, max = c + half };
		}
	}
}
