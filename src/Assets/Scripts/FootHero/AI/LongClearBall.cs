/*
 * Fallback clearance that kicks toward the opponent goal with a random angular error and a
 * strength set by the player's ability. It then makes the enemy team chase the ball and switches
 * to ScrambleForBall once the ball is free.
 */
using UnityEngine;

public class LongClearBall : AIState {
	
	float drift = 0.2f;

	float angleDrift = 25f;

	bool sensible = true; // Whether the AI takes the most sensible option or a random option

	public override void OnEnter(ObjectAI ai) {
		
		if (ai.ReportStateChange) {
			
			Debug.Log("Entered LongClearBall");
			
		}
		
	}
	
	public override void OnExit(ObjectAI ai) {
		
		if (ai.ReportStateChange) {
			
			Debug.Log("Left LongClearBall");
			
		}
		
	}
	
	public override void OnUpdate(ObjectAI ai) {

		Debug.Log("Long Clearance!");

		Vector3 direction = ai.opponentGoal.ourTransform.position - ai.controller.ourTransform.position;
		direction.Normalize();

		// Accuracy narrows the error bound between 25° and 15°; the kick turns by a uniform random
		// angle inside ± that bound.
		float drift = Maths.GetFloatAsBetween(ai.teamProfile.Accuracy, 0f, 1f, angleDrift, angleDrift*0.6f);

		float actualDrift = Random.Range(-drift, drift);
		direction = Quaternion.AngleAxis(actualDrift, Vector3.up) * direction;

		float clearAbility = (ai.controller.ourPlayerType == PlayerType.Goalie) ?  ai.teamProfile.GoalieIneptitude : ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);

		// Goalies use GoalieIneptitude and other players their role's response multiplier. The
		// endpoints are 40–70% and 80–100% of maxKickStrength, each rolled afresh per kick.
		float kickStrength = Maths.GetFloatAsBetween(clearAbility, 0f, 1f, ai.controller.ballManager.maxKickStrength * Random.Range(0.4f, 0.7f), ai.controller.ballManager.maxKickStrength * Random.Range(0.8f, 1f));

		ai.controller.LookAt(direction);
		ai.controller.ballManager.DoKick(new Vector2(direction.x, direction.z), kickStrength, kickStrength/3f, false, true);
		ai.controller.mother.teamManager.teams[ai.controller.ourTeam].BigKicks++;

		foreach (ObjectController enemy in ai.controller.theTeamManager.teams[ai.controller.enemyTeam].players) {
			enemy.aiControl.SuggestState(new ScrambleForBall(enemy.aiControl.teamProfile.GetAIValue("BallInterceptionDelay")), true);
		}
		
		// Oh no, still have the ball
		
		if (!ai.controller.mother.ball.GetIsOwned()) {
			ai.SwitchState(new ScrambleForBall(0f), true);
		}

	}
}
