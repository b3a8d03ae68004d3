using UnityEngine;

// Mouse aiming (mouse controls only): the nubbin circles the player; moving the mouse sideways turns it.
public class ObjectMouseLook : MonoBehaviour {

	public ObjectController controller;
	public Transform nubbin;
	public float distance = 5f;
	public float degreesPerUnit = 4f;

	float yaw;

	// yaw turns about the vertical: 0 points the nubbin at +z, 90 at +x.
	public void Move (float x, float y) {
		// Only horizontal mouse movement turns the nubbin; one unit turns 4 degrees.
		yaw += x * degreesPerUnit;
		Place ();
	}

	// Point the nubbin the way the player faces.
	public void SetToStartRot () {
		// Angle 0 (+x) gives yaw 90 and Angle 90 (+z) gives yaw 0.
		yaw = 90f - controller.Angle;
		Place ();
	}

	void LateUpdate () {
		// Re-placed every frame so the nubbin follows the moving player at distance.
		if (InputManager.I.usingMouseControls) {
			Place ();
		}
	}

	void Place () {
		nubbin.position = controller.ourTransform.position + Quaternion.Euler (0f, yaw, 0f) * new Vector3 (0f, 0f, distance);
	}
}
