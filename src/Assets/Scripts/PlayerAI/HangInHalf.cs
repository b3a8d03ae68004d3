/*
 * Logs on entry and exit. Its update only calls the inherited VerifyPosition with the ball's
 * position and sets no target.
 */
using UnityEngine;

public class HangInHalf : AIState
{
	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("HangInHalf");
		}
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Left HangInHalf");
		}
	}

	public override void OnUpdate(ObjectAI ai)
	{
		if (VerifyPosition(ai.controller.mother.ball.ourTransform.position, ai))
		{
		}
	}
}
