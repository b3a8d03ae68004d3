using UnityEngine;
using UnityEngine.UI;

// The charge meter shown round the charging player: its arc is the spread a kick or tackle may stray by.
public class KickBar : MonoBehaviour {

	public Transform ourTransform;
	public TrackObject TrackingInfo;
	public CanvasGroup ourCanvasGroup;
	public Image fill;
	public float amount;
	public bool inUse;

	public void SetAmount (float a) {
		amount = a;
		// fillAmount is doubled, so amount 0.5 already fills the whole ring; Image clamps anything
		// above 1.
		fill.fillAmount = a * 2f;
	}

	public void setInUse (bool on) {
		inUse = on;
		ourCanvasGroup.alpha = on ? 1f : 0f;
	}
}
