/*
 * Runs after this player shoots. If it curled the shot, it steers the ball's aftertouch toward the
 * opponent goal. If an opponent lies along the ball's flight path, it retargets the aftertouch
 * high above the ball. When this player is nearest its team to the ball but an opponent is nearer
 * still, it tells every teammate to scramble and scrambles too.
 */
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
		// Aftertouch steering toward the goal is only applied until the ball first lands after the
		// kick.
		if (ai.teamProfile.UsesAftertouch && this.curlBall && !ai.controller.mother.ball.LandedSinceKicked)
		{
			ai.controller.mother.ball.SetAIAftertouchTarget(ai.opponentGoal.ourTransform.position);
		}
		int layerMask = 512;
		RaycastHit raycastHit;
		// A sphere of radius 2 is cast from this player along the ball's velocity for 20 units,
		// against the layer mask above. On a miss the hit's collider stays null.
		Physics.SphereCast(ai.controller.ourTransform.position, 2f, ai.controller.mother.ball.ourRigidbody.velocity, out raycastHit, 20f, layerMask);
		if (raycastHit.collider != null && raycastHit.collider.gameObject != ai.controller.gameObject && raycastHit.collider.gameObject.GetComponent<ObjectController>() != null && raycastHit.collider.gameObject.GetComponent<ObjectController>().ourTeam != ai.controller.ourTeam)
		{
			// An opposing player in the path moves the aftertouch target 1000 units straight above
			// the ball.
			ai.controller.mother.ball.SetAIAftertouchTarget(ai.controller.mother.ball.ourTransform.position + new Vector3(0f, 1000f, 0f));
		}
		// The search starts from this player, so the result is this player unless a teammate is
		// strictly nearer the ball.
		ObjectController closestTeamMate = ai.controller;
		foreach (ObjectController teamMate in ai.controller.theTeamManager.teams[ai.controller.ourTeam].players)
		{
			if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, teamMate.ourTransform.position) < Vector3.Distance(ai.controller.mother.ball.ourTransform.position, closestTeamMate.ourTransform.position))
			{
				closestTeamMate = teamMate;
			}
		}
		if (closestTeamMate == ai.controller)
		{
			// Seeding with players[0] needs the enemy team to have at least one player.
			ObjectController closestOpponent = ai.controller.theTeamManager.teams[ai.controller.enemyTeam].players[0];
			foreach (ObjectController opponent in ai.controller.theTeamManager.teams[ai.controller.enemyTeam].players)
			{
				if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, opponent.ourTransform.position) < Vector3.Distance(ai.controller.mother.ball.ourTransform.position, closestOpponent.ourTransform.position))
				{
					closestOpponent = opponent;
				}
			}
			if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, closestTeamMate.ourTransform.position) > Vector3.Distance(ai.controller.mother.ball.ourTransform.position, closestOpponent.ourTransform.position))
			{
				foreach (ObjectController teamMate in ai.controller.theTeamManager.teams[ai.controller.ourTeam].players)
				{
					if (teamMate != ai.controller)
					{
						// SuggestState is used for teammates, while this player switches directly
						// below.
						teamMate.aiControl.SuggestState(new ScrambleForBall(0f), true);
					}
				}
				ai.SwitchState(new ScrambleForBall(0f), true);
				return;
			}
		}
	}
}
