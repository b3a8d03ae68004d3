using UnityEngine;
using UnityEngine.UI;
using TMPro;

// The tutorial's pop-up: a text on a coloured panel, with a continue button shown once it may be closed.
public class TextMessage : MonoBehaviour {

	public CanvasGroup ourCanvasGroup;
	public TextMeshProUGUI theText;
	public Image panel;
	public CanvasGroup button;

	public void DoText (string text, Color colour) {
		theText.text = text;
		panel.color = colour;
		ourCanvasGroup.alpha = 1f;
		button.alpha = 0f;
	}

	public void ShowButton () {
		button.alpha = 1f;
	}

	public void Close () {
		theText.text = string.Empty;
		ourCanvasGroup.alpha = 0f;
		button.alpha = 0f;
	}
}
