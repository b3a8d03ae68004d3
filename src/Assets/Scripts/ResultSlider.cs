using UnityEngine;
using UnityEngine.UI;
using TMPro;

// One side of a final-scorecard stat bar: its share of the total and the number.
public class ResultSlider : MonoBehaviour {

	public Image fill;
	public TextMeshProUGUI label;

	public void SetTo (float fraction, string text) {
		fill.fillAmount = fraction;
		label.text = text;
	}
}
