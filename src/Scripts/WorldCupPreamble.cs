/*
 * Shows a world cup intro panel that the Kick button hides; opening it only raises its alpha.
 */
using UnityEngine.Networking;
using UnityEngine;

public class WorldCupPreamble : MonoBehaviour {

    public Mother mother;
    public CanvasGroup group;

    void Start () {

    }
	

	void Update () {
        if (mother.inputManager.thisRewiredPlayer.GetButtonDown("Kick")) {
            PressButton();
        }

    }

    public void Open(bool on) {
        group.alpha = on == true ? 1 : 0;
        // The raycast and interaction flags are only cleared here; Open(true) does not set them
        // back.
        if (on == false) {
            group.blocksRaycasts = false;
            group.interactable = false;
        }
    }

    public void PressButton() {
        Open(false);
    }
}
