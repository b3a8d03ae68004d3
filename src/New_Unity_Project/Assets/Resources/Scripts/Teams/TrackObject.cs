using UnityEngine;

// Follows another object (a player's shadow, a charge meter).
public class TrackObject : MonoBehaviour {

	public Transform toTrack;
	public MeshRenderer ourMeshRenderer;
	public Vector3 offset;

	void LateUpdate () {
		if (toTrack != null) {
			transform.position = toTrack.position + offset;
		}
	}
}
