/*
 * Runs a goalkeeper's goal kick. The constructor picks a spot to kick from, and OnUpdate polls
 * every 0.2 seconds until the keeper is within 1 unit of it. The keeper then kicks once to the
 * clearest teammate and hands back to GoalieState. stickyState is held from entry to exit, and
 * losing the ball at any point also returns to GoalieState.
 */
using UnityEngine;

public class GoalKick : AIState {

	bool inPosition = false;
	bool takenShot = false;
	float angleDrift = 10f;

	public GoalKick(ObjectAI ai){
		//too crowded? set ball to penalty spot position

		bool crowded = false;
		int overlappingPlayers = 0;

		foreach(Collider zc in ai.ourGoal.ourPitchZone.ourSensor.collidersInTrigger){
			if(zc.gameObject.layer == LayerMask.NameToLayer("Player")){
				overlappingPlayers++;
			}
		}

		// More than three colliders on the Player layer inside our goal's pitch-zone sensor count
		// as crowded, which moves the kick to the penalty spot.
		if(overlappingPlayers > 3){
			crowded = true;
		}

		if(crowded){
			ai.desiredPosition = ai.ourGoal.transform.parent.Find("GoalPosts/PenaltySpot").position;
		} else {
			float nearOffset = 4f;
			float farOffset = 6f;
			//do it standard
			Vector3 goalPos = ai.ourGoal.ourTransform.position;
			// The offsets point away from our goal: with the goal at z 50 and the keeper at z 45
			// they become -4 and -6, so the spot lands between z 39 and 41, up to 3 units
			// sideways.
			if(goalPos.z > ai.controller.ourTransform.position.z){
				nearOffset *= -1;
				farOffset *= -1;
			}

			ai.desiredPosition = ai.controller.ourTransform.position + new Vector3(Random.Range(-3f,3f),0f,Random.Range(nearOffset,farOffset));
		}
	}

	override public void OnEnter(ObjectAI ai){
		if(ai.ReportStateChange){
			Debug.Log("Entered GoalKick");
		}

		ai.stickyState = true;
	}
	
	override public void OnExit(ObjectAI ai){
		if(ai.ReportStateChange){
			Debug.Log("Left GoalKick");
		}
	
		ai.stickyState = false;
	}

	override public void OnUpdate(ObjectAI ai){
		if(ai.controller.ballManager.ourBall == null){
			ai.SwitchState(new GoalieState(),true);
			ai.nextPositionUpdate = 0.1f;
			return;
		}

		if(!inPosition){
			if(Vector3.Distance(ai.desiredPosition,ai.controller.ourTransform.position) < 1f){
				inPosition = true;
			}

			ai.nextPositionUpdate = 0.2f;
			return;
		}

		if(!takenShot){
			Vector3 bestShot = ai.opponentGoal.ourTransform.position;
			// This starts as the first listed player and is replaced only by a downfield teammate
			// at least 10 units away with a strictly higher ClearnessRating.
			ObjectController bestPlayer = ai.controller.mother.teamManager.teams[ai.controller.ourTeam].players[0];

			foreach(ObjectController teamMate in ai.controller.mother.teamManager.teams[ai.controller.ourTeam].players){
				if(Vector3.Distance(teamMate.ourTransform.position,ai.controller.ourTransform.position) < 10f){
					//too close - stupid keeper to give it back.
					continue; //skip this player
				}

				//only consider players further up the field than us
				if(isDownfield(ai,teamMate)){
					if(teamMate.aiControl.ClearnessRating > bestPlayer.aiControl.ClearnessRating){
						bestPlayer = teamMate;
					}
				}
			}

			bestShot = bestPlayer.ourTransform.position;

			Vector3 shotDirection = bestShot - ai.controller.ourTransform.position;
			shotDirection.Normalize();

			// The force equals the distance to the receiver, capped at maxKickStrength, and half
			// of it is passed as the third kick argument.
			float kickForce = Vector3.Distance(ai.controller.ourTransform.position,bestPlayer.ourTransform.position);
			if(kickForce > ai.controller.ballManager.maxKickStrength){
				kickForce = ai.controller.ballManager.maxKickStrength;
			}

			ai.controller.SetObjectState(ObjectState.Running);
			ai.controller.ballManager.DoKick(new Vector2(shotDirection.x,shotDirection.z),kickForce,kickForce/2f,true,true);
			ai.SwitchState(new GoalieState(),true);
			ai.nextPositionUpdate = 0.5f;
			return;
		}

		ai.nextPositionUpdate = 0.2f;
	}

	/// <summary>
	/// Returns false when the other player lies on the same z side of us as our own goal, so equal
	/// z counts as downfield.
	/// </summary>
	private bool isDownfield(ObjectAI ai, ObjectController c){
		Vector3 myPos = ai.controller.ourTransform.position;
		Vector3 goalPos = ai.controller.ourGoal.ourTransform.position;
		Vector3 otherPos = c.ourTransform.position;

		if(goalPos.z > myPos.z && otherPos.z > myPos.z){
			return false;
		}

		if(goalPos.z < myPos.z && otherPos.z < myPos.z){
			return false;
		}

		return true;
	}
}
