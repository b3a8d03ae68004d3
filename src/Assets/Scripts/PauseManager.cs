/*
 * Pauses and resumes the match on the Pause button by zeroing Time.timeScale and later restoring
 * its previous value, pausing crowd and weather audio, and showing the pause UI. Update eases the
 * screen toward desaturated and the paused text into view while paused, and back when resumed. The
 * quit-confirm panel and return button swap visibility through ShowQuitSure and QuitSureNo.
 */
using UnityEngine; using System.Collections; using Colorful; using UnityEngine.SceneManagement;

public class PauseManager : MonoBehaviour {

    public Mother mother;
    bool isPaused;
    public HueSaturationValue hsv;
    public CanvasGroup pausedTextCanvasGroup;
    public CanvasGroup quitSure;
    public CanvasGroup returnButton;

    float timeScaleBeforePause = 1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (mother.inputManager.thisRewiredPlayer.GetButtonDown("Pause")) {
            // In AwaitingKO a press is ignored entirely, so it can neither pause nor resume.
            if (mother.gameStateMgr.currentGameState == GameState.AwaitingKO) {
                return;
            }
            TogglePause();
        }

        if (isPaused) {
            // The lerp factors are fixed per frame rather than scaled by deltaTime, so these
            // effects keep animating while timeScale is zero.
            hsv.MasterSaturation = Mathf.Lerp(hsv.MasterSaturation, -90f, 0.01f);
            pausedTextCanvasGroup.alpha = Mathf.Lerp(pausedTextCanvasGroup.alpha, 1f, 0.1f);
        } else {
            hsv.MasterSaturation = Mathf.Lerp(hsv.MasterSaturation, 0f, 0.1f);
            pausedTextCanvasGroup.alpha = Mathf.Lerp(pausedTextCanvasGroup.alpha, 0f, 0.1f);
        }

	}

    void TogglePause() {

        // The branch follows Time.timeScale, not isPaused, so a timeScale of zero set elsewhere is
        // treated as paused.
        if (Time.timeScale == 0f) {
            Time.timeScale = timeScaleBeforePause;
            isPaused = false;
            AudioController.UnpauseCategory("Crowds", 2f);
            AudioController.UnpauseCategory("Weather", 2f);
            pausedTextCanvasGroup.interactable = false;
            pausedTextCanvasGroup.blocksRaycasts = false;
            Cursor.visible = false;
            // QuitSureNo shows the return button, so the three lines after it must follow it to
            // hide the button again on resume.
            QuitSureNo();
            returnButton.alpha = 0f;
            returnButton.interactable = false;
            returnButton.blocksRaycasts = false;
        } else {
            // Stored so a slowed-down timeScale is restored exactly rather than reset to 1.
            timeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0f;
            isPaused = true;
            AudioController.PauseCategory("Crowds", 5f);
            AudioController.PauseCategory("Weather", 3f);
            pausedTextCanvasGroup.interactable = true;
            pausedTextCanvasGroup.blocksRaycasts = true;
            Cursor.visible = true;
            returnButton.alpha = 1f;
            returnButton.interactable = true;
            returnButton.blocksRaycasts = true;
        }
    }

    public bool GetIsPaused() {
        return isPaused;
    }

    public void ReturnToTitle() {
        SceneManager.LoadScene("TitleScreen");
    }

    public void ShowQuitSure() {
        quitSure.alpha = 1f;
        quitSure.interactable = true;
        quitSure.blocksRaycasts = true;
        returnButton.alpha = 0f;
        returnButton.interactable = false;
        returnButton.blocksRaycasts = false;
    }

    public void QuitSureNo() {
        quitSure.alpha = 0f;
        quitSure.interactable = false;
        quitSure.blocksRaycasts = false;
        returnButton.alpha = 1f;
        returnButton.interactable = true;
        returnButton.blocksRaycasts = true;
    }
}
