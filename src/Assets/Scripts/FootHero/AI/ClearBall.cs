/*
 * Clears the ball by sampling numRays evenly spaced directions around the player. It keeps those
 * with no opposing player close ahead, a landing point still on the pitch and no line toward our
 * own goal, then kicks along one of them. With no usable direction it hands over to LongClearBall.
 * After kicking it suggests ScrambleForBall to every enemy player, and it switches this AI to
 * ScrambleForBall once the ball is free.
 */
using UnityEngine;

public class ClearBall : AIState {

	float pitchDistanceMin = 15f;
	float blockDistance = 5f;
	float shotSafety = 10f; // Spherecast radius from the controller to check nothing in the way
	float ownGoalSafety = 15f; // Spherecast radius from the controller to check we don't own goal

	float numRays = 11f;

	bool sensible = true; // Whether the AI takes the most sensible option or a random option

	float drift = 0.2f;

	public override void OnEnter(ObjectAI ai) {

		if (ai.ReportStateChange) {
			
			Debug.Log("Entered ClearBall");
			
		}

		// Figure out shotSafety, ownGoalSafety and numRays based on aggression

		shotSafety *= Maths.GetFloatAsBetween(ai.teamProfile.Aggression, 0f, 1f, 1.5f, 0.5f);
		ownGoalSafety *= Maths.GetFloatAsBetween(ai.teamProfile.Aggression, 0f, 1f, 1.5f, 0.5f);

		// Aggression sets both safety radii and the ray count, which is truncated to a whole
		// number before it is stored.
		numRays = (int)Maths.GetFloatAsBetween(ai.teamProfile.Aggression, 0f, 1f, 8f, 12f);

	}

	public override void OnExit(ObjectAI ai) {

		if (ai.ReportStateChange) {
			
			Debug.Log("Left ClearBall");
			
		}

	}

	public override void OnUpdate(ObjectAI ai) {


		// Example: 10 rays give 36°. Each ray is rotated before it is tested, so rays run at 36°,
		// 72° … 360° from the goal direction and the direct line to goal is checked last.
		float angleIncrement = 360f/numRays;
		
		Vector3 current = ai.opponentGoal.ourTransform.position - ai.controller.ourTransform.position;
		current.Normalize();

		// Get a list of rays that won't be blocked
		
		System.Collections.Generic.List<Vector3> freeRays = new System.Collections.Generic.List<Vector3>();
		
		for (int i = 0; i < numRays; i++) {
			
			current = Quaternion.AngleAxis(angleIncrement, Vector3.up) * current;
			current.Normalize();
			
			RaycastHit passBlock;
			int playerLayer = (1 << 9);
			int wallLayer = (1 << 13);
			int layersToIgnore = playerLayer | wallLayer;
			bool hypothesis = true;
			
			// Short cast of length blockDistance: only an opposing player hit within it blocks the
			// ray, while teammates and the kicker itself do not.
			Physics.SphereCast(ai.controller.ourTransform.position, shotSafety, current, out passBlock, blockDistance, layersToIgnore);
			
			if (passBlock.collider != null && passBlock.collider.gameObject != ai.controller.gameObject) {
				if (passBlock.collider.gameObject.GetComponent<ObjectController>() != null) {
					if (passBlock.collider.gameObject.GetComponent<ObjectController>().ourTeam != ai.controller.ourTeam) {
						hypothesis = false;
					}
				}
			}
			
			if (hypothesis && (PositionIsOnPitch(ai.controller.mother.pitchManager, ai.controller.ourTransform.position + current*pitchDistanceMin))) {
				// There's nothing in the way
				;
			} else {
				hypothesis = false;
			}
			
			
			// Unbounded cast with the wider ownGoalSafety radius rejects any direction whose path
			// meets our goal.
			if (Physics.SphereCast(ai.controller.ourTransform.position, ownGoalSafety, current, out passBlock, Mathf.Infinity, layersToIgnore)) {
				if (passBlock.collider != null && IsOurGoal(passBlock.collider.gameObject, ai) && passBlock.collider.gameObject == ai.ourGoal.gameObject)
					hypothesis = false;
			}
			
			if (hypothesis) {
				freeRays.Add(new Vector3(current.x, current.y, current.z));
			}
			
			
			
		}

		if (freeRays.Count == 0) {
			ai.SwitchState(new LongClearBall(), true);
			return;
		}

		// Directions are unit vectors, so this picks the one whose tip is nearest the opponent
		// goal; because of <=, a later ray wins a tie.
		if (sensible) { // Go for the ray closest to the other goal
			
			float shortest = 100000;
			Vector3 bestChoice = freeRays[freeRays.Count - 1];
			
			foreach (Vector3 direction in freeRays) {
				float distToOppGoal = Vector3.Distance(direction + ai.controller.ourTransform.position, ai.opponentGoal.ourTransform.position);
				if (distToOppGoal <= shortest) {
					shortest = distToOppGoal;
					bestChoice = direction;
				}
			}
			
			float kickStrength = Random.Range(ai.controller.ballManager.minKickStrength, ai.controller.ballManager.maxKickStrength);
			// The third argument is a third of the kick strength, and BigKicks counts the
			// clearance for the team.
			ai.controller.ballManager.DoKick(new Vector2(bestChoice.x, bestChoice.z), kickStrength, kickStrength/3f, false, true);
			ai.controller.mother.teamManager.teams[ai.controller.ourTeam].BigKicks += 1;
		
		} else { // Choose a direction randomly

			Vector3 chosenRayAll = freeRays[Random.Range(0, freeRays.Count)];

			float kickStrength = Random.Range(ai.controller.ballManager.minKickStrength, ai.controller.ballManager.maxKickStrength);
			ai.controller.ballManager.DoKick(new Vector2(chosenRayAll.x, chosenRayAll.z), kickStrength, kickStrength/3f, false, true);
			ai.controller.mother.teamManager.teams[ai.controller.ourTeam].BigKicks += 1;
			
		}
		
		// Every enemy is told to chase the loose ball after its own BallInterceptionDelay.
		foreach (ObjectController enemy in ai.controller.theTeamManager.teams[ai.controller.enemyTeam].players) {
			enemy.aiControl.SuggestState(new ScrambleForBall(enemy.aiControl.teamProfile.GetAIValue("BallInterceptionDelay")), true);
		}

		// Oh no, still have the ball

		if (!ai.controller.mother.ball.GetIsOwned()) {
			ai.SwitchState(new ScrambleForBall(0f), true);
		}

		ai.LogMessage("I still have the ball but I haven't cleared it.");
	}
}
