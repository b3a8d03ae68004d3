/*
 * Shows the training menu only in training mode and animates a row of scrawl images filling in one
 * after another. On request it sets up two generated teams, the pitch and the weather before
 * handing over to the training manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using System;
using TMPro;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TrainingMenu : MonoBehaviour {

    public Mother mother;
    public TeamGenerator teamGenerator;
    public TeamProfile team0;
    public TeamProfile team1;

    public CanvasGroup theCanvasGroup;

    public TrainingManager trainingMgr;

    
    public List<Image> scrawlImages;
    

    // Use this for initialization
    void Start()
    {
        if (mother.GetGameMode() == GameMode.Training) {
            theCanvasGroup.alpha = 1;
            theCanvasGroup.interactable = true;
            theCanvasGroup.blocksRaycasts = true;
        }
        else {
            theCanvasGroup.alpha = 0;
            theCanvasGroup.interactable = false;
            theCanvasGroup.blocksRaycasts = false;

        }
        // The scrawl coroutine starts in every game mode, even when the menu is hidden.
        StartCoroutine("DoScrawl");
    }

    IEnumerator DoScrawl() {
        yield return new WaitForSeconds(5);
        for (int i = 0; i < scrawlImages.Count; i++) {
            // Setting a small nonzero fill is what starts the animation, because Update only grows
            // images whose fill is above 0; after a 5 second pause the images start 2 to 4 seconds
            // apart.
            scrawlImages[i].fillAmount = 0.01f;
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));
        }
    }

    // Update is called once per frame
    void Update()
    {
        foreach(Image image in scrawlImages) {
            if (image.fillAmount > 0) {
                // Each frame closes 5% of the remaining gap to full, so a fill of 0.01 becomes
                // about 0.06 after one frame.
                image.fillAmount = Mathf.Lerp(image.fillAmount, 1, 0.05f);
            }
        }
    }

    public void GoTraining() {
        TeamProfile generatedProfile = teamGenerator.GenerateByFloat(0);
        team0.GetValuesFrom(generatedProfile);
        generatedProfile = teamGenerator.GenerateByFloat(0);
        team1.GetValuesFrom(generatedProfile);

        mother.teamManager.teams[0].ourTeamProfile = new TeamProfile();
        mother.teamManager.teams[1].ourTeamProfile = new TeamProfile();
        mother.teamManager.teams[0].ourTeamProfile.GetValuesFrom(team0);
        // Colour and names are assigned after the copy, so they override whatever the copy put
        // there.
        mother.teamManager.teams[0].ourTeamProfile.teamColour = Color.red;
        mother.teamManager.teams[0].ourTeamProfile.TeamName = "Player One United";
        mother.teamManager.teams[0].ourTeamProfile.TinyTeamName = "P1U";

        mother.teamManager.teams[1].ourTeamProfile.GetValuesFrom(team1);
        mother.teamManager.teams[1].ourTeamProfile.teamColour = Color.blue;
        mother.teamManager.teams[1].ourTeamProfile.TinyTeamName = "CPU";
        mother.teamManager.teams[1].ourTeamProfile.TeamName = "AI United";


        mother.pitchManager.SetPitchValue(1);
        mother.weatherManager.SetWeatherTypeByNumber(0);



        theCanvasGroup.interactable = false;
        theCanvasGroup.alpha = 0;

        // The screen transition is started before the training manager takes over.
        mother.transitions.TransitionEnter();

        trainingMgr.GoTraining();
        
    }

    
}
