/*
 * Fallback state that re-routes the player by ball ownership. The player dribbles if it holds the
 * ball, supports a teammate who holds it, and scrambles when the ball is loose or held by the
 * enemy team. Failing all of these, it picks a random point between the ball and its own goal.
 */
using UnityEngine;

public class RandomWanderState : AIState
{
	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Entered RandomWanderState");
		}
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Left RandomWanderState");
		}
	}

	public override void OnUpdate(ObjectAI ai)
	{
		// Players under input control are left alone entirely.
		if (ai.controller.UnderInputControl)
		{
			return;
		}
		if (ai.controller.ballManager.ourBall != null)
		{
			ai.SwitchState(new DribbleTowardsGoal(0f), true);
			return;
		}
		if (ai.controller.mother.ball.ourOwner != null && ai.controller.mother.ball.ourOwner.ourTeam == ai.controller.ourTeam)
		{
			ai.SwitchState(new SupportStriker(false), true);
			return;
		}
		if (ai.controller.mother.ball.ourOwner == null)
		{
			ai.SwitchState(new ScrambleForBall(0f), true);
			return;
		}
		if (ai.controller.mother.ball.ourOwner != null && ai.controller.mother.ball.ourOwner.ourTeam == ai.controller.enemyTeam)
		{
			ai.SwitchState(new ScrambleForBall(0f), true);
			return;
		}
		float goalWidth = ai.controller.mother.pitchManager.GoalWidth;
		// The side offset runs from -3 goal widths to +1 goal width, so it leans toward negative
		// x.
		Vector3 sideOffset = new Vector3(UnityEngine.Random.Range(-goalWidth * 3f, goalWidth), 0f, 0f);
		Vector3 ownGoalOffset = new Vector3(0f, (ai.opponentGoal.ourTransform.position.y < ai.ourGoal.ourTransform.position.y) ? 30f : -30f, 0f);
		// A random weight from 0 to 1 places the target anywhere between the offset ball position
		// and the offset own-goal position, which is shifted 30 on y.
		ai.desiredPosition = Vector3.Lerp(ai.controller.mother.ball.ourTransform.position + sideOffset, ai.ourGoal.ourTransform.position + sideOffset + ownGoalOffset, UnityEngine.Random.value);
		// Retargets every 1–2 seconds, scaled by the player type's response multiplier.
		ai.nextPositionUpdate = UnityEngine.Random.Range(1f, 2f) * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
	}
}
