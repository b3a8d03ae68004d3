/*
 * Keeps a tooltip panel pinned to the mouse pointer and fades it in or out, filling its text with
 * a breakdown of the team-profile fields behind one attribute slider. Display and Hide only set a
 * flag and the text. The per-frame Update does the moving and fading, so the panel follows the
 * pointer even while it is hidden.
 */
using UnityEngine.Networking;
using UnityEngine;
using TMPro;

public class DrillDownInfo : MonoBehaviour {

    public Transform ourTransform;
    public Canvas myCanvas;
    public CanvasGroup ourCanvasGroup;

    public AttributeSlider currentSlider;

    public Vector3 offset;

    public TextMeshProUGUI ourText;

    bool isOn;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        Vector2 pos;
        // The mouse position is turned into the canvas's local space and then back into world
        // space, so the tooltip lands under the pointer whatever the canvas scale; offset then
        // shifts it clear of the cursor.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform, Input.mousePosition, myCanvas.worldCamera, out pos);

        ourTransform.position = myCanvas.transform.TransformPoint(pos) + offset;

        // Each frame closes 20% of the gap to the target, so a fade-in from 0 reads 0.2, 0.36 and
        // 0.488 over three frames.
        ourCanvasGroup.alpha = Mathf.Lerp(ourCanvasGroup.alpha, isOn == true ? 1 : 0, 0.2f);
    }

    public void Display(AttributeSlider s) {
        isOn = true;
        currentSlider = s;
        // The text is built once here from the slider's attribute and its display's profile, and
        // it is not refreshed while the tooltip stays open.
        ourText.text = GetDrillDownInfo(s.ourAttribute, s.ourTeamProfileDisplay.currentTeamProfile);
    }

    public void Hide() {
        isOn = false;
    }

    string GetDrillDownInfo(KMTeamAttribute a,TeamProfile t) {
        string info = string.Empty;
        switch (a) {
            case KMTeamAttribute.TeamSkill:
                return "<b>Teamplay:</b> " + GetPercentage(t.Teamplay) +
                        "\n<b>Spread:</b> " + GetPercentage(t.Spread) +
                        "\n<b>Striker Response Time:</b> " + GetPercentage(t.StrikerResponse) +
                        "\n<b>Blocker Response Time:</b> " + GetPercentage(t.BlockerResponse) +
                        "\n<b>Coolheadedness:</b> " + GetPercentage(t.Cool) +
                        "\n<b>Aggression:</b> " + GetPercentage(t.Aggression);
            case KMTeamAttribute.Stamina:
                return "<b>Speed:</b> " + GetPercentage(t.Speed);

            case KMTeamAttribute.BallSkills:
                return "<b>Kick Strength:</b> " + GetPercentage(t.KickStrength) +
                        "\n<b>Aftertouch:</b> " + GetPercentage(t.Aftertouch) +
                        "\n<b>Accuracy:</b> " + GetPercentage(t.Accuracy);

            case KMTeamAttribute.TackleSkill:
                return "<b>Post-Tackle Posession Skill:</b> " + GetPercentage(t.TacklePossessionSkill) +
                    "\n<b>Post-Tackle Posession Evasion:</b> " + GetPercentage(t.TacklePossessionEvade) +
                    "\n<b>Tackle Fear:</b> " + GetPercentage(t.TackleFear) +
                    "\n<b>Intimidation:</b> " + GetPercentage(t.Intimidation) +
                    "\n<b>Marking Skill:</b> " + GetPercentage(t.BaseMarkResponsiveness);

            case KMTeamAttribute.GoldkeeperSkill:
                return "<b>Ball Retrieve Distance:</b> " + GetPercentage(t.GoalieRetrieveDist) +
                    "\n<b>Speed Multiplier:</b> " + GetPercentage(t.GoalieSpeedMultiplier) +
                    "\n<b>Catching Skill:</b> " + GetPercentage(t.GoalieBallFinderSkill) +
                    "\n<b>Ineptitude:</b> " + GetPercentage(t.GoalieIneptitude) +
                    "\n<b>Goalie Resonse Time:</b> " + GetPercentage(t.GoalieResponse);

            // Any other attribute yields the empty string, which leaves the tooltip blank.
            default:
                break;
        }
        return info;
    }

    string GetPercentage(float val) {
        float percentage = Maths.GetFloatAsBetween(val, 0, 1, 0, 100);
        // Mapped values above 100 are capped, and the int cast truncates, so 57.9 is shown as
        // "[57/ 100]".
        if(percentage > 100) {
            percentage=100;
        }
        return "[" + (int)percentage + "/ 100]";
    }
}
