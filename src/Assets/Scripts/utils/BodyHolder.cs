/*
 * Holds a player's body data: its animated parts, three colours, a shirt number with a shown flag,
 * and a hair type, all set through plain setter methods.
 */
using UnityEngine;
using System.Collections.Generic;

// A player's body: its animated parts, colours, shirt number and hair.
public class BodyHolder : MonoBehaviour {

	public List<SkeletonAnimation> allAnims;
	public Color jerseyColour;
	public Color skinColour;
	public Color hairColour;
	public int number;
	public bool numberShown = true;
	public string hairType;

	public void SetColours (Color jersey, Color skin, Color hair) {
		jerseyColour = jersey;
		skinColour = skin;
		hairColour = hair;
	}

	/// <summary>
	/// Also turns the number back on, so this is the only way to show it again after HideNumber.
	/// </summary>
	public void SetNumber (int n) {
		number = n;
		numberShown = true;
	}

	public void HideNumber () {
		numberShown = false;
	}

	public void SetHairType (string type) {
		hairType = type;
	}
}
