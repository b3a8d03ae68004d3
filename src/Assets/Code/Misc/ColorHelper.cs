using UnityEngine;

public static class ColorHelper {

	// A fully saturated, full-value colour of random hue.
	public static Color RandomBrightColor () {
		float h = Random.value * 6f;
		int sector = (int)h % 6;
		float x = 1f - Mathf.Abs (h % 2f - 1f);
		switch (sector) {
		case 0: return new Color (1f, x, 0f, 1f);
		case 1: return new Color (x, 1f, 0f, 1f);
		case 2: return new Color (0f, 1f, x, 1f);
		case 3: return new Color (0f, x, 1f, 1f);
		case 4: return new Color (x, 0f, 1f, 1f);
		default: return new Color (1f, 0f, x, 1f);
		}
	}

	// Distance between two colours in RGB: 0 = the same colour, larger = less alike.
	public static float HowSimilar (this Color a, Color b) {
		float dr = a.r - b.r;
		float dg = a.g - b.g;
		float db = a.b - b.b;
		return (float)System.Math.Sqrt (dr * dr + dg * dg + db * db);
	}
}
