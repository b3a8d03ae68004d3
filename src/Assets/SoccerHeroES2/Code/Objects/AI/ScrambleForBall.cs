/*
 * Runs the AI of a player without the ball. It chases a loose ball, or once someone owns the ball
 * it switches to the state that fits the owner and this player's role. A delay given at
 * construction holds off every decision, and PassBall in the ball manager uses it so that
 * opponents react late to a pass. While the ball is loose, players too far down their team's order
 * take a spot assigned by the coach, and OnExit releases that subscription.
 */
using UnityEngine;
using System;

public class ScrambleForBall : AIState
{
	private float delay;
	/// <summary>
	/// Set when the coach subscription is taken, so it is taken at most once per state instance and
	/// released only if it was taken.
	/// </summary>
	private bool subbed;

	public ScrambleForBall(float withDelay = 0f)
	{
		this.delay = withDelay;
		
	}

	public override void OnEnter(ObjectAI ai)
	{
		if(ai.ReportStateChange)
			Debug.Log ("Entered Scramble");
		
	}

	public override void OnExit(ObjectAI ai)
	{
		if (ai.ReportStateChange)
			Debug.Log ("Left Scramble");

		if (subbed)
		{
			ai.coach.UnsubscribeToAttackRoute(ai);
			ai.coach.UnsubscribeToBackFormation(ai);
		}
	}

	public override void OnUpdate(ObjectAI ai)
	{
		// The delay counts down in scaled time, and no other decision runs until it reaches zero.
		if (delay > 0f)
		{
			ai.LogMessage ("Delay: " + delay);
			delay -= Time.deltaTime;
			return;
		}

		if (ai.controller.ourPlayerType == PlayerType.Goalie)
		{
			ai.SwitchState(new GoalieState());
			return;
		}

		// A human-controlled player keeps this state, but the AI makes no moves for it.
		if (ai.controller.UnderInputControl)
		{
			return;
		}

		if (ai.controller.mother.ball.GetIsOwned() == false)
		{
			int teamMatesNearer = 0;
			float distance = Vector3.Distance(ai.controller.ourTransform.position, ai.controller.mother.ball.ourTransform.position);
			// Counts teammates strictly closer to the ball and skips those that cannot own it;
			// this player's own distance is equal rather than smaller, so it is never counted.
			foreach (ObjectController p in ai.controller.theTeamManager.teams[ai.controller.ourTeam].players)
			{
				if (p.ballManager.CanOwnBall == false)	continue;
				
				// Runs once per teammate, but canStartSprint stops repeats; a sprint starts when
				// an opponent is closest to the ball and we are our team's closest, or on a fresh
				// touch.
				if (
					(ai.controller.mother.ball.closestPlayer.ourTeam != ai.controller.ourTeam) && 
					ai.controller.isClosestToBall && 
					ai.controller.objectSprint.canStartSprint
					)
				{
					ai.controller.objectSprint.AIStartSprint();
				}
				
				if (ai.controller.mother.ball.isFreshTouch && 
					ai.controller.objectSprint.canStartSprint
				   )
				{
					ai.controller.objectSprint.AIStartSprint();
				}

				if (Vector3.Distance(p.ourTransform.position, ai.controller.mother.ball.ourTransform.position) < distance)
					teamMatesNearer++;
			}
			// Chase when fewer than three teammates are nearer or we are closest; e.g. the
			// third-nearest still chases, the fourth does not.
			if (teamMatesNearer < 3 || ai.controller.isClosestToBall)
			{
				// Aims at the ball's ground position plus 2 units along its direction of travel,
				// to meet it ahead of where it is now.
				ai.desiredPosition = new Vector3(ai.controller.mother.ball.ourTransform.position.x, 
				                                 0f, 
				                                 ai.controller.mother.ball.ourTransform.position.z) + 
					ai.controller.mother.ball.ourRigidbody.velocity.normalized * 2;
				ai.nextPositionUpdate = UnityEngine.Random.Range(.05f,.1f) * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
			}
			else
			{
				if (ai.UseCoach && subbed == false)
				{
					subbed = true;
					// The attack route is tried first, and the back formation only when that
					// subscription is refused.
					if (ai.coach.SubscribeToAttackRoute(ai) == false)
						ai.coach.SubscribeToBackFormation(ai);
				}
				ai.desiredPosition = ai.subscribedPosition;
				ai.spIsDirty	= false;
				// Next decision lands between 0 and 1 + 2 × Spread seconds away.
				ai.nextPositionUpdate = UnityEngine.Random.Range(0f, 1f) + 2.0f * UnityEngine.Random.Range(0f, ai.teamProfile.Spread);
				return;
			}
		}
		else
		{
			// The ball is owned from here; this branch is our own possession, where strikers
			// dribble and blockers pass at once, while other types fall through to the timing
			// update at the end.
			if (ai.controller.ballManager.ourBall != null)
			{
				ai.LogMessage("Got the ball! :O");
				if (ai.controller.ourPlayerType == PlayerType.Striker)
				{
					ai.SwitchState(new DribbleTowardsGoal(0f));
					ai.nextPositionUpdate = 0.2f * ai.teamProfile.GetAIValue("StrikerResponse");
					return;
				}
				else if (ai.controller.ourPlayerType == PlayerType.Blocker)
				{
					ai.SwitchState(new PassBall(ai, true));
					ai.nextPositionUpdate = 0.2f * ai.teamProfile.GetAIValue("BlockerResponse");
					return;
				}	
			}
			else
			{
				// A teammate owns the ball, so move into the support state for this role.
				if (ai.controller.mother.ball.ourOwner.ourTeam == ai.controller.ourTeam)
				{
					if (ai.controller.ourPlayerType == PlayerType.Striker)
					{
						ai.SwitchState(new SupportStriker(false));
						ai.nextPositionUpdate = 0.2f * ai.teamProfile.GetAIValue("StrikerResponse");
					}
					else if (ai.controller.ourPlayerType == PlayerType.Blocker)
					{
						ai.SwitchState(new SupportStrikerAsDefender(false));
						ai.nextPositionUpdate = 0.2f * ai.teamProfile.GetAIValue("BlockerResponse");
					}

					return; 
				}
				else
				{
					if (ai.controller.mother.ball.ourOwner.ourPlayerType == PlayerType.Goalie)
					{	
						ai.SwitchState(new BlockAttackers());
						return;
					}

					if (ai.controller.ourPlayerType == PlayerType.Striker)
					{
						// An opposing carrier with no striker marking it is always attacked;
						// otherwise the chance is Aggression squared, e.g. 0.7 gives 0.49, and the
						// rest block.
						if (ai.controller.mother.ball.ourOwner.aiControl.markCountStrikers == 0)
						{
							ai.SwitchState(new AttackStriker());
						}
						else if (UnityEngine.Random.Range (0f, 1f) < ai.teamProfile.Aggression * ai.teamProfile.Aggression)
						{
							ai.SwitchState(new AttackStriker());
						}
						else
						{
							ai.SwitchState(new BlockAttackers());
						}
						return;
					}
					
					else if (ai.controller.ourPlayerType == PlayerType.Blocker)
					{
						// A blocker attacks a carrier no defender marks; otherwise it marks the
						// first unmarked enemy striker, other than the carrier, within half the
						// pitch diameter of our goal, and attacks the carrier if none qualifies.
						if (ai.controller.mother.ball.ourOwner.aiControl.markCountDefenders == 0)
						{
							ai.SwitchState(new AttackStriker());
							return;
						}
						foreach (ObjectController p in ai.controller.theTeamManager.teams[ai.controller.enemyTeam].players)
						{
							if (p.ourPlayerType == PlayerType.Striker && 
							    p.aiControl.isMarked == false &&
							    p != ai.controller.mother.ball.ourOwner && 
							    Vector3.Distance(p.ourTransform.position, 
							                     ai.controller.ourGoal.ourTransform.position) 
							    < p.mother.pitchManager.PitchDiameter / 2.0f)
							{
								ai.SwitchState(new MarkPlayer(p));
								return;
							}
						}
						ai.SwitchState(new AttackStriker());
						return;
					}
				}
			}
			ai.nextPositionUpdate = UnityEngine.Random.Range(.1f,.4f) * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
			return;
		}
	}
}
