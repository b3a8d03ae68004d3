using UnityEngine;

// A hard hit knocks the player down (Damaged) for a while; then he is Normal again.
public class Health : MonoBehaviour {

	public ObjectController controller;
	public HealthState healthState;
	public float hardHitSpeed = 20f;
	public float damagedTime = 2f;

	float damagedLeft;

	public void Damage (Vector3 impact) {
		// Only impacts of at least hardHitSpeed (20) knock the player down; softer ones leave the
		// state as it is.
		if (impact.magnitude < hardHitSpeed) {
			return;
		}
		healthState = HealthState.Damaged;
		// Another hard hit while Damaged restarts the full damagedTime.
		damagedLeft = damagedTime;
		if (controller.UnderInputControl) {
			controller.mother.healthOverlay.Amount = 1f;
		}
	}

	void Update () {
		if (healthState == HealthState.Damaged) {
			damagedLeft -= Time.deltaTime;
			if (damagedLeft <= 0f) {
				healthState = HealthState.Normal;
			}
		}
	}
}
