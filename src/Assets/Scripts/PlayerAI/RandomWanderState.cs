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
		Vector3 vector = new Vector3(UnityEngine.Random.Range(-goalWidth * 3f, goalWidth), 0f, 0f);
		Vector3 vector2 = new Vector3(0f, (float)((ai.opponentGoal.ourTransform.position.y < ai.ourGoal.ourTransform.position.y) ? 30 : -30), 0f);
		ai.desiredPosition = Vector3.Lerp(ai.controller.mother.ball.ourTransform.position + vector, ai.ourGoal.ourTransform.position + vector + vector2, UnityEngine.Random.value);
		ai.nextPositionUpdate = (float)UnityEngine.Random.Range(1f, 2f) * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
	}
}
