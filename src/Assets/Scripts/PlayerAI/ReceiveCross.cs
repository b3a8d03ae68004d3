/*
 * Receives a cross and shoots. It waits until this player owns the ball, then scans points across
 * the opponent goal mouth with raycasts and shoots at the first one that reaches the goal, or
 * dribbles if none does. After the shot it scrambles for the ball, and it retries if the ball is
 * still held.
 */
using UnityEngine;

public class ReceiveCrossAndShoot : AIState
{
	/// <summary>
	/// Set once this player has owned the ball in this state; never reset.
	/// </summary>
	private bool receivedBall;

	/// <summary>
	/// Cleared again when the ball is still owned after a shot, so the shot is retried.
	/// </summary>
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
		// A loose ball with exactly zero velocity ends the state.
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
			// Until the ball reaches this player, each update just waits 0.1 and returns.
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
			Vector3 goalPos = ai.opponentGoal.ourTransform.position;
			Vector3 leftPost = goalPos;
			// Each post is pulled 0.1 inward.
			leftPost.x -= ai.controller.mother.pitchManager.GoalWidth / 2f - 0.1f;
			Vector3 rightPost = goalPos;
			rightPost.x += ai.controller.mother.pitchManager.GoalWidth / 2f - 0.1f;
			float goalWidth = ai.controller.mother.pitchManager.GoalWidth;
			bool goalInSight = false;
			Vector3 aimPoint = leftPost;
			// Samples the mouth in steps of one eighth of the goal width. For example, width 8
			// gives points from goal x − 3.9 to goal x + 3.1 in steps of 1, which is 8 samples.
			for (float x = leftPost.x; x <= rightPost.x; x += goalWidth / 8f)
			{
				aimPoint.x = x;
				Vector3 toAimPoint = aimPoint - ai.controller.ourTransform.position;
				RaycastHit raycastHit;
				// The ray stops at the aim point, and the hit must be a collider that IsTheirGoal
				// accepts, on the given layer mask. The scan breaks on the first such point, so
				// aimPoint keeps that x.
				Physics.Raycast(ai.controller.ourTransform.position, toAimPoint, out raycastHit, toAimPoint.magnitude, 8704);
				if (raycastHit.collider != null && this.IsTheirGoal(raycastHit.collider.gameObject, ai))
				{
					goalInSight = true;
					break;
				}
			}
			if (!goalInSight)
			{
				ai.SwitchState(new DribbleTowardsGoal(0f), true);
				return;
			}
			Vector3 shotDir = aimPoint - ai.controller.ourTransform.position;
			float maxKickStrength = ai.controller.ballManager.maxKickStrength;
			ai.controller.SetObjectState(ObjectState.Running);
			// The shot's ground-plane x and z are passed as the x and y of the kick vector. Full
			// strength is passed as the second argument and a third of it as the third.
			ai.controller.ballManager.DoKick(new Vector3(shotDir.x, shotDir.z), maxKickStrength, maxKickStrength / 3f, false, true);
			this.takenShot = true;
			ai.nextPositionUpdate = 0.1f;
			return;
		}
		// Once shot, the state scrambles as soon as this player no longer holds the ball.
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
