/*
 * Drives one labelled fill bar for a team attribute. Setup links the bar to its display and writes
 * the attribute's name in capitals. SetValueTo fills the bar. Pointer over and off show or hide
 * the display's drill-down panel, and do nothing when that panel is unset. Setup must run before
 * the pointer calls.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// One bar of a team profile display; pointing at it shows the attribute's breakdown in the DrillDownInfo.
public class AttributeSlider : MonoBehaviour {

	public KMTeamAttribute ourAttribute;
	public TeamProfileDataDisplay ourTeamProfileDisplay;
	public Mother mother;
	public TextMeshProUGUI label;
	public Image fill;
	public float value;

	public void Setup (KMTeamAttribute attribute, TeamProfileDataDisplay display, Mother m) {
		ourAttribute = attribute;
		ourTeamProfileDisplay = display;
		mother = m;
		label.text = attribute.ToString ().ToUpper ();
	}

	/// <summary>
	/// Unity clamps Image.fillAmount to 0..1, so v is a fraction; the unclamped v stays in value.
	/// </summary>
	public void SetValueTo (float v) {
		value = v;
		fill.fillAmount = v;
	}

	public void PointerOver () {
		if (ourTeamProfileDisplay.drillDownInfo != null) {
			ourTeamProfileDisplay.drillDownInfo.Display (this);
		}
	}

	public void PointerOff () {
		if (ourTeamProfileDisplay.drillDownInfo != null) {
			ourTeamProfileDisplay.drillDownInfo.Hide ();
		}
	}
}
