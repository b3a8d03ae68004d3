/*
 * Default goalie behaviour. Each update it faces the ball, works out a goal mouth 6 units in front
 * of its goal, and sets desiredPosition by cases: it clears the ball when it holds it, rushes
 * loose balls near goal, narrows the angle on an opponent carrying the ball, or hangs between ball
 * and goal. The field values are distances in world units. OnEnter picks a starting spot, and
 * OnUpdate keeps choosing targets until another state takes over.
 */
using UnityEngine;

public class GoalieState : AIState
{
	/// <summary>
	/// Half the width used in the angle calculation that sets how far out from the goal mouth the
	/// goalie stands.
	/// </summary>
	private float safetyRadius = 2f;

	/// <summary>
	/// Distance from goal within which the goalie rushes a loose ball or comes out to an attacker.
	/// It also caps how far GetPosBetweenBallAndGoalMouth lets the goalie leave the mouth.
	/// </summary>
	private float aggressiveCollectionRadius = 30f;

	/// <summary>
	/// An opponent carrying the ball this close to goal, measured flat on the ground, makes the
	/// goalie charge straight at the ball.
	/// </summary>
	private float ultraDanger = 25f;

	/// <summary>
	/// Used as a lower bound on the stand-off distance, not an upper one.
	/// </summary>
	private float maxDistanceToBall = 6f;

	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("In goal");
		}
		ai.stickyState = true;
		ObjectController ourOwner = ai.controller.mother.ball.ourOwner;
		// When the ball is loose or held by a teammate, the goalie returns to a spot just in front
		// of its own goal.
		if (ourOwner == null || ourOwner.ourTeam == ai.controller.ourTeam)
		{
			// The goal's z position relative to the centre point decides which way "into the
			// pitch" is: +6 for a goal at lower z, otherwise -6.
			float intoPitch = -6f;
			if (ai.ourGoal.ourTransform.position.z < ai.controller.mother.pitchManager.CentrePoint.position.z)
			{
				intoPitch = 6f;
			}
			// The int overload of Random.Range excludes its maximum, so the x offset is a whole
			// number from -3 to 2.
			ai.desiredPosition = ai.ourGoal.ourTransform.position + new Vector3(UnityEngine.Random.Range(-3, 3), 0f, intoPitch);
		}
		else if (ourOwner.ourTeam != ai.controller.ourTeam)
		{
			ai.desiredPosition = this.GetPosBetweenBallAndGoalMouth(ai);
		}
	}

	private Vector3 GetPosBetweenBallAndGoalMouth(ObjectAI ai)
	{
		// The ball's x is passed to Maths.GetFloatAsBetween with the pitch's half-diameter as one
		// pair of bounds and ±GoalWidthActual as the other.
		float x = Maths.GetFloatAsBetween(ai.controller.mother.ball.ourTransform.position.x, -ai.controller.mother.pitchManager.PitchDiameter / 2f, ai.controller.mother.pitchManager.PitchDiameter / 2f, -ai.ourGoal.GoalWidthActual, ai.ourGoal.GoalWidthActual);
		float intoPitch = -6f;
		if (ai.ourGoal.ourTransform.position.z < ai.controller.mother.pitchManager.CentrePoint.position.z)
		{
			intoPitch = 6f;
		}
		Vector3 goalMouth = ai.ourGoal.ourTransform.position + new Vector3(x, 0f, intoPitch);
		// Places the goalie 80–90% of the way from the goal mouth to the ball. For example, a ball
		// 20 units out gives a target 16–18 out, but a ball 50 out gives 40–45, which is over 30,
		// so the goalie stays at the mouth.
		Vector3 target = Vector3.Lerp(goalMouth, ai.controller.mother.ball.ourTransform.position, UnityEngine.Random.Range(0.8f, 0.9f));
		if (Vector3.Distance(target, goalMouth) > this.aggressiveCollectionRadius)
		{
			target = goalMouth;
		}
		return target;
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Not in goal");
		}
		ai.stickyState = false;
	}

	public override void OnUpdate(ObjectAI ai)
	{
		Vector3 ballPos = ai.controller.mother.ball.ourTransform.position;
		// Faces the ball on every update, whichever branch follows.
		ai.controller.LookAt(ballPos);
		Vector3 goalMouth = ai.ourGoal.ourTransform.position;
		float intoPitch = -6f;
		if (ai.ourGoal.ourTransform.position.z < ai.controller.mother.pitchManager.CentrePoint.position.z)
		{
			intoPitch = 6f;
		}
		goalMouth.z += intoPitch;
		// When the goalie itself holds the ball, a LongClearBall state is pushed on top and
		// nothing else runs this update.
		if (ai.controller.mother.ball.GetIsOwned() && ai.controller.ballManager.ourBall != null)
		{
			ai.LogMessage("Clearing the ball!");
			ai.PushState(new LongClearBall());
			return;
		}
		if (!ai.controller.mother.ball.GetIsOwned())
		{
			if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, ai.ourGoal.ourTransform.position) < this.aggressiveCollectionRadius)
			{
				Vector3 looseBallPos = ai.controller.mother.ball.ourTransform.position;
				Vector3 leftPost = goalMouth;
				leftPost.x -= ai.controller.mother.pitchManager.GoalWidth / 2f;
				Vector3 rightPost = goalMouth;
				rightPost.x += ai.controller.mother.pitchManager.GoalWidth / 2f;
				float halfAngle = Vector3.Angle(looseBallPos - leftPost, looseBallPos - rightPost) / 2f;
				float standOffDist = this.safetyRadius / Mathf.Tan(Mathf.Deg2Rad * halfAngle);
				standOffDist = Mathf.Max(standOffDist, this.maxDistanceToBall);
				float nearestPostDist = Mathf.Min(Vector3.Distance(leftPost, looseBallPos), Vector3.Distance(rightPost, looseBallPos));
				standOffDist = Mathf.Min(standOffDist, nearestPostDist);
				Vector3 toGoalMouth = goalMouth - looseBallPos;
				toGoalMouth.y = 0f;
				Vector3 guardPos = looseBallPos + toGoalMouth.normalized * standOffDist;
				// A loose ball within aggressiveCollectionRadius of the goal is chased directly at
				// its current position.
				ai.desiredPosition = looseBallPos;
				ai.nextPositionUpdate = 0.1f * ai.teamProfile.GetAIValue("GoalieResponse");
				return;
			}
			ai.desiredPosition = this.GetPosBetweenBallAndGoalMouth(ai);
			ai.nextPositionUpdate = 0.1f * ai.teamProfile.GetAIValue("GoalieResponse");
			return;
		}
		else if (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner.ourTeam != ai.controller.ourTeam)
		{
			Vector3 ownerPos = ai.controller.mother.ball.ourOwner.ourTransform.position;
			Vector3 ownerFlatPos = ai.controller.mother.ball.ourOwner.ourTransform.position;
			ownerFlatPos.y = 0f;
			Vector3 goalFlatPos = ai.ourGoal.ourTransform.position;
			goalFlatPos.y = 0f;
			if (Vector3.Distance(ownerFlatPos, goalFlatPos) < this.ultraDanger)
			{
				// Fixed 0.1 interval here, not scaled by GoalieResponse, so the charge reacts as
				// fast as possible.
				ai.desiredPosition = ai.controller.mother.ball.ourTransform.position;
				ai.nextPositionUpdate = 0.1f;
				return;
			}
			if (Vector3.Distance(ai.controller.mother.ball.ourOwner.ourTransform.position, ai.ourGoal.ourTransform.position) < this.aggressiveCollectionRadius)
			{
				Vector3 leftPost = goalMouth;
				leftPost.x -= ai.controller.ourGoal.GoalWidthActual / 2f;
				Vector3 rightPost = goalMouth;
				rightPost.x += ai.controller.ourGoal.GoalWidthActual / 2f;
				float halfAngle = Vector3.Angle(ownerPos - leftPost, ownerPos - rightPost) / 2f;
				// Narrowing the angle: a smaller angle between the posts, seen from the attacker,
				// gives a larger stand-off. For example, 20° gives a half angle of 10°, and
				// 2/tan(10°) ≈ 11.3. At 60°, 2/tan(30°) ≈ 3.5, which the Max raises to 6. The Min
				// then keeps it no farther than the attacker's nearer post.
				float standOffDist = this.safetyRadius / Mathf.Tan(Mathf.Deg2Rad * halfAngle);
				standOffDist = Mathf.Max(standOffDist, this.maxDistanceToBall);
				float nearestPostDist = Mathf.Min(Vector3.Distance(leftPost, ownerPos), Vector3.Distance(rightPost, ownerPos));
				standOffDist = Mathf.Min(standOffDist, nearestPostDist);
				Vector3 toGoalMouth = -(ownerPos - goalMouth).normalized;
				// The direction points from the attacker to the mouth, so subtracting it moves the
				// goalie out from the mouth toward the attacker by standOffDist. The x jitter of
				// up to ±2 follows.
				Vector3 guardPos = goalMouth - toGoalMouth.normalized * standOffDist;
				ai.desiredPosition = guardPos + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0f, 0f);
				ai.nextPositionUpdate = 0.5f * ai.teamProfile.GetAIValue("GoalieResponse");
				return;
			}
			// A distant attacker puts the goalie 20% of the way from the goal mouth toward the
			// ball.
			ai.desiredPosition = Vector3.Lerp(ballPos, goalMouth, 0.8f);
			ai.nextPositionUpdate = 0.1f * ai.teamProfile.GetAIValue("GoalieResponse");
			return;
		}
		else
		{
			// The ball is held by a teammate here, so only the retarget interval changes and the
			// previous desiredPosition stays.
			ai.nextPositionUpdate = 0.2f * ai.teamProfile.GetAIValue("GoalieResponse");
		}
	}
}
