// Stand-in for Unity's physics (UnityEngine): the rigid body that Physics.Simulate moves each frame.
namespace UnityEngine {
	/// <summary>
	/// Unity numbers these Force 0, Impulse 1, VelocityChange 2, Acceleration 5; here they follow
	/// declaration order.
	/// </summary>
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float drag;
		public float mass = 1;
		public bool isKinematic;
		public bool useGravity = true;
		internal Vector3 pushPerSecond;
		internal Vector3 pushNow;

		public Rigidbody () {
			Physics.bodies.Add(this);
		}

		public void AddForce (Vector3 force, ForceMode mode = ForceMode.Force) {
			switch (mode) {
			case ForceMode.Force: pushPerSecond += force / mass; break;
			case ForceMode.Acceleration: pushPerSecond += force; break;
			case ForceMode.Impulse: pushNow += force / mass; break;
			default: pushNow += force; break;
			}
		}

		public void AddRelativeForce (Vector3 force, ForceMode mode = ForceMode.Force) {
			AddForce(transform.rotation * force, mode);
		}

		internal bool Moving {
			get { return this != null && !isKinematic && gameObject.activeInHierarchy; }
		}
	}
}
