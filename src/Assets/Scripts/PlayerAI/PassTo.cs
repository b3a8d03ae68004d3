/*
 * A standing pass: it waits out a delay, then kicks at full strength toward the target player. It
 * tells every opponent to scramble after their own interception delay, and switches to
 * ScrambleForBall once the ball is no longer owned.
 */
using UnityEngine;

public class PassTo : AIState
{
	private ObjectController passTarget;

	private float delay;

	public PassTo(ObjectController target)
	{
		this.passTarget = target;
		// The delay comes from the receiving player's team profile, not the passer's.
		this.delay = target.aiControl.teamProfile.GetAIValue("StandingPassDelay");
	}

	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Entered PassTo");
		}
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Left PassTo");
		}
	}

	public override void OnUpdate(ObjectAI ai)
	{
		if (this.delay > 0f)
		{
			// The delay is reduced by 10 units per second, so a StandingPassDelay of 2 lasts 0.2
			// seconds. The retarget interval tracks each frame's step meanwhile.
			float step = 10f * Time.deltaTime;
			this.delay -= step;
			ai.nextPositionUpdate = step;
			return;
		}
		Vector3 targetPos = this.passTarget.ourTransform.position;
		ai.controller.SetObjectState(ObjectState.Running);
		// The kick direction comes from ai.GetMoveVector between the passer and the target's
		// current position, read at kick time.
		ai.controller.ballManager.DoKick(ai.GetMoveVector(ai.controller.ourTransform.position, targetPos), ai.controller.ballManager.maxKickStrength, 0f, true, false);
		foreach (ObjectController objectController in ai.controller.theTeamManager.teams[ai.controller.enemyTeam].players)
		{
			objectController.aiControl.SuggestState(new ScrambleForBall(objectController.aiControl.teamProfile.GetAIValue("BallInterceptionDelay")), true);
		}
		ai.nextPositionUpdate = 0.5f;
		// While the ball is still owned after the kick, the state stays and the kick is attempted
		// again on the next update.
		if (!ai.controller.mother.ball.GetIsOwned())
		{
			ai.SwitchState(new ScrambleForBall(0f), false);
		}
	}
}
