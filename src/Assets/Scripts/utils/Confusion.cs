using UnityEngine;

// A player who loses the ball to a tackle is Confused for a few seconds.
public class Confusion : MonoBehaviour {

	public ConfusionState confusionState;

	float confusedLeft;

	public void Confuse (float seconds) {
		confusionState = ConfusionState.Confused;
		confusedLeft = seconds;
	}

	void Update () {
		if (confusionState == ConfusionState.Confused) {
			// Scaled time, so slow motion stretches the confusion and timeScale 0 freezes it.
			confusedLeft -= Time.deltaTime;
			if (confusedLeft <= 0f) {
				confusionState = ConfusionState.NotConfused;
			}
		}
	}
}
