/*
 * Fades a canvas group toward a target alpha each frame: StartFade aims at opaque and raises
 * inFade, EndFade aims at transparent, and inFade drops once alpha reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeManager : MonoBehaviour
{
    public Image theImage;
    public CanvasGroup theCanvasGroup;
    float desiredAlpha;
    public bool inFade;

    float fadeSpeed = 10f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        theCanvasGroup.alpha = Mathf.Lerp(theCanvasGroup.alpha, desiredAlpha, fadeSpeed * Time.deltaTime);

        // Lerp only approaches its target, so alpha is snapped within 0.07; otherwise it would
        // never equal 0 and inFade would stay set.
        if (Mathf.Abs(theCanvasGroup.alpha - desiredAlpha) <= 0.07f)
        {
            theCanvasGroup.alpha = desiredAlpha;
        }

        if (theCanvasGroup.alpha == 0f)
        {
            inFade = false;
        }
    }

    public void StartFade(float speed)
    {
        fadeSpeed = speed;
        desiredAlpha = 1f;
        inFade = true;
    }

    public void EndFade(float speed)
    {
        fadeSpeed = speed;
        desiredAlpha = 0f;
    }

}
