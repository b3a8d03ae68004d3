/*
 * Sets up and launches a Quick Play match. Start shows the menu only in Quick Play mode, and shows
 * a warning when no saved team profiles exist. Update refreshes the setting labels each frame and
 * pushes the team size into the team manager. GoQuickPlay builds both team profiles through
 * TeamGenerator from the skill sliders. It then hands the cyclers' and sliders' values to mother's
 * pitch, weather, timer, ball and effect objects before switching to gameplay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Colorful;

public class QuickPlayMenu : MonoBehaviour
{
    public Mother mother;
    public CanvasGroup theCanvasGroup;
    public TeamGenerator teamGenerator;
    public TeamProfile team0, team1; // our teams
    public Slider MatchLength, Team1Skill, Team2Skill, TeamSize, GameSpeed, BallWeight; // sliders
    public OptionCycler turfCycler, weatherCycler, VFXcycler, BallType, TODCycler; // cyclers
    public TextMeshProUGUI teamSizeAmount, gameSpeedAmount, ballWeightAmount; // settings extra

    // fx
    public LoFiPalette loFiFX;
    public Pixelate pixelateFX;
    public AnalogTV tvFX;
    public GameObject cloudLayer;
    public tk2dTiledSprite TODsprite;
    public List<Color> TODcolours;

    public CanvasGroup QPwarning; 


    void Start ()
    {
        if (mother.GetGameMode() == GameMode.QuickPlay)
        {
            theCanvasGroup.alpha = 1f;
            theCanvasGroup.interactable = true;
            theCanvasGroup.blocksRaycasts = true;

            // check if player team has been saved yet, if not, they haven't played the game before - show warning!
            if (ES2.Exists("TeamProfiles.txt"))
            {
                // exists, hide warning
                QPwarning.alpha = 0f;
                QPwarning.interactable = false;
                QPwarning.blocksRaycasts = false;
            }
            else
            {
                // DOESN'T exist, show warning
                QPwarning.alpha = 1f;
                QPwarning.interactable = true;
                QPwarning.blocksRaycasts = true;
            }

        }
        else
        {
            theCanvasGroup.alpha = 0f;
            theCanvasGroup.interactable = false;
            theCanvasGroup.blocksRaycasts = false;
        }
		
        // The cursor is made visible whichever mode the menu starts in.
        Cursor.visible = true;
	}
	

	void Update ()
    {
		// update extra text for custom settings
        teamSizeAmount.text = ": " + TeamSize.value.ToString();
        // Writing playersPerTeam every frame keeps the team manager matched to the slider at
        // whatever moment GoQuickPlay runs.
        mother.teamManager.playersPerTeam = (int)TeamSize.value;
        gameSpeedAmount.text = ": " + GameSpeed.value.ToString("0.00") + "x";
        // Only the label goes through the 0.1–1 to 0.1–2.8 mapping; the ball's drag is later set
        // from the raw slider value.
        ballWeightAmount.text = ": " + Maths.GetFloatAsBetween(BallWeight.value, 0.1f, 1f, 0.1f, 2.8f).ToString("0.00") + "x";
    }
    

    // Generate teams with stats, move to gameplay!
    public void GoQuickPlay ()
    {

        Debug.Log("Cloicked Quick Play");
        // assign stats to our two teams
        TeamProfile returnedTeam = teamGenerator.GenerateByFloat(1f - Team1Skill.value);
        team0.GetValuesFrom( returnedTeam );

        returnedTeam = teamGenerator.GenerateByFloat(1f - Team2Skill.value);
        team1.GetValuesFrom( returnedTeam );

        mother.teamManager.teams[0].ourTeamProfile = new TeamProfile();
        mother.teamManager.teams[1].ourTeamProfile = new TeamProfile();

        // instate profile values into new profile
        mother.teamManager.teams[0].ourTeamProfile.GetValuesFrom( team0 );
        mother.teamManager.teams[0].ourTeamProfile.teamColour = GetRandomTeamColour(Color.black); // black
        mother.teamManager.teams[0].ourTeamProfile.TeamName = "Player One United";
        mother.teamManager.teams[0].ourTeamProfile.TinyTeamName = "P1U";

        mother.teamManager.teams[1].ourTeamProfile.GetValuesFrom( team1 );
        // Team one only avoids yellow and colours close to black. Team two must also differ from
        // team one's colour.
        mother.teamManager.teams[1].ourTeamProfile.teamColour = GetRandomTeamColour(mother.teamManager.teams[0].ourTeamProfile.teamColour);
        mother.teamManager.teams[1].ourTeamProfile.TinyTeamName = "CPU";
        mother.teamManager.teams[1].ourTeamProfile.TeamName = "AI United";



        // -----assign pitch etc---------
        mother.pitchManager.SetPitchValue(turfCycler.currentItem);
        mother.weatherManager.SetWeatherTypeByNumber(weatherCycler.currentItem);

        // The arguments map a match length of 10 to a clock speed of 25 and a length of 25 to a
        // speed of 10. TheTimer multiplies elapsed real time by this value, so a longer match gets
        // a slower clock.
        mother.theTimer.speedMultiplier = Maths.GetFloatAsBetween(MatchLength.value, 10f, 25f, 25f, 10f);

        mother.teamManager.OverallGameSpeed = GameSpeed.value;

        mother.ball.ourRigidbody.drag = BallWeight.value;

        // The animation name is built from the cycler index, so index 2 plays "BallType_2" looping
        // on track 2.
        mother.ball.ourAnim.state.SetAnimation(2, "BallType_" + BallType.currentItem, true);

        // TODcolours needs an entry for every TODCycler item, or this index is out of range.
        TODsprite.color = TODcolours[TODCycler.currentItem];

        // apply and hide/show the selected vfx
        SetLoFiFX();

        // move to gameplay!
        theCanvasGroup.interactable = false;
        theCanvasGroup.alpha = 0f;
        mother.transitions.TransitionEnter();
        mother.gameStateMgr.currentGameState = GameState.Gameplay;
        
    }


    /// <summary>
    /// Keeps drawing bright colours until one scores at least 0.4 on HowSimilar against both yellow
    /// and notCloseTo. This is a stricter gap than the 0.2 TeamGenerator uses.
    /// </summary>
    public Color GetRandomTeamColour (Color notCloseTo)
    {
        Color randomColour = ColorHelper.RandomBrightColor();
        // avoid yellow and the given colour
        while (randomColour.HowSimilar(Color.yellow) < 0.4f || randomColour.HowSimilar(notCloseTo) < 0.4f)
        {
            randomColour = ColorHelper.RandomBrightColor();
        }

        return randomColour;
    }


    /// <summary>
    /// Each case only turns an effect on; none turns the others off. Cases 1 to 4 destroy the cloud
    /// layer, and any index outside 0 to 4 leaves everything as it is.
    /// </summary>
    private void SetLoFiFX ()
    {
        switch(VFXcycler.currentItem)
        {
            case 0:
                // none
                loFiFX.enabled = false;
                break;

            case 1:
                // lo fi boy
                loFiFX.enabled = true;
                loFiFX.Palette = LoFiPalette.Preset.RiscOS16;
                loFiFX.Amount = 0.5f;
                Destroy(cloudLayer);
                break;

            case 2:
                tvFX.enabled = true;
                Destroy(cloudLayer);
                break;

            case 3:
                pixelateFX.enabled = true;
                Destroy(cloudLayer);
                break;

            case 4:
                loFiFX.enabled = true;
                loFiFX.Palette = LoFiPalette.Preset.GameBoy;
                loFiFX.Amount = 0.6f;
                Destroy(cloudLayer);
                break;
            
        }
    }


    /// <summary>
    /// Hides the warning with the same three values Start uses when the save file exists.
    /// </summary>
    public void WarningOk ()
    {
        QPwarning.alpha = 0f;
        QPwarning.interactable = false;
        QPwarning.blocksRaycasts = false;
    }
}
