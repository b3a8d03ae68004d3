using UnityEngine;

public class GoalieState : AIState
{
	private float safetyRadius = 2f;

	private float aggressiveCollectionRadius = 30f;

	private float ultraDanger = 25f;

	private float maxDistanceToBall = 6f;

	public override void OnEnter(ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("In goal");
		}
		ai.stickyState = true;
		ObjectController ourOwner = ai.controller.mother.ball.ourOwner;
		if (ourOwner == null || ourOwner.ourTeam == ai.controller.ourTeam)
		{
			float d = -6f;
			if (ai.ourGoal.ourTransform.position.z < ai.controller.mother.pitchManager.CentrePoint.position.z)
			{
				d = 6f;
			}
			ai.desiredPosition = ai.ourGoal.ourTransform.position + new Vector3((float)UnityEngine.Random.Range(-3, 3), 0f, d);
		}
		else if (ourOwner.ourTeam != ai.controller.ourTeam)
		{
			ai.desiredPosition = this.GetPosBetweenBallAndGoalMouth(ai);
		}
	}

	private Vector3 GetPosBetweenBallAndGoalMouth(ObjectAI ai)
	{
		float x = Maths.GetFloatAsBetween(ai.controller.mother.ball.ourTransform.position.x, -ai.controller.mother.pitchManager.PitchDiameter / 2f, ai.controller.mother.pitchManager.PitchDiameter / 2f, -ai.ourGoal.GoalWidthActual, ai.ourGoal.GoalWidthActual);
		float d = -6f;
		if (ai.ourGoal.ourTransform.position.z < ai.controller.mother.pitchManager.CentrePoint.position.z)
		{
			d = 6f;
		}
		Vector3 vector = ai.ourGoal.ourTransform.position + new Vector3(x, 0f, d);
		Vector3 b = Vector3.Lerp(vector, ai.controller.mother.ball.ourTransform.position, UnityEngine.Random.Range(0.8f, 0.9f));
		if (Vector3.Distance(b, vector) > this.aggressiveCollectionRadius)
		{
			b = vector;
		}
		return b;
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
		Vector3 position = ai.controller.mother.ball.ourTransform.position;
		ai.controller.LookAt(position);
		Vector3 position2 = ai.ourGoal.ourTransform.position;
		float d = -6f;
		if (ai.ourGoal.ourTransform.position.z < ai.controller.mother.pitchManager.CentrePoint.position.z)
		{
			d = 6f;
		}
		position2.z += d;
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
				Vector3 position3 = ai.controller.mother.ball.ourTransform.position;
				Vector3 position4 = position2;
				position4.x -= ai.controller.mother.pitchManager.GoalWidth / 2f;
				Vector3 position5 = position2;
				position5.x += ai.controller.mother.pitchManager.GoalWidth / 2f;
				float d2 = Vector3.Angle(position3 - position4, position3 - position5) / 2f;
				float num = this.safetyRadius / Mathf.Tan(0.0174532924f * d2);
				num = Mathf.Max(num, this.maxDistanceToBall);
				float num2 = Mathf.Min(Vector3.Distance(position4, position3), Vector3.Distance(position5, position3));
				num = Mathf.Min(num, num2);
				Vector3 a3 = position2 - position3;
				a3.y = 0f;
				Vector3 position6 = position3 + a3.normalized * num;
				ai.desiredPosition = position3;
				ai.nextPositionUpdate = 0.1f * ai.teamProfile.GetAIValue("GoalieResponse");
				return;
			}
			ai.desiredPosition = this.GetPosBetweenBallAndGoalMouth(ai);
			ai.nextPositionUpdate = 0.1f * ai.teamProfile.GetAIValue("GoalieResponse");
			return;
		}
		else if (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner.ourTeam != ai.controller.ourTeam)
		{
			Vector3 position7 = ai.controller.mother.ball.ourOwner.ourTransform.position;
			Vector3 position8 = ai.controller.mother.ball.ourOwner.ourTransform.position;
			position8.y = 0f;
			Vector3 position9 = ai.ourGoal.ourTransform.position;
			position9.y = 0f;
			if (Vector3.Distance(position8, position9) < this.ultraDanger)
			{
				ai.desiredPosition = ai.controller.mother.ball.ourTransform.position;
				ai.nextPositionUpdate = 0.1f;
				return;
			}
			if (Vector3.Distance(ai.controller.mother.ball.ourOwner.ourTransform.position, ai.ourGoal.ourTransform.position) < this.aggressiveCollectionRadius)
			{
				Vector3 position10 = position2;
				position10.x -= ai.controller.ourGoal.GoalWidthActual / 2f;
				Vector3 position11 = position2;
				position11.x += ai.controller.ourGoal.GoalWidthActual / 2f;
				float d3 = Vector3.Angle(position7 - position10, position7 - position11) / 2f;
				float num = this.safetyRadius / Mathf.Tan(0.0174532924f * d3);
				num = Mathf.Max(num, this.maxDistanceToBall);
				float num2 = Mathf.Min(Vector3.Distance(position10, position7), Vector3.Distance(position11, position7));
				num = Mathf.Min(num, num2);
				Vector3 a3 = -(position7 - position2).normalized;
				Vector3 position12 = position2 - a3.normalized * num;
				ai.desiredPosition = position12 + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0f, 0f);
				ai.nextPositionUpdate = 0.5f * ai.teamProfile.GetAIValue("GoalieResponse");
				return;
			}
			ai.desiredPosition = Vector3.Lerp(position, position2, 0.8f);
			ai.nextPositionUpdate = 0.1f * ai.teamProfile.GetAIValue("GoalieResponse");
			return;
		}
		else
		{
			ai.nextPositionUpdate = 0.2f * ai.teamProfile.GetAIValue("GoalieResponse");
		}
	}
}
