using UnityEngine;
using TMPro;

// Shows a caption over the pitch ("KickOff", "PENALTY", ...) for a number of seconds.
public class CameraStateManager : MonoBehaviour {

	public TextMeshProUGUI caption;

	float timeLeft;

	public void DisplayElement (string text, float seconds) {
		caption.text = text;
		timeLeft = seconds;
	}

	void Update () {
		if (timeLeft > 0f) {
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f) {
				caption.text = string.Empty;
			}
		}
	}
}
