using UnityEngine;
using TMPro;

// Announces a goal and the points it is worth.
public class UIManager : MonoBehaviour {

	public TextMeshProUGUI goalText;
	public float showTime = 4f;

	float timeLeft;

	// goalTeam: the team whose goal was hit; scorerTeam: the team of the last player on the ball.
	public void DoGoal (int goalTeam, int score, int scorerTeam) {
		string what = scorerTeam == goalTeam ? "OWN GOAL!" : "GOAL!";
		goalText.text = what + " +" + score + (score == 1 ? " POINT" : " POINTS");
		timeLeft = showTime;
	}

	void Update () {
		if (timeLeft > 0f) {
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f) {
				goalText.text = string.Empty;
			}
		}
	}
}
