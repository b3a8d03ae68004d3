using UnityEngine;
using System.Collections.Generic;

// What a player sees: other players within a radius, and those inside a view cone.
public class ObjectFOV : MonoBehaviour {

	// Players (their Transforms) within radius and within angle (the whole cone, in degrees) of facingAngle
	// (degrees, 0 = +x, 90 = +z, as ObjectController.Angle).
	public List<Transform> FindVisibleTargets (float radius, float angle, float facingAngle) {
		List<Transform> seen = new List<Transform> ();
		Vector3 here = transform.position;
		foreach (Collider c in GetAllTargetsInRadius (radius, angle, facingAngle)) {
			Vector3 d = c.transform.position - here;
			// C# % keeps the sign of the dividend, so the result lies in -360..360; the two steps
			// fold it into -180..180, e.g. -270 becomes 90.
			float off = (Mathf.Atan2 (d.z, d.x) * Mathf.Rad2Deg - facingAngle) % 360f;
			if (off > 180f) {
				off -= 360f;
			}
			if (off < -180f) {
				off += 360f;
			}
			// The cone is split evenly: angle 90 sees 45 degrees either side. Contains keeps a
			// player with several colliders listed once.
			if (Mathf.Abs (off) <= angle / 2f && !seen.Contains (c.transform)) {
				seen.Add (c.transform);
			}
		}
		return seen;
	}

	// Every player collider within radius, whichever way we face.
	public Collider[] GetAllTargetsInRadius (float radius, float angle, float facingAngle) {
		return Physics.OverlapSphere (transform.position, radius, 1 << LayerMask.NameToLayer ("Player"));
	}
}
