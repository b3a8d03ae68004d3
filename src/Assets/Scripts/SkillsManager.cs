/*
 * Holds five skill-unlock flags set in the scene. Each query returns its flag unchanged, and
 * AllSkillsUnlocked is true only when all five are set.
 */
using UnityEngine;

// Which of the player's skills are unlocked (scene settings).
public class SkillsManager : MonoBehaviour {

	public bool Aftertouch = true;
	public bool Passing = true;
	public bool Dash = true;
	public bool Sprint = true;
	public bool TacklePossession = true;

	public bool AftertouchUnlocked () {
		return Aftertouch;
	}

	public bool PassingUnlocked () {
		return Passing;
	}

	public bool DashUnlocked () {
		return Dash;
	}

	public bool SprintUnlocked () {
		return Sprint;
	}

	public bool TacklePossUnlocked () {
		return TacklePossession;
	}

	public bool AllSkillsUnlocked () {
		return Aftertouch && Passing && Dash && Sprint && TacklePossession;
	}
}
