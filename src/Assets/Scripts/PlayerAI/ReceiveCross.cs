using UnityEngine;

public class ReceiveCrossAndShoot : AIState
{
	private bool receivedBall;

	private bool takenShot;

	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Entered ReceiveCross");
		}
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Left ReceiveCross");
		}
	}

	public override void OnUpdate(ObjectAI ai)
	{
		if (!ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourRigidbody.velocity.magnitude == 0f)
		{
			Debug.Log("Ball isn't moving");
			ai.SwitchState(new ScrambleForBall(0f), false);
			return;
		}
		if (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner.ourTeam != ai.controller.ourTeam)
		{
			ai.SwitchState(new ScrambleForBall(0f), true);
			return;
		}
		if (!this.receivedBall)
		{
			if (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner == ai.controller)
			{
				this.receivedBall = true;
				ai.nextPositionUpdate = 0.1f;
			}
			else
			{
				ai.nextPositionUpdate = 0.1f;
				return;
			}
		}
		if (!this.takenShot)
		{
			Vector3 position3 = ai.opponentGoal.ourTransform.position;
			Vector3 position4 = position3;
			position4.x -= ai.controller.mother.pitchManager.GoalWidth / 2f - 0.1f;
			Vector3 position5 = position3;
			position5.x += ai.controller.mother.pitchManager.GoalWidth / 2f - 0.1f;
			float goalWidth = ai.controller.mother.pitchManager.GoalWidth;
			bool flag = false;
			Vector3 position6 = position4;
			for (float x = position4.x; x <= position5.x; x += goalWidth / 8f)
			{
				position6.x = x;
				Vector3 a = position6 - ai.controller.ourTransform.position;
				RaycastHit raycastHit;
				Physics.Raycast(ai.controller.ourTransform.position, a, out raycastHit, a.magnitude, 8704);
				if (raycastHit.collider != null && this.IsTheirGoal(raycastHit.collider.gameObject, ai))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				ai.SwitchState(new DribbleTowardsGoal(0f), true);
				return;
			}
			Vector3 a2 = position6 - ai.controller.ourTransform.position;
			float maxKickStrength = ai.controller.ballManager.maxKickStrength;
			ai.controller.SetObjectState(ObjectState.Running);
			ai.controller.ballManager.DoKick(new Vector3(a2.x, a2.z), maxKickStrength, maxKickStrength / 3f, false, true);
			this.takenShot = true;
			ai.nextPositionUpdate = 0.1f;
			return;
		}
		if (this.receivedBall && this.takenShot && (!ai.controller.mother.ball.GetIsOwned() || ai.controller.mother.ball.ourOwner != ai.controller))
		{
			ai.SwitchState(new ScrambleForBall(0f), true);
		}
		else if (this.takenShot && ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner == ai.controller)
		{
			this.takenShot = false;
		}
		ai.nextPositionUpdate = 0.1f;
	}
}
