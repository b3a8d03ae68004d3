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

        if (Mathf.Abs(theCanvasGroup.alpha - desiredAlpha) <= 0.07f)
        {
            theCanvasGroup.alpha = desiredAlpha;
        }

        if (theCanvasGroup.alpha == 0f)
        {
            inFade = false;
        }
    }

    public void StartFade(float t)
    {
        fadeSpeed = t;
        desiredAlpha = 1f;
        inFade = true;
    }

    public void EndFade(float t)
    {
        fadeSpeed = t;
        desiredAlpha = 0f;
    }

}
