using UnityEngine;

// Goalkeeper-only part of a player; switched off on everyone else.
public class GoalieSlider : MonoBehaviour {

	public void NotAGoalie () {
		enabled = false;
	}
}
