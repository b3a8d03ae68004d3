using UnityEngine;
using UnityEngine.UI;

// The Tackle Possession Identifier: after a tackle knocks the ball loose it opens a timing window
// (real seconds, the game runs in bullet time). Pressing Tackle while it is ORANGE (isInZone) grabs the ball.
// The better the ball owner's TacklePossessionEvade, the shorter the window.
public class TackleGrabIdentifier : MonoBehaviour {

	public CanvasGroup ourCanvasGroup;
	public Image ring;
	public Color zoneColour = new Color (1f, 0.5f, 0f, 1f);
	public Color waitColour = Color.white;
	public float zoneStart = 0.4f;
	public float longestZone = 0.6f;
	public float shortestZone = 0.15f;
	public float openTime = 1.5f;

	public bool isOpen;
	public bool isInZone;
	public ObjectController tackler;

	float t;
	float zoneLength;

	public void GoTackle (ObjectController who, float evade) {
		tackler = who;
		// Lerp clamps evade to 0..1, so evade 0 gives the longest window (0.6 s) and evade 1 the
		// shortest (0.15 s); evade 0.5 gives 0.375 s.
		zoneLength = Mathf.Lerp (longestZone, shortestZone, evade);
		t = 0f;
		isOpen = true;
		isInZone = false;
		ourCanvasGroup.alpha = 1f;
	}

	public void Success () {
		Close ();
	}

	public void Failed (bool timedOut) {
		Close ();
	}

	void Update () {
		if (!isOpen) {
			return;
		}
		// Unscaled time keeps the window in real seconds while the game is slowed.
		t += Time.unscaledDeltaTime;
		// With the defaults the zone runs from 0.4 s to at most 1.0 s, so it always ends before
		// openTime (1.5 s).
		isInZone = t >= zoneStart && t < zoneStart + zoneLength;
		ring.color = isInZone ? zoneColour : waitColour;
		if (t >= openTime) {
			Failed (true);
		}
	}

	void Close () {
		isOpen = false;
		isInZone = false;
		ourCanvasGroup.alpha = 0f;
	}
}
