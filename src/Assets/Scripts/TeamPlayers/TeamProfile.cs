/*
 * Holds one team's league record and its AI tuning settings, most of them edited as 0–1 sliders.
 * GetAIValue turns a setting into a gameplay value by passing it to Maths.GetFloatAsBetween with
 * an input range of 0–1 and a per-setting output pair. Several of those pairs run from high to
 * low, so a higher slider can give a smaller result. Enhance raises many settings at once, and
 * GetValuesFrom copies the tuning from another profile. The tackle code reads GoalieIneptitude
 * through GetAIValue but compares TackleFear and TacklePossessionSkill raw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TeamProfile : MonoBehaviour
{
	public int TeamID;
	public int currentPosInLeague;
	public int prevPosInLeague;
	public int Won;
	public int Lost;
	public int Drawn;
	public bool isPlayerTeam;
	public string TinyTeamName;
	/// <summary>
	/// Copied by reference in GetValuesFrom, so both profiles then share one list.
	/// </summary>
	public List<Vector3> PlayerPosOffsets;
	public List<string> AllPlayerNames;
	public bool nominatedGoalie;

	public string TeamName = "City";
	public string LastMatchWinState = "Drew";

	[Range(0, 1), Tooltip("How aggressive should this team be? Affects tackling, how much players try to close you out.")]
	public float Aggression = 0.5f;

	[Range(0, 1), Tooltip("How much does this team co-ordinate? Affects how likely they are to pass, mostly.")]
	public float Teamplay = 0.5f;

	[Range(0, 1), Tooltip("How accurate is this team? Affects how likely shots and passes are to land.")]
	public float Accuracy = 0.5f;

	[Range(0, 1), Tooltip("How does this team use the map? Affects how spread the team is when attacking.")]
	public float Spread = 0.5f;

	[Range(0, 1), Tooltip("How well does this team keep their cool? Affects how likely a team is to play worse when behind.")]
	public float Cool = 0.5f;

	[Range(0, 1), Tooltip("How likely are we to pass the ball when an opponent is near? Higher value is SAFER PLAY.")]
	public float TackleFear = 0.5f;

	[Range(0, 1), Tooltip("What do we consider a dangerous amount of Crowding? Lower value is SAFER PLAY.")]
	public float Intimidation = 50f;

	[Range(0, 1), Tooltip("How close do we need to be to shoot for goal.")]
	public float GoalShotDistance = 50f;

	[Range(0, 1), Tooltip("This massively affects how good the STRIKER is. Lower time means faster response.")]
	public float StrikerResponse = 0.5f;

	[Range(0, 1), Tooltip("This massively affects how good the DEFENDER is. Lower time means faster response.")]
	public float BlockerResponse = 0.5f;

	[Range(0, 1), Tooltip("This massively affects how good the GOALIE is. Lower time means faster response.")]
	public float GoalieResponse = 0.5f;

	[Range(0, 1), Tooltip("Goalie's willingness to leave the line.")]
	public float GoalieRetrieveDist = 30f;

	[Range(0, 1), Tooltip("Goalie speed multiplier.")]
	public float GoalieSpeedMultiplier = 1f;

	[Tooltip("How delayed are players responses to a pass or a clearance by the enemy team?"), Range(0, 1)]
	public float BallInterceptionDelay = 1f;

	[Tooltip("A base amount added to marking players to make them less responsive"), Range(0, 1)]
	public float BaseMarkResponsiveness = 1f;

	[Range(0, 1), Tooltip("Goalie's booster to his ball-finding")]
	public float GoalieBallFinderSkill = 1f;

	[Range(0, 1), Tooltip("Goalie's possibility of letting the ball slip through his BallFinder")]
	public float GoalieIneptitude = 0.6f;

	[Tooltip("Time to think before passing the ball"), Range(0, 1)]
	public float StandingPassDelay = 1f;

	[Tooltip("Aftertouch brilliance"), Range(0, 1)]
	public float Aftertouch = 20f;

	[Range(0, 1), Tooltip("KickStrength")]
	public float KickStrength = 0.5f;

	[Tooltip("Basic Speed multiplier."), Range(0, 1)]
	public float Speed = 0.8f;

	[Tooltip("TacklePossessionSkill"), Range(0, 1)]
	public float TacklePossessionSkill = 0.5f;

	[Tooltip("TacklePossessionEvade"), Range(0, 1)]
	public float TacklePossessionEvade = 0.5f;

	public bool UsesDash = true;

	public bool UsesAftertouch = true;

	public bool UseCoolness = true;

	public Color teamColour = Color.white;

	void Start()
	{
	}

	void Update()
	{

	}

	/// <summary>
	/// Returns the raw slider for strikers and blockers, not the mapped value. Any other player
	/// type, goalies included, gets 1.
	/// </summary>
	public float ResponseMultiplier(PlayerType p)
	{
		if (p == PlayerType.Striker)
		{
			return StrikerResponse;
		}

		if (p == PlayerType.Blocker)
		{
			return BlockerResponse;
		}

		return 1f;
	}

	/// <summary>
	/// Adds the amount to each setting listed below, capping each at 1. For example, Accuracy 0.9
	/// enhanced by 0.2 becomes 1. There is no lower bound, so a negative amount can push values
	/// below 0. TackleFear, Intimidation, GoalShotDistance, GoalieRetrieveDist,
	/// BallInterceptionDelay, BaseMarkResponsiveness, Aftertouch, KickStrength, Speed and both
	/// tackle-possession settings are left unchanged.
	/// </summary>
	public void Enhance(float amount)
	{
		Aggression += amount;
		if (Aggression > 1)
		{
			Aggression = 1;
		}

		Teamplay += amount;
		if (Teamplay > 1)
		{
			Teamplay = 1;
		}
		
		Accuracy += amount;
		if (Accuracy > 1)
		{
			Accuracy = 1;
		}

		Spread += amount;
		if (Spread > 1)
		{
			Spread = 1;
		}

		Cool += amount;
		if (Cool > 1)
		{
			Cool = 1;
		}
		
		StrikerResponse += amount;
		if (StrikerResponse > 1f)
		{
			StrikerResponse = 1f;
		}
		
		BlockerResponse += amount;
		if (BlockerResponse > 1f)
		{
			BlockerResponse = 1f;
		}
		
		GoalieResponse += amount;
		if (GoalieResponse > 1f)
		{
			GoalieResponse = 1f;
		}
		
		GoalieSpeedMultiplier += amount;
		if (GoalieSpeedMultiplier > 1f)
		{
			GoalieSpeedMultiplier = 1f;
		}
		
		GoalieIneptitude += amount;
		if (GoalieIneptitude > 1f)
		{
			GoalieIneptitude = 1f;
		}
		
		GoalieBallFinderSkill += amount;
		if (GoalieBallFinderSkill > 1f)
		{
			GoalieBallFinderSkill = 1f;
		}
		
		StandingPassDelay += amount;
		if (StandingPassDelay > 1f)
		{
			StandingPassDelay = 1f;
		}
	}
	
	/// <summary>
	/// Copies the tuning settings plus UsesDash and UsesAftertouch. The league record, names,
	/// TeamID, isPlayerTeam, nominatedGoalie, teamColour and UseCoolness stay as they were.
	/// </summary>
	public void GetValuesFrom(TeamProfile t)
	{
		Aggression = t.Aggression;
		Teamplay = t.Teamplay;
		Accuracy = t.Accuracy;
		Spread = t.Spread;
		Cool = t.Cool;
		TackleFear = t.TackleFear;
		Intimidation = t.Intimidation;
		GoalShotDistance = t.GoalShotDistance;
		StrikerResponse = t.StrikerResponse;
		BlockerResponse = t.BlockerResponse;
		GoalieResponse = t.GoalieResponse;
		GoalieRetrieveDist = t.GoalieRetrieveDist;
		GoalieSpeedMultiplier = t.GoalieSpeedMultiplier;
		GoalieIneptitude = t.GoalieIneptitude;
		BallInterceptionDelay = t.BallInterceptionDelay;
		BaseMarkResponsiveness = t.BaseMarkResponsiveness;
		GoalieBallFinderSkill = t.GoalieBallFinderSkill;
		StandingPassDelay = t.StandingPassDelay;
		Aftertouch = t.Aftertouch;
		KickStrength = t.KickStrength;
		Speed = t.Speed;
		TacklePossessionSkill = t.TacklePossessionSkill;
		TacklePossessionEvade = t.TacklePossessionEvade;

		PlayerPosOffsets = t.PlayerPosOffsets;
		UsesDash = t.UsesDash;
		UsesAftertouch = t.UsesAftertouch;
	}

	/// <summary>
	/// Looks a setting up by its exact field name. A null name and any unmatched name both return
	/// 0, so a misspelt key yields 0 without error.
	/// </summary>
	public float GetAIValue(string name)
	{
		if (name == null)
		{
			return 0;
		}
		
		switch (name)
		{
			case "Aggression":
				return Maths.GetFloatAsBetween(Aggression, 0f, 1f, 0f, 1f);
			case "Teamplay":
				return Maths.GetFloatAsBetween(Teamplay, 0f, 1f, 0f, 1f);
			case "Accuracy":
				return Maths.GetFloatAsBetween(Accuracy, 0f, 1f, 0f, 1f);
			case "Cool":
				return Maths.GetFloatAsBetween(Cool, 0f, 1f, 0f, 1f);
			case "Spread":
				return Maths.GetFloatAsBetween(Spread, 0f, 1f, 0f, 1f);
			case "TackleFear":
				return Maths.GetFloatAsBetween(TackleFear, 0f, 1f, 0f, 1f);
			case "Intimidation":
				return Maths.GetFloatAsBetween(Intimidation, 0f, 1f, 0f, 1f);
			case "GoalShotDistance":
				// The output pair here is 10 and 50, so the result is a distance rather than a 0–1
				// fraction.
				return Maths.GetFloatAsBetween(GoalShotDistance, 0f, 1f, 10f, 50f);
			
			case "StrikerResponse":
				// Response outputs run from 3 (or 3.5 for the goalie) down to 0.1, so a higher
				// slider gives a smaller response value.
				return Maths.GetFloatAsBetween(StrikerResponse, 0f, 1f, 3f, 0.1f);
			case "BlockerResponse":
				return Maths.GetFloatAsBetween(BlockerResponse, 0f, 1f, 3f, 0.1f);
			case "GoalieResponse":
				return Maths.GetFloatAsBetween(GoalieResponse, 0f, 1f, 3.5f, 0.1f);
			case "GoalieRetrieveDist":
				return Maths.GetFloatAsBetween(GoalieRetrieveDist, 0f, 1f, 5f, 40f);
			case "GoalieSpeedMultiplier":
				return Maths.GetFloatAsBetween(GoalieSpeedMultiplier, 0f, 1f, 0.8f, 1.8f);
			case "GoalieIneptitude":
				// This runs from 0.6 down to 0. The tackle code compares it against Random.value,
				// so the slider setting directly changes how often a goalie can be stripped.
				return Maths.GetFloatAsBetween(GoalieIneptitude, 0f, 1f, 0.6f, 0f);
			
			case "BallInterceptionDelay":
				return Maths.GetFloatAsBetween(BallInterceptionDelay, 0f, 1f, 0.5f, 0f);
			case "BaseMarkResponsiveness":
				return Maths.GetFloatAsBetween(BaseMarkResponsiveness, 0f, 1f, 3f, 0f);
			case "GoalieBallFinderSkill":
				return Maths.GetFloatAsBetween(GoalieBallFinderSkill, 0f, 1f, 0.5f, 3.2f);
			case "StandingPassDelay":
				// The delay runs from 0.8 down to 0.2 as the slider rises.
				return Maths.GetFloatAsBetween(StandingPassDelay, 0f, 1f, 0.8f, 0.2f);
			
			case "TacklePossessionSkill":
				return Maths.GetFloatAsBetween(TacklePossessionSkill, 0f, 1f, 0f, 1f);
			case "TacklePossessionEvade":
				return Maths.GetFloatAsBetween(TacklePossessionEvade, 0f, 1f, 0f, 1f);
			
			case "Aftertouch":
				return Maths.GetFloatAsBetween(Aftertouch, 0f, 1f, 2f, 6f);
			case "KickStrength":
				return Maths.GetFloatAsBetween(KickStrength, 0f, 1f, 0.45f, 1.8f);
			case "Speed":
				return Maths.GetFloatAsBetween(Speed, 0f, 1f, 0.55f, 1f);
			default:
				return 0;
		}
	}
}
