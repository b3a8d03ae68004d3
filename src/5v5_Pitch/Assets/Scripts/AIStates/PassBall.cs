using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Waits out a short delay, then kicks to an open teammate, or shoots at goal when none is
/// reachable.
/// </summary>
public class PassBall : AIState {

	bool urgent;

	//0.5f is a good delay with a degree of variance in response time.
	float delay;

	public float drift = 2f;

	public float maxPassDistance = 80f;

	public float minPassDistance = 4f;

	public PassBall(ObjectAI us, bool urgent = false){
		// StandingPassDelay is scaled by a random 0.85 to 1.15. For example, 0.5 gives 0.425 to
		// 0.575.
		delay = (Random.Range(0.85f,1.15f)) * us.teamProfile.GetAIValue("StandingPassDelay");
		us.nextPositionUpdate = delay;

		this.urgent = urgent;
	}

	override public void OnEnter(ObjectAI ai){
		if(ai.ReportStateChange){
			Debug.Log("Entered PassBall");
		}

		//effected by stats
		drift += 5 * (1f - Random.Range(0f,ai.teamProfile.Accuracy));

		if(ai.ScoreDifference() < 0){
			drift += -1 * ai.ScoreDifference() * (1f - Random.Range(0f,ai.teamProfile.Cool));
		}

		// These factors change this instance's own copy of the default 80, so each new PassBall
		// starts again from 80.
		maxPassDistance *= (ai.IsIntimidated())?0.6f:1.5f;
		maxPassDistance *= Maths.GetFloatAsBetween(ai.teamProfile.StandingPassDelay,0f,1f,0.4f,1.6f);
		maxPassDistance *= Maths.GetFloatAsBetween(ai.ClearnessRating,0f,1f,0.2f,1.2f);

		// The keeper steps to a random spot. Integer Random.Range excludes the max, so the step is
		// -3..2 sideways and 1..3 towards the opponent goal.
		if(ai.controller.ourPlayerType == PlayerType.GoalKeeper){
			Vector3 movePos = ai.controller.ourTransform.position;
			
			Vector3 runDir = new Vector3(Random.Range(-3,3),0f,Random.Range(1,4));

			runDir.z *= GoalDir(ai);

			movePos.x += runDir.x;
			movePos.z += runDir.z;

			ai.SetDesiredPosition(movePos,1f,1f);
		}
	}

	override public void OnExit(ObjectAI ai){
		if(ai.ReportStateChange){
			Debug.Log("Left PassBall");
		}
	}

	/// <summary>
	/// Returns -1 when the opponent goal lies below the pitch centre on z, else +1. Offsets
	/// multiplied by it point at that goal.
	/// </summary>
	private float GoalDir(ObjectAI ai){
		Vector3 goalPos = ai.opponentGoal.ourTransform.position;
		
		if(goalPos.z < ai.controller.mother.pitchManager.CentrePoint.position.z){
			return -1f;
		}

		return 1f;
	}
	
	override public void OnUpdate(ObjectAI ai){

		//first, wait a few milliseconds for delay
		if(delay >= 0){
			delay -= 0.1f;
			ai.desiredPosition = ai.controller.ourTransform.position + new Vector3(0f,0f,10f*GoalDir(ai));
			ai.nextPositionUpdate = Maths.GetFloatAsBetween(ai.teamProfile.GetAIValue("StandingPassDelay"),0.2f,0.8f,0.1f,0.4f);

			return;
		}

		// The ball was lost during the wait, so there is nothing to pass.
		if(ai.controller.ballManager.ourBall == null){
			ai.nextPositionUpdate = 1f*ai.teamProfile.GetAIValue("StandingPassDelay");

			ai.SwitchState(new ScrambleForBall(),true);
			return;
		}

		List<ObjectController> validTeammates = new List<ObjectController>();

		foreach(ObjectController c in ai.controller.theTeamManager.teams[ai.controller.ourTeam].players){
			if(c != ai.controller){
				Vector3 passDir = c.ourTransform.position - ai.controller.ourTransform.position;

				//we're too far or too close
				if(passDir.magnitude > maxPassDistance){
					continue;
				}
				if(Vector3.Distance(c.ourTransform.position,ai.controller.ourTransform.position) < minPassDistance){
					continue;
				}

				RaycastHit passHit;
				int notIgnoreRaycast = 512;
				// The cast is a sphere of radius 4. A teammate counts only when the first collider
				// hit is that teammate, so any body in the lane blocks the pass.
				Physics.SphereCast(ai.controller.ourTransform.position,4f,
				                   c.ourTransform.position - ai.controller.ourTransform.position,
				                   out passHit, maxPassDistance, notIgnoreRaycast);

				if(passHit.collider != null && passHit.collider.gameObject == c.gameObject){
					validTeammates.Add(c);
				}
			}
		}

		//no teammates open. we're clear, count the shot at the goal
		if(validTeammates.Count == 0){
			ai.SwitchState(new ShootAtGoal(true),true); //true means no switch back to dribble
			float passDelay = ai.teamProfile.GetAIValue("StandingPassDelay");
			ai.SetDesiredPosition(ai.controller.ourTransform.position,passDelay,passDelay*1.5f);
			ai.nextPositionUpdate = passDelay;
			return;
		}

		if(validTeammates.Count > 0){ //shot is possible
			
			//we're going to kick it to a position, and then the player moves to that position
			//we get a better tactical awareness when we pass to where the player's going, instead of where they are.
			//this also reduces the amount of open shots in front of GKs.

			bool goalNorth = false;

			if(ai.opponentGoal.ourTransform.position.z < ai.controller.mother.pitchManager.CentrePoint.position.z){
				goalNorth = true;
			}

			// This random pick stands only if no candidate has a clearness above 0.
			ObjectController passTo = validTeammates[Random.Range(0,validTeammates.Count)];

			ObjectController mostOpen = null;
			float bestClearnessRating = 0f;

			// Both branches share bestClearnessRating. A forward teammate that beats the best
			// clears mostOpen, so the final target is the single clearest candidate, forward or
			// not.
			foreach(ObjectController teamMate in validTeammates){
				if((goalNorth && teamMate.ourTransform.position.z > ai.controller.ourTransform.position.z)
				   || (!goalNorth && teamMate.ourTransform.position.z < ai.controller.ourTransform.position.z)){
					
					if(teamMate.aiControl.ClearnessRating > bestClearnessRating){
						bestClearnessRating = teamMate.aiControl.ClearnessRating;
						passTo = teamMate;
						mostOpen = null;
					}
				}

				if((goalNorth && teamMate.ourTransform.position.z <= ai.controller.ourTransform.position.z)
				   || (!goalNorth && teamMate.ourTransform.position.z >= ai.controller.ourTransform.position.z)){

					if(teamMate.aiControl.ClearnessRating > bestClearnessRating){
						bestClearnessRating = teamMate.aiControl.ClearnessRating;
						mostOpen = teamMate;
					}
				}
			}

			//by all means priotitize passing the ball up the field,
			//unless there's some guy closeby

			if(mostOpen == null){
				passTo = passTo; //use the passTo value
			} else {
				passTo = mostOpen;
			}

			//we are not defending & are teaming up
			Vector3 hypotheticalPosition = passTo.ourTransform.position;


			// The aim error is (1 - Accuracy) * 3..6. For example, Accuracy 0.8 gives 0.6 to 1.2
			// units, which grows when this player is less clear than the enemy Intimidation or its
			// own TackleFear.
			if(ai.teamProfile.Accuracy != 1f){
				float variance = (1f - ai.teamProfile.Accuracy)*Random.Range(3f,6f);
				
				if(ai.ClearnessRating < ai.controller.mother.teamManager.teams[ai.controller.enemyTeam].ourTeamProfile.GetAIValue("Intimidation")){
					variance *= Random.Range(1.8f,2.5f);
				}
				
				if(ai.ClearnessRating < ai.teamProfile.TackleFear){
					variance *= Random.Range(1.2f,1.6f);
				}
				
				hypotheticalPosition.x += Random.Range(-variance,variance);
				hypotheticalPosition.z += Random.Range(-variance,variance);
			}

			ai.controller.SetObjectState(ObjectState.Running);

			Vector2 moveDir = ai.controller.aiControl.GetMoveVector(ai.controller.mother.ball.ourTransform.position,hypotheticalPosition);
			ai.controller.ballManager.DoKick(moveDir,ai.controller.ballManager.maxKickStrength*1.6f,0f,true,false); //kick the ball
			ai.controller.mother.teamManager.teams[ai.controller.ourTeam].Passes++; //pass stat

			// Passes longer than 40 units also count as big kicks.
			if(Vector3.Distance(ai.controller.ourTransform.position,passTo.ourTransform.position) > 40f){
				ai.controller.mother.teamManager.teams[ai.controller.ourTeam].BigKicks++;
			}

			float passDelay = ai.teamProfile.GetAIValue("StandingPassDelay");
			passTo.aiControl.SetDesiredPosition(passTo.ourTransform.position, passDelay,passDelay*Random.Range(1.4f,1.8f));

			// The receiver holds its current spot rather than chasing the ball.
			passTo.aiControl.SuggestState(new ReceiveBall(passTo.ourTransform.position),true); //set on ball

			//let's make sure we're going after it so that we don't run in place for 10 seconds if the receiver messes up.
			foreach(ObjectController enemy in ai.controller.theTeamManager.teams[ai.controller.enemyTeam].players){
				enemy.aiControl.SuggestState(new ScrambleForBall(enemy.aiControl.teamProfile.GetAIValue("BallInterceptionDelay")),true);
			}

			if(!ai.controller.mother.ball.GetIsOwned()){ //if the ball is loose (the pass was cut off or something), scramble for it.
				passDelay = ai.teamProfile.GetAIValue("StandingPassDelay");
				passTo.aiControl.SetDesiredPosition(passTo.ourTransform.position, passDelay,passDelay*Random.Range(1.4f,1.8f));
				passTo.aiControl.nextPositionUpdate = passDelay;

				ai.SwitchState(new ScrambleForBall(),false);
			}
			
		}
	}
}
