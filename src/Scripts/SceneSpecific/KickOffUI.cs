/*
 * Runs the kick-off countdown. DoKickOff starts a coroutine that hides the score panel, shows 3, 2
 * and 1 a second apart with whistles, then the kick-off text for 1.8 s before restoring the panel.
 * Non-Normal skins use Roman numerals, other whistles and ENGAGE. Update grows countdown digits
 * toward size 200, shrinks the kick-off text toward 55, and fades the direction reminder in only
 * during the count of two.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class KickOffUI : MonoBehaviour {

    public Mother mother;
    public TextMeshProUGUI theText;
    public EMOpenCloseMotion scoreOC;
    public CanvasGroup koCanvas;
    float initialFontsize;
    bool inKickOff;
    public Color KOcolour;
    public Color countdownColour;

    public CanvasGroup directionReminder;
    bool showDirection;

	// Use this for initialization
	void Start () {
        initialFontsize = theText.fontSize;
	}
	
	// Update is called once per frame
	void Update () {
		if (inKickOff) {
            // StartsWith also matches the "KICK OFF!" text set at the end of the countdown.
            if (theText.text.StartsWith("KICK OFF") || theText.text == "ENGAGE") {
                theText.fontSize = Mathf.Lerp(theText.fontSize, 55f, 0.01f);
            } else {
                theText.fontSize = Mathf.Lerp(theText.fontSize, 200f, 0.01f);
            }
        }

        directionReminder.alpha = Mathf.Lerp(directionReminder.alpha, (showDirection) ? 0.5f : 0f, 0.07f);
        
    }

    public void DoKickOff() {
        // The coroutine sets inKickOff before its first yield, so a second call in the same frame
        // is already refused.
        if (!inKickOff) {
            StartCoroutine("DoIt");
        }
    }

    IEnumerator DoIt() {
        if (mother.gameStateMgr.halfState == HalfState.FirstHalf) {
            // A y scale of -1 flips the reminder so it points the other way in the first half.
            directionReminder.transform.localScale = new Vector3(1f, -1f, 0f);
        } else {
            directionReminder.transform.localScale = new Vector3(1f, 1f, 0f);
        }

        scoreOC.OpenClose(false);
        koCanvas.alpha = 1f;
        inKickOff = true;
        AudioController.Play(((mother.skinMgr.ourSkinMode != SkinMode.Normal) ? "DBShortWhistle" : "ShortWhistle"));
        theText.fontSize = initialFontsize;
        theText.text = (mother.skinMgr.ourSkinMode != SkinMode.Normal) ? "-III-" : "-3-";
        theText.color = countdownColour;
        yield return new WaitForSeconds(1f);
        theText.fontSize = initialFontsize;
        AudioController.Play(((mother.skinMgr.ourSkinMode != SkinMode.Normal) ? "DBShortWhistle" : "ShortWhistle"));
        theText.text = (mother.skinMgr.ourSkinMode != SkinMode.Normal) ? "-II-" : "-2-";
        showDirection = true;
        yield return new WaitForSeconds(1f);
        theText.fontSize = initialFontsize;
        AudioController.Play(((mother.skinMgr.ourSkinMode != SkinMode.Normal) ? "DBShortWhistle" : "ShortWhistle"));
        theText.text = (mother.skinMgr.ourSkinMode != SkinMode.Normal) ? "-I-" : "-1-";
        showDirection = false;
        yield return new WaitForSeconds(1f);
        theText.text = (mother.skinMgr.ourSkinMode != SkinMode.Normal) ? "ENGAGE" : "KICK OFF!";
        theText.fontSize = 50f;
        AudioController.Play(((mother.skinMgr.ourSkinMode != SkinMode.Normal) ? "DBBigWhistle" : "StartWhistle"));
        yield return new WaitForSeconds(1.8f);
        scoreOC.OpenClose(true);
        koCanvas.alpha = 0f;
        inKickOff = false;
    }

}
