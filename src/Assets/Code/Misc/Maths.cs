using UnityEngine;

public static class Maths {

	// Maps v from [inMin, inMax] onto [outMin, outMax], linearly and without clamping.
	public static float GetFloatAsBetween (float v, float inMin, float inMax, float outMin, float outMax) {
		return outMin + (v - inMin) * (outMax - outMin) / (inMax - inMin);
	}

	// Angle in degrees of the vector from a to b (0 = +x, 90 = +y).
	public static float AngleBetweenVector2 (Vector2 a, Vector2 b) {
		Vector2 d = b - a;
		return Mathf.Atan2 (d.y, d.x) * Mathf.Rad2Deg;
	}
}
