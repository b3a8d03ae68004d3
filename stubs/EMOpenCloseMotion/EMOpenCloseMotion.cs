// Stand-in for EMOpenCloseMotion (UI open/close motion): holds whether the panel is open.
using UnityEngine;

public class EMOpenCloseMotion : MonoBehaviour {
	public bool isOpen;

	public void Open (bool immediately) {
		isOpen = true;
	}

	public void OpenClose (bool open) {
		isOpen = open;
	}
}
