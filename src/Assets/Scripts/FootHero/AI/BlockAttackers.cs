/*
 * Defensive AI state: while an opponent holds the ball, it charges a tackle when close or moves
 * between that opponent and our goal, and otherwise hands off to ScrambleForBall. OnEnter shifts
 * the block-fraction range by a random share of team aggression. OnUpdate sets desiredPosition and
 * nextPositionUpdate for the ObjectAI to act on.
 */
using UnityEngine;

public class BlockAttackers : AIState {

	float nearestBlockPoint = 0.15f;
	float furthestBlockPoint = 0.25f;

	public override void OnEnter(ObjectAI ai) {

		if (ai.ReportStateChange) {

			Debug.Log("Entered BlockAttackers");

		}

		// Example: Aggression 0.6 and a roll of 0.5 give 0.03, which moves the range to 0.12–0.22;
		// lower fractions keep the target nearer the opponent's line.
		float aggressionLookup = 0.1f * Random.Range(0f, ai.teamProfile.Aggression);

		nearestBlockPoint -= aggressionLookup;
		furthestBlockPoint -= aggressionLookup;

	}

	public override void OnExit(ObjectAI ai) {

		if (ai.ReportStateChange) {
			
			Debug.Log("Left BlockAttackers");
			
		}

	}

	public override void OnUpdate(ObjectAI ai) {

		if (ai.controller.mother.ball.GetIsOwned() && (ai.controller.mother.ball.ourOwner.ourTeam != ai.controller.ourTeam)) {
			ObjectController opponent = ai.controller.mother.ball.ourOwner;
			if (Vector3.Distance(ai.controller.ourTransform.position, opponent.ourTransform.position) < Maths.GetFloatAsBetween(ai.teamProfile.GetAIValue("TackleFear"), 0f, 1f, 6f, 4f)) {
				ai.controller.tackleController.AIChargeTackle();

				ai.nextPositionUpdate = Random.Range(1f, 2f) * ai.teamProfile.BlockerResponse + 0.2f;
			} else {

				float nextZ;
				nextZ = Random.Range(ai.ourGoal.ourTransform.position.z, ai.controller.mother.pitchManager.CentrePoint.position.z);
				if (ai.controller.ourPlayerType == PlayerType.Striker) { // Blocking midfield
					nextZ = Random.Range(ai.opponentGoal.ourTransform.position.z, ai.controller.mother.pitchManager.CentrePoint.position.z);
				}

				// Lerp fraction 0 is a point at the opponent's x and nextZ, and fraction 1 is a
				// point up to 15 units either side of our goal.
				ai.desiredPosition = Vector3.Lerp(new Vector3(opponent.ourTransform.position.x, 0f, nextZ), ai.ourGoal.transform.position + new Vector3(Random.Range(-15f, 15f), 0f, 0f), Random.Range(nearestBlockPoint, furthestBlockPoint));
				ai.nextPositionUpdate = Random.Range(2f, 4f) * ai.teamProfile.BlockerResponse + 0.2f;

			}

		} else if (!ai.controller.mother.ball.GetIsOwned()) {
			ai.SwitchState(new ScrambleForBall(0f), true);
		} else {
			// Being attacked by fellow striker? Change roles!
			ai.SwitchState(new ScrambleForBall(0f), true);
			
		}

	}

}
