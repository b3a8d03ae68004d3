/*
 * Goalie state that moves the goalie onto a loose ball near its own goal. It hands control back to
 * GoalieState once someone else owns the ball or the ball drifts out of range, and to GoalKick
 * once the goalie owns it. stickyState is set on entry and cleared on exit.
 */
using UnityEngine;

public class GoalieCollectBall : AIState
{
	private bool onTarget;

	public GoalieCollectBall(bool onTarget = false)
	{
		this.onTarget = onTarget;
	}

	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Goalie collecting ball");
		}
		ai.stickyState = true;
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Not collecting ball");
		}
		ai.stickyState = false;
	}

	public override void OnUpdate(ObjectAI ai)
	{
		// Branches are checked in order: an opponent owns it, then a teammate owns it, then the
		// goalie owns it, then the ball is loose and near enough, then the ball is loose and too
		// far.
		if (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner.ourTeam != ai.controller.ourTeam)
		{
			ai.SwitchState(new GoalieState(), true);
		}
		else if (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner != ai.controller)
		{
			ai.SwitchState(new GoalieState(), true);
		}
		else if (ai.controller.mother.ball.GetIsOwned())
		{
			ai.SwitchState(new GoalKick(ai), true);
		}
		else if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, ai.ourGoal.ourTransform.position) <= ai.teamProfile.GetAIValue("GoalieRetrieveDist"))
		{
			ai.desiredPosition = ai.controller.mother.ball.ourTransform.position;
			// The retarget interval scales with GoalieResponse, e.g. GoalieResponse 2 gives 0.2.
			ai.nextPositionUpdate = 0.1f * ai.teamProfile.GetAIValue("GoalieResponse");
		}
		else
		{
			ai.SwitchState(new GoalieState(), false);
		}
	}
}
