/*
 * Drives the AI of a player who holds the ball, once per update. It first checks whether the ball
 * is lost, a shot is in range, the player is under pressure or the ball has been held too long. If
 * none of these apply, it sweeps sphere casts around the player and steers toward the open
 * direction that ends nearest the opponent goal. OnEnter tells teammates to support and rolls how
 * long and how stubbornly this player keeps the ball, and OnUpdate's timed pass reads those rolls.
 * Several fallbacks use DashTowardsCentre to dash sideways instead of passing when the team
 * profile allows it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DribbleTowardsGoal : AIState
{
	/// <summary>
	/// Real-time stamp taken on entry; used by the hold-time pass check and by the one-second wait
	/// before a crowded sweep may trigger a dash.
	/// </summary>
	private float timeReceivedBall;
	private float hogTheBallTime = 4.0f;
	private float willingnessToHogTheBall = .5f;
	private float shotCD;
	
	/// <summary>
	/// Rays per sweep; with 10 the step is 36 degrees and the last ray lands back on the goal
	/// direction (10 × 36 = 360).
	/// </summary>
	private float numRays = 10f;
	private float distanceToLookForPlayers = 50f;
	private float distanceToLookForPitchEdge = 20f;
	private float distanceToPanicWithin = 2f;
	private float dangerZoneSize = 5f;

	public DribbleTowardsGoal(float shotCD = 0f)
	{
		this.shotCD = shotCD;
	}

	public override void OnEnter(ObjectAI ai)
	{
		if(ai.ReportStateChange)
			Debug.Log ("Entered DribbleTowardsGoal");
		ai.nextPositionUpdate = .2f * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);

		
		// Every other blocker and striker on the team gets a matching support state; players of
		// any other type are left alone.
		foreach (ObjectController p in ai.controller.theTeamManager.teams[ai.controller.ourTeam].players)
		{
			if (p != ai.controller)
			{
				if (p.ourPlayerType == PlayerType.Blocker)
					p.aiControl.SuggestState(new SupportStrikerAsDefender(false));
				else if (p.ourPlayerType == PlayerType.Striker)
					p.aiControl.SuggestState(new SupportStriker(false));
			}
		}

		timeReceivedBall = Time.realtimeSinceStartup;
		// Example: Teamplay 0.5 and a roll of 1.0 give 4 + 1.0 − 0.5 = 4.5 seconds before the
		// timed pass can fire.
		hogTheBallTime += UnityEngine.Random.Range(.5f, 1.5f) - 1.0f * ai.teamProfile.Teamplay;
		// Ranges from 0.5 + (1 − Teamplay) up to 1.5; OnUpdate passes only when a 0–1 roll beats
		// it, so any value of 1 or more means the timed pass never fires.
		willingnessToHogTheBall += 1.0f * (1.0f - UnityEngine.Random.Range(0f, ai.teamProfile.Teamplay));
	}
	
	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
			Debug.Log ("Left DribbleTowardsGoal");
	}

	public override void OnUpdate(ObjectAI ai)
	{
		if (ai.ReportStateChange)
			Debug.Log ("In Dribble");
		if (ai.controller.ballManager.ourBall == null)
		{
			ai.SwitchState(new ScrambleForBall(0f), false);
			return;
		}

		// Counts down in scaled time; a state built with the default 0 may shoot on its first
		// update.
		if (shotCD > 0f) shotCD -= Time.deltaTime;

		// Recomputed every update from the profile's Cool value, e.g. Cool 0.5 gives a panic
		// radius of 1 unit.
		distanceToPanicWithin = 2.0f * ai.teamProfile.Cool;

		if (shotCD <= 0f && Vector3.Distance(ai.controller.ourTransform.position, 
		                              ai.opponentGoal.ourTransform.position) 
		    < ai.teamProfile.GetAIValue("GoalShotDistance"))
		{
			ai.LogMessage("Shooting!");
			ai.SwitchState(new ShootAtGoal(false));
			return;
		}
		ai.LogMessage("Not shooting!");

		// Pressure test: when the clearness rating exceeds the opposing team's Intimidation value,
		// a TackleFear roll decides whether to get rid of the ball; within 25 units of our own
		// goal it is cleared long, elsewhere passed.
		if (ai.ClearnessRating > 
		    ai.controller.mother.teamManager.teams[ai.controller.enemyTeam].ourTeamProfile.GetAIValue("Intimidation")
		    && UnityEngine.Random.value < ai.teamProfile.TackleFear)
		{
			if (Vector3.Distance(ai.controller.ourTransform.position, 
			                     ai.ourGoal.ourTransform.position) < 25f)
			{
				ai.SwitchState(new LongClearBall());
			}
			else
				ai.SwitchState(new PassBall(ai, false));
			return;
		}

		if (Time.realtimeSinceStartup - timeReceivedBall > hogTheBallTime
		    && UnityEngine.Random.Range(0f, 1f) > willingnessToHogTheBall)
		{
			ai.LogMessage ("Boring!");
			ai.SwitchState(new PassBall(ai, false));
			return;
		}

		float angleStep = 360f / numRays;
		Vector3 dir = ai.opponentGoal.ourTransform.position - ai.controller.ourTransform.position;
		dir.Normalize();
		List<Vector3> viableDirs = new List<Vector3>();
		
		
		for (int i=0; i < numRays; i++)
		{
			// The rotation comes before the cast, so the first ray is already 36 degrees off the
			// goal line.
			dir = Quaternion.AngleAxis(angleStep, Vector3.up) * dir;
			dir.Normalize();
			
			
			int mask = (1 << 9); //just layer 9 pls
			bool add = true;
			RaycastHit hit;
			// A radius-5 sphere swept up to 50 units against layer 9; when nothing is struck the
			// hit's collider is null and the direction stays open.
			Physics.SphereCast(ai.controller.ourTransform.position, dangerZoneSize, dir, out hit, distanceToLookForPlayers, mask);
			
			// Only an opposing player blocks a direction; one closer than the panic radius forces
			// an immediate hurried pass and ends the update.
			if (hit.collider != null && hit.collider.gameObject != ai.controller.gameObject && hit.collider.gameObject.GetComponent<ObjectController>().ourTeam != ai.controller.ourTeam)
			{
				add = false;
				if(hit.distance < distanceToPanicWithin)
				{
					//panic! pass the ball
					ai.SwitchState(new PassBall(ai, true));
					return;
				}
			}
			
			// An unblocked direction is still dropped when the point 20 units along it lies off
			// the pitch.
			if (add == true && !PositionIsOnPitch(ai.controller.mother.pitchManager, ai.controller.ourTransform.position + dir * distanceToLookForPitchEdge))
			{
				//next 20m along that line is outside the pitch
				add = false;
			}				
			
			if (add == true)
			{
				viableDirs.Add(new Vector3(dir.x, dir.y, dir.z));
			}
		}
		
		// Every direction is blocked or off-pitch: dash sideways if possible, otherwise pass
		// hurriedly.
		if (viableDirs.Count == 0)
		{
			Debug.Log ("Danger zone!");
			if (ai.teamProfile.UsesDash && DashTowardsCentre(ai))
			{
				ai.nextPositionUpdate = .5f;
				return;
			}
			ai.SwitchState(new PassBall(ai, true));
			return;
		}
		
		float smallestGoalDistance = 100000f;
		Vector3 bestDir = viableDirs[0];
		
		// Scores each open direction by the distance from the point 15 units along it to the
		// opponent goal; on a tie the earlier ray is kept.
		foreach (Vector3 vd in viableDirs)
		{
			float dist = Vector3.Distance(vd * 15f + 
			                              ai.controller.ourTransform.position,
			                              ai.opponentGoal.ourTransform.position);
			if (dist < smallestGoalDistance)
			{				
				smallestGoalDistance = dist;
				bestDir = vd;
			}
		}

		// After one second with the ball, a crowded sweep also triggers a dash: the limit is 2 ×
		// 10 / 3 ≈ 6.67, so six or fewer open directions out of ten qualify.
		if (ai.teamProfile.UsesDash && Time.realtimeSinceStartup - timeReceivedBall > 1.0f)
		{
			float dashViableDirLimit = 2.0f*numRays/3.0f;
			if (viableDirs.Count <= dashViableDirLimit && DashTowardsCentre(ai))
			{
				ai.nextPositionUpdate = .5f;
				return;
			}
		}

		if (ai.controller.mother.teamManager.currentControlledPlayer != null &&
		    ai.controller.mother.teamManager.currentControlledPlayer.tackleController.chargingTackle &&
		    UnityEngine.Random.value < ai.teamProfile.GetAIValue("TackleFear"))
		{
			// Integer bounds make this 0–4, so each of the five reactions to a charging tackle has
			// a one-in-five chance; case 3 steps to a random offset of −10 to 9 on x and z.
			switch(UnityEngine.Random.Range(0, 5))
			{
				case 0: return;
				case 1: ai.SwitchState(new PassBall(ai, false)); break;
				case 2: ai.SwitchState(new LongClearBall());break;
				case 3: ai.desiredPosition = ai.controller.ourTransform.position + new 
					Vector3(UnityEngine.Random.Range(-10, 10), 
					        0f, UnityEngine.Random.Range(-10, 10));
						ai.nextPositionUpdate = .5f;break;
				case 4:	if (ai.teamProfile.UsesDash && DashTowardsCentre(ai))
						{
							ai.nextPositionUpdate = .5f;
						}
						else ai.SwitchState(new LongClearBall());
						break;
			}
			return;
		}
		
		// Jitters the heading by up to 5 degrees either way before setting the target 15 units
		// out.
		bestDir = (Quaternion.AngleAxis(UnityEngine.Random.Range(-5f, 5f),Vector3.up) * bestDir);

		ai.desiredPosition = ai.controller.ourTransform.position + bestDir * 15;
		// Example: a response multiplier of 1 schedules the next decision 0.5 seconds out.
		ai.nextPositionUpdate = .3f * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType) + .2f;
	}

	/// <summary>
	/// Dashes away from the player's side of the pitch: a player right of the centre's x dashes
	/// left, any other dashes right. Returns false without acting when no dash is available, so
	/// callers can fall back to a pass or clear.
	/// </summary>
	public bool DashTowardsCentre(ObjectAI ai)
	{
		if (ai.controller.objectDash.canDash)
		{
			ObjectDir dashDir = ObjectDir.Right;
			Vector3 p = ai.controller.ourTransform.position;
			if (p.x > ai.controller.mother.pitchManager.CentrePoint.position.x)
			{
				dashDir = ObjectDir.Left;
			}
			ai.controller.objectDash.Dash(dashDir);
			return true;
		}

		return false;
	}

	private bool LineOverlapsCircle(Vector3 lp1, Vector3 lp2, Vector3 circle, float radius)
	{
		Debug.Log ("Does the line between (" + lp1.x + "," + lp1.z+ ") and (" +lp2.x + "," + lp2.z +") intersect a circle of radius " + radius + " at centre (" + circle.x + "," + circle.z + ")?");
		//line parameters
		float m = (lp2.z - lp1.z)/(lp2.x - lp1.x);
		//assume b is 0 coz we use z
		float c = lp1.y - m * lp1.x; //b
		
		float a = m * m + 1;
		float b = 2 * (m * c - 2 * m * circle.z - 2 * circle.x);;
		float circleC = c * c - 2 * c * circle.z + circle.z * circle.z + circle.x * circle.x - radius * radius;
		

		Debug.Log ("" + ((b * b - 4 * a * circleC) > 0));
		return ((b * b - 4 * a * circleC) > 0);
	}
}
