using UnityEngine;

public class SupportStriker : AIState {

	//used to see if the ball is off a wall or other spawned circumstance
	bool hypothetical = false;
	bool movingDown = false;
	float lastMarkResponse = 0f;

	float minBehind = 15f;
	//15 distance minimum we choose behind the player to run from
	float maxAhead = 40f;

	float maxLateralChange = 40f;

	//this is how close we have to be to ball in order to mark off the player
	float minDistanceToBall = 30f;

	//this is how close we have to be to the goal in order to shoot rather than pass
	float goodShotDistance = 45f;

	//the maximum distance we can cross to
	float maxPassDistance = 35f;

	//we have to wait to mark off
	float markResponseCooldown = 2f;

	public SupportStriker(bool hyp = false){
		hypothetical = hyp;
	}

	/// <summary>
	/// This overload leaves hypothetical false.
	/// </summary>
	public SupportStriker(float minBehind, float maxAhead, float minDistanceToBall){
		this.minBehind = minBehind;
		this.maxAhead = maxAhead;
		this.minDistanceToBall = minDistanceToBall;
	}
	
	override public void OnEnter(ObjectAI ai){
		if(ai.controller.mother.IsTraining()){
			return;
		}

		if(ai.ReportStateChange){
			Debug.Log("Entered SupportStriker");
		}

		Vector3 goalPos = ai.opponentGoal.ourTransform.position;
		// movingDown flips every z offset below when the opponent goal lies below the centre.
		if(goalPos.z < ai.controller.mother.pitchManager.CentrePoint.position.z){
			//we're moving downward
			movingDown = true;
		}

		// Spread 1 adds up to 20 lateral range and drops the marking distance by 0 to 10; Spread 0
		// always drops it by exactly 10 (30 to 20).
		maxLateralChange += 20f*Random.Range(0f,ai.teamProfile.Spread);
		minDistanceToBall -= 10f*(1f - Random.Range(0f,ai.teamProfile.Spread));
	}
	
	override public void OnExit(ObjectAI ai){
		if(ai.ReportStateChange){
			Debug.Log("Left SupportStriker");
		}
	}
	
	//react any time the ball changes possession to a member of the AI's team	
	override public void OnUpdate(ObjectAI ai){

		if(ai.controller.mother.IsTraining()){
			return;
		}

		if(ai.controller.UnderInputControl){
			return;
		}

		// A hypothetical position ends once anyone owns the ball.
		if(hypothetical && ai.controller.mother.ball.GetIsOwned()){
			hypothetical = false;
		}

		//the AI has the ball - force it into CloseToGoal
		if(ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner == ai.controller){
			ai.SwitchState(new DribbleTowardsGoal(0f),true);
			return;
		} else if(!ai.controller.mother.ball.GetIsOwned()){
			Vector3 ballVelocity = ai.controller.mother.ball.ourRigidbody.velocity;
			// A loose, motionless ball starts a scramble; there is no return, so later branches
			// may still switch again.
			if(ballVelocity.magnitude == 0f){
				ai.SwitchState(new ScrambleForBall(0f),false);
			}
		}
		
		//the ball is in a hypothetical position, or on a teammate, and it isn't on us
		if((hypothetical && !ai.controller.mother.ball.GetIsOwned()) ||
		   	(ai.controller.mother.ball.GetIsOwned() 
			&& ai.controller.mother.ball.ourOwner.ourTeam == ai.controller.ourTeam && ai.controller.mother.ball.ourOwner != ai.controller)){

			//Choose a position based on the movement dir of the ball owner.
			ObjectController ballOwner = ai.controller.mother.ball.ourOwner;
			// Without an owner only a hypothetical ball gets here; there is no one to position
			// against.
			if(ballOwner == null && hypothetical){
				return;
			}

			//RUNAHEAD LOGIC
			if(Vector3.Distance(ai.controller.ourTransform.position, 
			                    ballOwner.mother.teamManager.teams[ballOwner.ourTeam].opponentGoal.ourTransform.position) 
			   			< Maths.GetFloatAsBetween(ai.teamProfile.GetAIValue("Teamplay"),0f,1f,70f,85f)
			   && Random.value < ai.teamProfile.GetAIValue("Teamplay")
			   && ai.teamProfile.GetAIValue("Aggression") > 0.5f){
				// Runs to 20 units in front of the goal towards the centre, plus -20..19 on x and
				// -10..9 on z; the int Random.Range excludes the top.
				float direction;
				if(ballOwner.mother.teamManager.teams[ballOwner.ourTeam].opponentGoal.ourTransform.position.z 
				   		> ballOwner.mother.pitchManager.CentrePoint.position.z){
					direction = 1f;
				} else {
					direction = -1f;
				}
				Vector3 chosenAheadPosition = (ballOwner.mother.teamManager.teams[ballOwner.ourTeam].opponentGoal.ourTransform.position 
				                         + new Vector3(0f, 0f, -20f*direction));
				chosenAheadPosition.x += Random.Range(-20,20);
				chosenAheadPosition.z += Random.Range(-10,10);

				if(ai.controller.objectSprint.canStartSprint){
					ai.controller.objectSprint.AIStartSprint();
				}

				ai.desiredPosition = chosenAheadPosition;
				ai.nextPositionUpdate = ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);

			//NEXT, MARKOFF (close to player) LOGIC
			} else if(Vector3.Distance(ai.controller.ourTransform.position, 
			              ballOwner.ourTransform.position) < minDistanceToBall){

				ai.desiredPosition = ChooseRandomPosition(ai);
				// Next move after 1 to 2 seconds plus up to 2 more scaled by Spread.
				ai.nextPositionUpdate = Random.Range(1f,2f) + 2f*Random.Range(0f,ai.teamProfile.Spread);

			//NEXT, MARKOFF (random) LOGIC
			} else if(!CanSeePlayerFrom(ai.controller.ourTransform.position,ballOwner) && OffMarkCooldown()){

				// Only when the owner is out of sight and 2 real seconds have passed since the
				// last such move.
				ai.desiredPosition = ChooseRandomPosition(ai);
				RefreshMarkCooldown();
				ai.nextPositionUpdate = 
					(Random.Range(1f,2f) + 2f*Random.Range(0f,ai.teamProfile.Spread)) * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);

			} else {

				//We're too close to the owner's movement dir - choose a random position.
				//this creates the perception that we're 'holding a channel'.
				if(!movingDown){
					// Offset along the attacking z; with defaults the spot is kept only while it
					// lies 20..35 ahead of the owner.
					float distanceToBallOwner = ai.controller.ourTransform.position.z - ballOwner.ourTransform.position.z;
					if(distanceToBallOwner < minBehind + 5f || distanceToBallOwner > maxAhead - 5f){
						ai.desiredPosition = ChooseRandomPosition(ai);
					}

				} else {
					float distanceToBallOwner = ballOwner.ourTransform.position.z - ai.controller.ourTransform.position.z;
					if(distanceToBallOwner < minBehind + 5f || distanceToBallOwner > maxAhead - 5f){
						ai.desiredPosition = ChooseRandomPosition(ai);
					}
				}

				//NEXT, cross logic - if the ball owner is AI controlled and a cross is possible.
				if(!ballOwner.UnderInputControl && CanCross(ai) 
				   && ballOwner.aiControl.SuggestState(new PassTo(ai.controller),true)){
					// Cross only if the AI owner accepts PassTo; then stand still to receive it.
					ai.desiredPosition = ai.controller.ourTransform.position;
					ai.SwitchState(new ReceiveCrossAndShoot(),true);
					return;
				}

				ai.nextPositionUpdate = 
					(Random.Range(1f,2f) + 2f*Random.Range(0f,ai.teamProfile.Spread))  * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
			}


		} else if(!hypothetical && !ai.controller.mother.ball.GetIsOwned()){ //the ball is loose
			ai.SwitchState(new ScrambleForBall(0f),true);
		} else {
			ai.SwitchState(new ScrambleForBall(0f),true);
		}
	}

	public bool CanCross(ObjectAI ai){
		Vector3 ourPos = ai.controller.ourTransform.position;
		Vector3 ball = ai.controller.mother.ball.ourTransform.position;
		Vector3 goal = ai.opponentGoal.ourTransform.position;
		//make sure we're close enough to the goal
		//raycast on the far posts to see if they're clear and we can hit them
		//make sure there's no defenders between us and the ball

		Vector3 leftPoint = goal;
		// Inset 0.1 keeps the end rays just inside the posts.
		leftPoint.x -= (ai.controller.mother.pitchManager.GoalWidth/2f) - 0.1f;
		Vector3 rightPoint = goal;
		rightPoint.x += (ai.controller.mother.pitchManager.GoalWidth/2f) - 0.1f;

		RaycastHit shot;

		float goalWidth = ai.controller.mother.pitchManager.GoalWidth;

		// No cross when even the nearer post is over 45 units away.
		if(Mathf.Min(Vector3.Distance(ourPos,leftPoint), Vector3.Distance(ourPos,rightPoint)) > goodShotDistance){
			return false;
		}

		//raycast to the goal - left and right sides and see if we can get any shot away
		bool shotPossible = false;
		Vector3 target = leftPoint;
		// Samples every eighth of the width, posts included, and stops at the first clear line.
		for(float i = leftPoint.x; i <= rightPoint.x; i += goalWidth/8f){
			target.x = i;
			Vector3 raycastDir = target - ai.controller.ourTransform.position;
			Physics.Raycast(ai.controller.ourTransform.position,raycastDir,out shot,raycastDir.magnitude,512 | (1 << 13));
			if(shot.collider != null && IsTheirGoal(shot.collider.gameObject,ai)){
				shotPossible = true;
				break;
			}
		}

		if(!shotPossible){
			return false;
		}

		//raycast to the ball - and make sure it's clear to the ball
		//- meaning don't cross if there's defenders in the way
		RaycastHit ballHit;
		//we're off the ball, raycast to see if it's possible
		int notIgnoreRaycast = 512;
		// A sweep of radius 3 over at most 35 units; hitting nothing counts as clear even if the
		// ball is farther.
		Physics.SphereCast(ourPos, 3f, 
		                   ball - ourPos, 
		                   out ballHit, 
		                   maxPassDistance, 
		                   notIgnoreRaycast);
		if(ballHit.collider != null){			
			if(ballHit.collider.gameObject != ai.controller.gameObject 
			   && ballHit.collider.gameObject != ai.controller.mother.ball.ourOwner.gameObject){
				return false;
			}
		}

		return true;
	}

	public bool OffMarkCooldown(){
		// Real time, so the cooldown is not stretched by slow motion.
		return (Time.realtimeSinceStartup - lastMarkResponse) > markResponseCooldown;
	}

	public void RefreshMarkCooldown(){
		lastMarkResponse = Time.realtimeSinceStartup;
	}
	
	//decide on a position to run to that will be open based on the ball owners
	//current position and movement direction (and goal direction)
	public Vector3 ChooseRandomPosition(ObjectAI ai){
		//First get the target position from the coach using the suggestion system
		Vector3 coachSuggestedPosition;
		if(ai.UseCoach){
			coachSuggestedPosition = ai.coach.GetNearestPassOpening(ai.controller.ourTransform.position,false);
			
			// A suggestion equal to our own position is treated as none.
			if(coachSuggestedPosition != ai.controller.ourTransform.position){
				return coachSuggestedPosition;
			}
		}

		ObjectController ballOwner = ai.controller.mother.ball.ourOwner;
		
		//The pitch CP is at the center.

		float ballOwnerPos = ballOwner.ourTransform.position.z;
		Vector3 myPos = ai.controller.ourTransform.position;
		
		// z is 15..40 ahead of the owner (behind when moving down); x is within maxLateralChange
		// of us.
		float dist = Random.Range(minBehind,maxAhead);
		if(movingDown){
			dist *= -1;
		}

		dist += ballOwnerPos;
		
		Vector3 chosenPosition = new Vector3(myPos.x + Random.Range(-maxLateralChange,maxLateralChange),myPos.y,dist);
		
		// Off-pitch, blind or crowded spots (clear radius 6 to 4 by TackleFear) are always
		// retried, too close only for 40 tries; after about 100 tries the loop gives up.
		int iterations = 0;
		
		//This whole chain checks a bunch of conditions that ensure that
		//we're open, not near any opponents,
		//and in a place where the ball can get to us.
		while(!PositionIsOnPitch(ai.controller.mother.pitchManager,chosenPosition) || 
		      (iterations < 40 && Vector3.Distance(chosenPosition,ballOwner.ourTransform.position) < minDistanceToBall
		      || !CanSeePlayerFrom(chosenPosition,ballOwner)
		      || !AreaIsClearOfPlayers(chosenPosition,Maths.GetFloatAsBetween(ai.teamProfile.GetAIValue("TackleFear"),0f,1f,6,4)))){
			dist = Random.Range(minBehind,maxAhead);
			if(movingDown){
				dist *= -1;
			}
			dist += ballOwnerPos;
			
			chosenPosition = new Vector3(myPos.x + Random.Range(-maxLateralChange,maxLateralChange),myPos.y,dist);

			//we're floating in the air, can't find a good position, just stop running - de-lag move
			if(iterations++ > 100){
				break;
			}
		}

		// If the loop gave up off the pitch, stay where we are.
		if(!PositionIsOnPitch(ai.controller.mother.pitchManager,chosenPosition)){
			return ai.controller.ourTransform.position;
		}

		return chosenPosition;
	}
	
	private bool PositionIsOnPitch(PitchManager p, Vector3 pos){
		// On the pitch means within PitchDiameter/1.8 of the centre; a diameter of 180 gives a
		// radius of 100.
		return ((pos - p.CentrePoint.position).magnitude < p.PitchDiameter/1.8f);
	}
}
