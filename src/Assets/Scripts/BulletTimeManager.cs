using UnityEngine;

// Slows the game (Time.timeScale) for one reason at a time; a beat is a short near-freeze on top of it.
// While something else holds the game at timeScale 0 (pause, tutorial text) it only keeps note,
// and applies its scale once time runs again.
public class BulletTimeManager : MonoBehaviour {

	public float beatScale = 0.02f;

	string reason;
	float scale = 1f;
	float beatLeft;
	bool heldBack;

	public void StartBulletTime (float newScale, string why) {
		reason = why;
		scale = newScale;
		Apply ();
	}

	public void EndBulletTime () {
		reason = null;
		scale = 1f;
		Apply ();
	}

	public void TryEndBulletTime (ObjectController player, string why) {
		if (reason == why) {
			EndBulletTime ();
		}
	}

	public void PauseBeat (float seconds) {
		beatLeft = seconds;
		Apply ();
	}

	void Update () {
		if (heldBack && Time.timeScale != 0f) {
			Apply ();
		}
		if (beatLeft > 0f) {
			// Unscaled, so a beat lasts real seconds even at scale 0.02.
			beatLeft -= Time.unscaledDeltaTime;
			if (beatLeft <= 0f) {
				Apply ();
			}
		}
	}

	void Apply () {
		heldBack = Time.timeScale == 0f;
		if (heldBack) {
			return;
		}
		// A beat takes the smaller scale. Bullet time at 0.5 becomes 0.02; at 0.01 it stays 0.01.
		Time.timeScale = beatLeft > 0f ? Mathf.Min (beatScale, scale) : scale;
	}
}
