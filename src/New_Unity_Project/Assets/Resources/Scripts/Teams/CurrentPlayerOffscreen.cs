using UnityEngine;

// Marker for a team's controlled player when he runs off screen.
public class CurrentPlayerOffscreen : MonoBehaviour {

	public Team ourTeam;

	/// <summary>
	/// Only stores the team; nothing here moves or shows the marker.
	/// </summary>
	public void Setup (Team t) {
		ourTeam = t;
	}
}
