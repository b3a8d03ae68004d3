/*
 * Marking state that puts this player on the line from the opposing ball carrier to the marked
 * player. It flags the target as marked while the state is active. When the ball becomes loose it
 * switches to ScrambleForBall, and when its own team has the ball it switches to
 * RandomWanderState.
 */
using UnityEngine;

public class MarkPlayer : AIState
{
	private ObjectController markTarget;

	/// <summary>
	/// Used as the upper bound of the interpolation factor toward the mark target; values above 1
	/// put the marker beyond the target.
	/// </summary>
	private float closestMarkDist = 1.1f;

	/// <summary>
	/// Used as the lower bound of that factor.
	/// </summary>
	private float furthestMarkDist = 0.65f;

	public MarkPlayer(ObjectController target)
	{
		this.markTarget = target;
	}

	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Entered MarkPlayer");
		}
		// isMarked is cleared again in OnExit, so the flag holds only while this state is active.
		this.markTarget.aiControl.isMarked = true;
		// The enemy team's Intimidation, passed to GetFloatAsBetween with the bounds 0–1 and
		// 0.8–1.5, scales both factor bounds. The fields are multiplied in place on every OnEnter
		// of this instance.
		this.closestMarkDist *= Maths.GetFloatAsBetween(ai.controller.mother.teamManager.teams[ai.controller.enemyTeam].ourTeamProfile.GetAIValue("Intimidation"), 0f, 1f, 0.8f, 1.5f);
		this.furthestMarkDist *= Maths.GetFloatAsBetween(ai.controller.mother.teamManager.teams[ai.controller.enemyTeam].ourTeamProfile.GetAIValue("Intimidation"), 0f, 1f, 0.8f, 1.5f);
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Left MarkPlayer");
		}
		this.markTarget.aiControl.isMarked = false;
	}

	public override void OnUpdate(ObjectAI ai)
	{
		if (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner.ourTeam != ai.controller.ourTeam)
		{
			ObjectController ourOwner = ai.controller.mother.ball.ourOwner;
			// A factor of 0.65 puts the marker 65% of the way from the carrier to the target; 1.1
			// puts it 10% past the target.
			ai.desiredPosition = Vector3.Lerp(ourOwner.ourTransform.position, this.markTarget.ourTransform.position, UnityEngine.Random.Range(this.furthestMarkDist, this.closestMarkDist));
			// Strikers measure against the opponent goal, everyone else against their own.
			Goal goal = (ai.controller.ourPlayerType != PlayerType.Striker) ? ai.controller.ourGoal : ai.controller.opponentGoal;
			if (Vector3.Distance(goal.ourTransform.position, ai.controller.ourTransform.position) > ai.controller.mother.pitchManager.PitchDiameter / 2f)
			{
				// When the marker is more than half the pitch diameter from that goal, only its z
				// is re-rolled between the centre line and the goal, which keeps it in that half.
				ai.desiredPosition.z = UnityEngine.Random.Range(ai.controller.mother.pitchManager.CentrePoint.transform.position.z, goal.ourTransform.position.z);
			}
			// The interval is BaseMarkResponsiveness plus 0.1–0.4 scaled by the player type's
			// response multiplier.
			ai.nextPositionUpdate = ai.teamProfile.GetAIValue("BaseMarkResponsiveness") + UnityEngine.Random.Range(0.1f, 0.4f) * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
		}
		else if (!ai.controller.mother.ball.GetIsOwned())
		{
			ai.SwitchState(new ScrambleForBall(0f), true);
		}
		else
		{
			ai.SwitchState(new RandomWanderState(), true);
		}
	}
}
