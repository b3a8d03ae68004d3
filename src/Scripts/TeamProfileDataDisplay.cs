/*
 * Shows one team profile as a name plus one slider per team attribute, each slider holding a score
 * combined from several profile fields. Start spawns the sliders once and may tint the background
 * for one skin mode. Update then rewrites the name and every slider value each frame for whatever
 * profile is in currentTeamProfile. DrillDownInfo reads that same profile through each slider's
 * ourTeamProfileDisplay to list the underlying fields.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TeamProfileDataDisplay : MonoBehaviour {



    public TeamProfile currentTeamProfile;

    public TextMeshProUGUI teamName;

    public AttributeSlider sliderPrefab;
    public List<AttributeSlider> sliders;
    public Transform Holder;

    public Mother mother;

    public DrillDownInfo drillDownInfo;

    public CanvasGroup ourCanvasGroup;
    public Image ourBg;
    public Color bgColDB;
	// Use this for initialization
	void Start () {
        // One slider is made per enum value, in ascending order of underlying value, so adding an
        // enum member adds a slider; members without a case in SetAttributeSliders are never given
        // a value there.
        List<KMTeamAttribute> attributes = Enum.GetValues(typeof(KMTeamAttribute)).Cast<KMTeamAttribute>().ToList();
        for (int i = 0; i < attributes.Count; i++) {
            AttributeSlider tempSlider = Instantiate(sliderPrefab, transform.position,Quaternion.identity);
            // Parenting after instantiation puts the slider under Holder, and its local rotation
            // is zeroed so it lines up with the holder.
            tempSlider.transform.SetParent(Holder);
            tempSlider.transform.localRotation = Quaternion.Euler(Vector3.zero);
            tempSlider.Setup(attributes[i], this, mother);
            sliders.Add(tempSlider);
        }

        if (mother.skinMgr.ourSkinMode == SkinMode.DeathBall) {
            
        ourBg.color = bgColDB;
        }
    }
	
	// Update is called once per frame
	void Update () {
        // Until a profile is assigned nothing is redrawn, so the sliders keep whatever value they
        // last had.
        if (currentTeamProfile == null) {
            return;
        }
        teamName.text = "> " +currentTeamProfile.TeamName.ToUpper();
        SetAttributeSliders();
    }

    void SetAttributeSliders() {
        foreach(AttributeSlider s in sliders) {
            float value = 0;
            switch (s.ourAttribute) {
                case KMTeamAttribute.TeamSkill:
                    value = currentTeamProfile.Aggression;
                    value += currentTeamProfile.Teamplay;
                    value += currentTeamProfile.Spread;
                    value += currentTeamProfile.StrikerResponse;
                    value += currentTeamProfile.BlockerResponse;
                    value += currentTeamProfile.Cool;
                    // Each sum is mapped from 0..N to 0..1, where N is the number of summed
                    // fields; six fields at 0.5 each sum to 3.0, the middle of 0..6.
                    value = Maths.GetFloatAsBetween(value, 0, 6, 0, 1);
                    s.SetValueTo(value);
                    break;
                case KMTeamAttribute.Stamina:
                    // Stamina uses Speed alone and passes it to the slider without any remapping.
                    value = currentTeamProfile.Speed;
                    s.SetValueTo(value);

                    break;
                case KMTeamAttribute.BallSkills:
                    value = currentTeamProfile.KickStrength;
                    value += currentTeamProfile.Aftertouch;
                    value += currentTeamProfile.Accuracy;
                    value = Maths.GetFloatAsBetween(value, 0, 3, 0, 1);
                    s.SetValueTo(value);

                    break;
                case KMTeamAttribute.TackleSkill:
                    value = currentTeamProfile.TacklePossessionSkill;
                    value += currentTeamProfile.TacklePossessionEvade;
                    value += currentTeamProfile.BaseMarkResponsiveness;
                    value += currentTeamProfile.TackleFear;
                    value += currentTeamProfile.Intimidation;
                    value = Maths.GetFloatAsBetween(value, 0, 5, 0, 1);
                    s.SetValueTo(value);

                    break;
                case KMTeamAttribute.GoldkeeperSkill:
                    value = currentTeamProfile.GoalieRetrieveDist;
                    value += currentTeamProfile.GoalieResponse;
                    value += currentTeamProfile.GoalieSpeedMultiplier;
                    value += currentTeamProfile.GoalieBallFinderSkill;
                    value += currentTeamProfile.GoalieIneptitude;
                    value = Maths.GetFloatAsBetween(value, 0, 5, 0, 1);
                    s.SetValueTo(value);

                    break;
                default:
                    break;
            }
        }
    }
}
