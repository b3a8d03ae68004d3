/*
 * Drives a player through a set piece: it runs at the ball until the ball has an owner, then
 * shoots at the opponent goal or hands off to a passing or clearing state. The shot is taken when
 * the state is critical or the player is within 70 units of the goal. After shooting, goalies
 * return to GoalieState and others switch to ObserveShot.
 */
using UnityEngine;

public class TakePenalty : AIState {

	private bool critical;

	public TakePenalty(bool critical = false) {
		this.critical = critical;
	}

	private bool alwaysShootOnGoal = false;

	private float minDistanceToGoal = 70;
	private float drift = .5f;

	public override void OnEnter (ObjectAI ai) {
		if(ai.ReportStateChange)
			Debug.Log("Taking freekick or penalty");
	}

	public override void OnExit (ObjectAI ai) {
		if(ai.ReportStateChange)
			Debug.Log("Leaving freekick/penalty state");
	}
	public override void OnUpdate (ObjectAI ai) {

		ai.LogMessage("Ball Owner: " + ai.controller.mother.ball.ourOwner );

		// Checks for any owner, not one tied to this player.
		if(ai.controller.mother.ball.ourOwner == null) {
			ai.LogMessage("Running at the ball");
			ai.SetDesiredPosition(ai.controller.mother.ball.ourTransform.position, .2f, .2f);
			ai.nextPositionUpdate = .1f;
		}
		else {
			ai.LogMessage("Got the ball!");
			ai.nextPositionUpdate = .2f;
			Vector3 toGoal = ai.opponentGoal.ourTransform.position - ai.controller.ourTransform.position;
			if(alwaysShootOnGoal || critical || toGoal.magnitude < minDistanceToGoal) {
				ai.controller.SetObjectState(ObjectState.Running);
				float strength = Random.Range(ai.controller.ballManager.minKickStrength,ai.controller.ballManager.maxKickStrength);
				// The aim point is the goal position jittered by up to drift (0.5) in x and z, and
				// the third argument is a third of the random strength.
				ai.controller.ballManager.DoKick(ai.GetMoveVector(ai.controller.ourTransform.position,ai.opponentGoal.transform.position + 
				                                                  new Vector3(Random.Range(-drift,drift), 0,Random.Range(-drift,drift))) , strength,strength/3, false, true);
				if(ai.controller.ourPlayerType == PlayerType.Goalie)
					ai.SwitchState(new GoalieState(), true);
				else
					ai.SwitchState(new ObserveShot(false), true);
				      
			}
			else {
				ai.controller.SetObjectState(ObjectState.Running);
				if(ai.IsIntimidated())
					ai.SwitchState(new ClearBall(), true);
				else
					ai.SwitchState(new PassBall(ai, false), true);
		
			}
		}
	}

}
