/*
 * Decides a shot for the ball carrier. Sphere casts sample the opponent goal mouth, and if any
 * reach the goal, one open point is picked at random and kicked at full strength before teammates
 * are set to watch. Otherwise a Teamplay roll leads to a pass or a dribble, and failing that, an
 * Aggression roll leads to a dribble or a blind shot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShootAtGoal : AIState {

	bool urgent;
	float drift = 0.5f;

	public ShootAtGoal(bool urgent = false){
		this.urgent = urgent;
	}
	
	override public void OnEnter(ObjectAI ai){
		if(ai.ReportStateChange){
			Debug.Log("Entered ShootAtGoal");
		}

		//effected by stats:
		drift += 20f * (1f - Random.Range(0f,ai.teamProfile.Accuracy));

		if(ai.ScoreDifference() < 0){
			drift += -1 * ai.ScoreDifference() * (1f - Random.Range(0f,ai.teamProfile.Cool));
		}
	}
	
	override public void OnExit(ObjectAI ai){
		if(ai.ReportStateChange){
			Debug.Log("Left ShootAtGoal");
		}
	}

	override public void OnUpdate(ObjectAI ai){

		RaycastHit hit;

		int notIgnoreRaycast = 512 | (1 << 13);

		Vector3 goalPosition = ai.opponentGoal.ourTransform.position;
		float goalWidth = ai.opponentGoal.GoalWidthActual;

		Vector3 leftPoint = goalPosition;
		// Both ends are inset 5 units from the posts, so a 30-wide goal at x 0 is scanned from -10
		// to 10.
		leftPoint.x -= (goalWidth/2f);

		leftPoint.x += 5f;

		Vector3 rightPoint = goalPosition;
		rightPoint.x += (goalWidth/2f);

		rightPoint.x -= 5f;

		bool shotPossible = false;
		Vector3 target = leftPoint;

		List<Vector3> possibleShots = new List<Vector3>();
		// The sample count is 10, scaled from 0.5 to 1.5 by our Aggression and from 1 down to 0.5
		// by the enemy's Intimidation, so Aggression 1 and Intimidation 0 give 15. The step
		// divides the full goal width, so in that example the step is 2 and only 10 casts fit the
		// inset span.
		int numberOfShotsAttempts = (int)(10f * Maths.GetFloatAsBetween(ai.teamProfile.Aggression,0f,1f,0.5f,1.5f)
		                                  * Maths.GetFloatAsBetween(ai.controller.mother.teamManager.teams[ai.controller.enemyTeam].ourTeamProfile.GetAIValue("Intimidation"),0f,1f,1f,0.5f));
		for(float i = leftPoint.x; i < rightPoint.x; i += (goalWidth/numberOfShotsAttempts)){
			target.x = i;
			Vector3 raycastDir = target - ai.controller.ourTransform.position;
			Physics.SphereCast(ai.controller.ourTransform.position,3f,raycastDir,out hit,raycastDir.magnitude,notIgnoreRaycast);
			// A sample counts only when the first collider hit by the radius-3 cast passes
			// IsTheirGoal.
			if(hit.collider != null && IsTheirGoal(hit.collider.gameObject,ai)){
				shotPossible = true;
				possibleShots.Add(target);
			}
		}

		if(shotPossible){

			//choose one of the open shots at random
			Vector3 bestShot = possibleShots[Random.Range(0,possibleShots.Count)];
			Debug.DrawLine(ai.controller.ourTransform.position,bestShot,Color.white,10f);
			
			Vector3 moveDir = bestShot - ai.controller.ourTransform.position;
			float kickStrength = ai.controller.ballManager.maxKickStrength;
			ai.controller.ballManager.DoKick(new Vector2(moveDir.x,moveDir.z),kickStrength,kickStrength/3f,true,true);
			ai.controller.mother.teamManager.teams[ai.controller.ourTeam].BigKicks++;
			ObserveAll(ai);

		} else {

			if(Random.Range(0f,1f) < ai.teamProfile.Teamplay){ //selfless - better teamplay only
				//No shot possible - pass
				if(urgent){
					//Don't switch back to dribbling - pass instead
					Debug.Log("Couldn't find a shot, but since it was urgent, I'm passing the ball.");
					ai.SwitchState(new PassBall(ai,true),true);
					ai.nextPositionUpdate = ai.teamProfile.GetAIValue("StandingPassDelay");
				} else {
					Debug.Log("Couldn't shoot, returning to dribble with a cooldown");
					ai.SwitchState(new DribbleTowardsGoal(1f),false);
				}
			} else {
				// This branch is reached with probability 1 - Teamplay. A roll above Aggression
				// dribbles instead, so the blind shot happens with probability Aggression.
				if(Random.value > ai.teamProfile.Aggression){
					ai.SwitchState(new DribbleTowardsGoal(0.5f),false);
					return;
				}
				//aggressive - worse teamplay
				//Take a shot anyway
				Vector3 shotTarget = leftPoint;
				shotTarget.x += Random.Range(0f,(rightPoint.x-leftPoint.x));
				Debug.Log("Taking the shot anyway, shooting at " + shotTarget.x + "," + shotTarget.z);
				Vector3 moveDirection = shotTarget - ai.controller.ourTransform.position;
				float kickStrength = ai.controller.ballManager.maxKickStrength;
				ai.controller.ballManager.DoKick(new Vector2(moveDirection.x,moveDirection.z),kickStrength,kickStrength/3f,false,true);
				ObserveAll(ai);
			}
		}
		
		// Every path except the early return reaches this switch, including the paths that already
		// switched state above.
		ai.SwitchState(new DribbleTowardsGoal(0.5f),false);

	}
	
	/// <summary>
	/// Suggests ObserveShot(false) to every other teammate, then switches this player to
	/// ObserveShot(true).
	/// </summary>
	public void ObserveAll(ObjectAI ai){
		foreach(ObjectController c in ai.controller.theTeamManager.teams[ai.controller.ourTeam].players){
			if(c != ai.controller){
				c.aiControl.SuggestState(new ObserveShot(false),true);
			}
		}
		
		ai.SwitchState(new ObserveShot(true),true);
	}
}
