using UnityEngine;

public class ObserveShot : AIState
{
	private bool curlBall;

	public ObserveShot(bool curl = false)
	{
		this.curlBall = curl;
	}

	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Entered ObserveShot");
		}
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Left ObserveShot");
		}
	}

	public override void OnUpdate(ObjectAI ai)
	{
		if (ai.teamProfile.UsesAftertouch && this.curlBall && !ai.controller.mother.ball.LandedSinceKicked)
		{
			ai.controller.mother.ball.SetAIAftertouchTarget(ai.opponentGoal.ourTransform.position);
		}
		int layerMask = 512;
		RaycastHit raycastHit;
		Physics.SphereCast(ai.controller.ourTransform.position, 2f, ai.controller.mother.ball.ourRigidbody.velocity, out raycastHit, 20f, layerMask);
		if (raycastHit.collider != null && raycastHit.collider.gameObject != ai.controller.gameObject && raycastHit.collider.gameObject.GetComponent<ObjectController>() != null && raycastHit.collider.gameObject.GetComponent<ObjectController>().ourTeam != ai.controller.ourTeam)
		{
			ai.controller.mother.ball.SetAIAftertouchTarget(ai.controller.mother.ball.ourTransform.position + new Vector3(0f, 1000f, 0f));
		}
		ObjectController objectController = ai.controller;
		foreach (ObjectController objectController2 in ai.controller.theTeamManager.teams[ai.controller.ourTeam].players)
		{
			if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, objectController2.ourTransform.position) < Vector3.Distance(ai.controller.mother.ball.ourTransform.position, objectController.ourTransform.position))
			{
				objectController = objectController2;
			}
		}
		if (objectController == ai.controller)
		{
			ObjectController objectController3 = ai.controller.theTeamManager.teams[ai.controller.enemyTeam].players[0];
			foreach (ObjectController objectController4 in ai.controller.theTeamManager.teams[ai.controller.enemyTeam].players)
			{
				if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, objectController4.ourTransform.position) < Vector3.Distance(ai.controller.mother.ball.ourTransform.position, objectController3.ourTransform.position))
				{
					objectController3 = objectController4;
				}
			}
			if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, objectController.ourTransform.position) > Vector3.Distance(ai.controller.mother.ball.ourTransform.position, objectController3.ourTransform.position))
			{
				foreach (ObjectController objectController5 in ai.controller.theTeamManager.teams[ai.controller.ourTeam].players)
				{
					if (objectController5 != ai.controller)
					{
						objectController5.aiControl.SuggestState(new ScrambleForBall(0f), true);
					}
				}
				ai.SwitchState(new ScrambleForBall(0f), true);
				return;
			}
		}
	}
}
