/*
 * Keeps a referee AI between 30 and 45 units from the ball, and makes it sidestep when the ball is
 * heading at it. Each OnUpdate first sphere-casts along the ball's path, and a hit on this AI sets
 * a dodge target. Without a hit, FindNewPosition picks a new spot, but only once the distance
 * leaves that band. FindNewPosition compares prevBallPosition with the ball's current z to choose
 * a side.
 */
using UnityEngine;

//A referee is a part of the match: it keeps its distance from the ball and steps out of the way of shots
public class RefereeBehaviour : AIState {

	Vector3 prevBallPosition;
	private float maxDistanceFromBall = 45;
	private float minDistanceFromBall = 30;

	public override void OnEnter (ObjectAI ai) {
		if(ai.ReportStateChange)
			Debug.Log("I AM NOW A REFEREE");

		// Stays true for the whole time in this state and is cleared again in OnExit.
		ai.stickyState = true;
	}

	public override void OnExit (ObjectAI ai) {
		Debug.Log ("Stopped refereeing");
		if (ai.ReportStateChange)
			Debug.Log ("I AM NO LONGER A REFEREE");

		ai.stickyState = false;

	}

	public override void OnUpdate (ObjectAI ai) {


		Vector3 ballVelocity = ai.controller.mother.ball.ourRigidbody.velocity * 2;

		RaycastHit hit;

		// The cast is as long as the doubled speed, so it covers about two seconds of ball travel,
		// and only a hit on this AI's own object counts.
		if(Physics.SphereCast(ai.controller.mother.ball.ourTransform.position,1,ballVelocity,out hit, ballVelocity.magnitude) && hit.collider.gameObject == ai.gameObject) {
			ballVelocity = Quaternion.AngleAxis(Random.Range(0, 60), Vector3.up) * ballVelocity;
			ai.desiredPosition = ai.controller.ourTransform.position + ballVelocity;
			ai.nextPositionUpdate = Random.Range(.2f, .4f);
			return;
		}
		else if(Vector3.Distance(ai.controller.ourTransform.position,ai.controller.mother.ball.ourTransform.position) < minDistanceFromBall || Vector3.Distance(ai.controller.ourTransform.position,ai.controller.mother.ball.ourTransform.position) > maxDistanceFromBall) {
			ai.desiredPosition = FindNewPosition(ai, ai.controller.mother.ball.ourTransform.position);
			ai.nextPositionUpdate = Random.Range(.9f, 1.4f);
		}

		// The dodge path returns before this line, so after a dodge the next side choice compares
		// against an older ball position.
		prevBallPosition = ai.controller.mother.ball.ourTransform.position;
	}

	public Vector3 FindNewPosition(ObjectAI ai, Vector3 centre) {


		Vector3 newPos = new Vector3(Random.Range(minDistanceFromBall, maxDistanceFromBall), 0, 0);

		if(prevBallPosition.z > ai.controller.mother.ball.ourTransform.position.z) {
			if(Random.Range(0,2) == 0)
				newPos = Quaternion.AngleAxis(Random.Range(0, 60), Vector3.up) * newPos;
			else
				newPos = Quaternion.AngleAxis(Random.Range(120, 180), Vector3.up) * newPos;
		}
		else if(prevBallPosition.z < ai.controller.mother.ball.ourTransform.position.z) {
			if(Random.Range(0,2) == 0)
				newPos = Quaternion.AngleAxis(Random.Range(-180, -120), Vector3.up) * newPos;
			else
				newPos = Quaternion.AngleAxis(Random.Range(-60, 0), Vector3.up) * newPos;
		}

		// Targets outside the pitch circle are pulled back onto its edge, which can leave them
		// nearer than 30 units to the ball.
		if(Vector3.Distance(centre + newPos,ai.controller.mother.pitchManager.CentrePoint.position) > ai.controller.mother.pitchManager.PitchDiameter/2) {
			return ai.controller.mother.pitchManager.CentrePoint.position + Vector3.ClampMagnitude(centre + newPos - ai.controller.mother.pitchManager.CentrePoint.position,ai.controller.mother.pitchManager.PitchDiameter/2);
		}

		Debug.DrawLine(centre,centre + newPos, Color.cyan, 2);
		return centre + newPos;
	}

}
