using UnityEngine;
using Rewired;

public class InputManager : MonoBehaviour {

	/// <summary>
	/// Overwritten by each Awake, so it holds the last InputManager to wake.
	/// </summary>
	public static InputManager I;

	public bool usingMouseControls;
	public Player thisRewiredPlayer;

	void Awake () {
		I = this;
		thisRewiredPlayer = ReInput.players.GetPlayer (0);
	}

	public float GetHorizontalValueRaw () {
		return thisRewiredPlayer.GetAxisRaw ("Horizontal");
	}

	public float GetVerticalValueRaw () {
		return thisRewiredPlayer.GetAxisRaw ("Vertical");
	}

	public float GetRSHorizontalValue () {
		return thisRewiredPlayer.GetAxis ("RSHorizontal");
	}

	public float GetRSVerticalValue () {
		return thisRewiredPlayer.GetAxis ("RSVertical");
	}

	public float GetMouseHorizontalValue () {
		return thisRewiredPlayer.GetAxis ("MouseHorizontal");
	}

	// The key or button an action sits on, as the tutorial texts show it.
	public string GetFriendlyInputString (string action) {
		switch (action) {
		case "Kick": return usingMouseControls ? "[LeftMouse]" : "[A]";
		case "Tackle": return usingMouseControls ? "[RightMouse]" : "[X]";
		case "Sprint": return usingMouseControls ? "[Shift]" : "[R2]";
		case "DashLeft": return usingMouseControls ? "[Q]" : "[L1]";
		case "DashRight": return usingMouseControls ? "[E]" : "[R1]";
		case "Pause": return usingMouseControls ? "[Esc]" : "[Start]";
		// Any other action falls back to its own name in brackets, so "Jump" gives "[Jump]".
		default: return "[" + action + "]";
		}
	}
}
