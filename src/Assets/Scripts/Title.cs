using UnityEngine;

// The title screen's choice of look, read by the MusicManager.
public class Title : MonoBehaviour {

	public SkinMode ourSkinMode;
}
