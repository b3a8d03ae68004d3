/*
 * Makes a player who is expecting a pass run to meet it. It heads for the given target while the
 * ball is far, and just ahead of the ball once it is within 20 units. It switches to dribbling
 * once it has the ball, and to ScrambleForBall when the ball is loose or someone else has it.
 */
using UnityEngine;

public class ReceiveBall : AIState
{
	/// <summary>
	/// Where the ball is expected to arrive, used only while the ball is 20 or more units away.
	/// </summary>
	public Vector3 ballTarget;

	public ReceiveBall(Vector3 tgt)
	{
		this.ballTarget = tgt;
	}

	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Entered ReceiveBall");
		}
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Left ReceiveBall");
		}
	}

	public override void OnUpdate(ObjectAI ai)
	{
		if (!ai.controller.mother.ball.GetIsOwned())
		{
			ai.SwitchState(new ScrambleForBall(0f), false);
		}
		else if (ai.controller.ballManager.ourBall != null)
		{
			// Receiving the ball pauses the player by how much more intimidating the enemy team
			// is. For example, enemy 0.7 against our 0.4 gives a 0.3 pause, while a higher own
			// value is clamped to no pause.
			float intimidationGap = ai.controller.mother.teamManager.teams[ai.controller.enemyTeam].ourTeamProfile.GetAIValue("Intimidation") - ai.teamProfile.GetAIValue("Intimidation");
			if (intimidationGap < 0f)
			{
				intimidationGap = 0f;
			}
			ai.nextPositionUpdate = intimidationGap;
			ai.SwitchState(new DribbleTowardsGoal(0f), true);
		}
		else if (ai.controller.mother.ball.ourOwner != null && ai.controller.mother.ball.ourOwner.ourTeam != ai.controller.ourTeam)
		{
			ai.SwitchState(new ScrambleForBall(0f), true);
		}
		else if (ai.controller.mother.ball.ourOwner != null && ai.controller.mother.ball.ourOwner.ourTeam == ai.controller.ourTeam && ai.controller.mother.ball.ourOwner != ai.controller)
		{
			ai.SwitchState(new ScrambleForBall(0f), true);
		}
		else if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, ai.controller.ourTransform.position) < 20f)
		{
			// Aims 2 units ahead of the ball along its velocity. A ball at rest gives a zero
			// direction, so the aim is the ball itself.
			ai.desiredPosition = ai.controller.mother.ball.ourTransform.position + ai.controller.mother.ball.ourRigidbody.velocity.normalized * 2f;
			ai.nextPositionUpdate = 0.1f * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
		}
		else
		{
			ai.desiredPosition = this.ballTarget;
			ai.nextPositionUpdate = 0.2f * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
		}
	}
}
