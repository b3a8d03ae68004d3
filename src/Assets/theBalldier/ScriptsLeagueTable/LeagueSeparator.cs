/*
 * Component that only holds a reference to one TextMeshPro UI text.
 */
using UnityEngine;
using TMPro;

public class LeagueSeparator : MonoBehaviour {

	public TextMeshProUGUI theText;
}
