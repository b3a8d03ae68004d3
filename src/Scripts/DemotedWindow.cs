/*
 * Shows or hides a panel through its canvas group and button, and closes it whenever the player's
 * Kick button goes down.
 */
using UnityEngine.Networking;
using UnityEngine;

public class DemotedWindow : MonoBehaviour {

    public Mother mother;
    public CanvasGroup group;
    public GameObject button;

    /// <summary>
    /// Passing false makes the panel invisible and lets clicks pass through.
    /// </summary>
    public void Open(bool on) {
        group.alpha = on == true ? 1 : 0;
        button.SetActive(on);
        group.blocksRaycasts = on;
        group.interactable = on;
    }

    public void Update() {
        if (mother.inputManager.thisRewiredPlayer.GetButtonDown("Kick")) {
            PressButton();
        }
    }

    public void PressButton() {
        Open(false);
    }

}
