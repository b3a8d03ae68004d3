using UnityEngine;

// Screen brightness boost (a flash), easing back to none.
public class PostProcessManager : MonoBehaviour {

	public float brightness;

	public void SetBrightness (float b) {
		brightness = b;
	}

	void Update () {
		brightness = Mathf.Lerp (brightness, 0f, 0.05f);
	}
}
