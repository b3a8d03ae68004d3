/*
 * Runs a player who is closing down an opponent carrying the ball. On entry it marks the carrier
 * and raises its striker or defender mark count; on exit it undoes both and gives up any formation
 * slot. Each update it keeps a held formation spot, sidesteps when right beside the carrier,
 * chases or tackles when it has an angle, or asks the coach for a new attack angle. If the ball
 * becomes loose, is held by a teammate or is held by this player, it switches to a scramble or
 * dribble state. The holding flag, the last tackle time and the stored carrier persist between
 * updates.
 */
using UnityEngine;

public class AttackStriker : AIState
{
	/// <summary>
	/// Stored at entry so OnExit reverses the counts on the same carrier, even if the ball has
	/// since changed hands.
	/// </summary>
	ObjectAI previousHolder;
	/// <summary>
	/// True after DecideWhereNext subscribed to a formation slot; ClearHoldingPosition resets it.
	/// </summary>
	bool holding;
	float lastTackle;
	/// <summary>
	/// Replaced in OnEnter by a value scaled from the team's Aggression and TackleFear.
	/// </summary>
	float distanceForTackle = 5;

	float tackleCooldownLength = 1;

	public override void OnEnter (ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Entered AttackStriker");
		}
		
        // The ball must have an owner on entry, because that owner's aiControl is used directly.
        ai.controller.mother.ball.ourOwner.aiControl.isMarked = true;
        
        if (ai.controller.ourPlayerType == PlayerType.Striker)
        {
            ai.controller.mother.ball.ourOwner.aiControl.markCountStrikers += 1;
        }
        
        if (ai.controller.ourPlayerType == PlayerType.Defender)
        {
            ai.controller.mother.ball.ourOwner.aiControl.markCountDefenders += 1;
        }
        
        previousHolder = ai.controller.mother.ball.ourOwner.aiControl;

        distanceForTackle = 5*Maths.GetFloatAsBetween(ai.teamProfile.Aggression, 0, 1, 0.5f, 1.5f)*Maths.GetFloatAsBetween(ai.teamProfile.TackleFear, 0, 1, 0.5f, 1.5f);
	}
	
	public override void OnExit (ObjectAI ai)
	{
		if (ai.ReportStateChange)
		{
			Debug.Log("Left AttackStriker");
		}

		previousHolder.isMarked = false;
        
        if (ai.controller.ourPlayerType == PlayerType.Striker)
        {
            previousHolder.markCountStrikers -= 1;
        }
        
        if (ai.controller.ourPlayerType == PlayerType.Defender)
        {
            previousHolder.markCountDefenders -= 1;
        }

        ClearHoldingPosition(ai);
	}
	
	public override void OnUpdate (ObjectAI ai)
	{
		if (holding)
		{
			// A held spot is rechecked against where the ball will be one second ahead. The player
			// stays at the subscribed slot until VerifyPosition accepts that point. For example, a
			// response of 0.5 gives a recheck after 0.5 s.
			if (CheckMaintainHold(ai.controller.mother.ball.ourTransform.position + ai.controller.mother.ball.ourRigidbody.velocity, ai))
			{
                ai.desiredPosition = ai.subscribedPosition;
                ai.spIsDirty = false;
                ai.nextPositionUpdate = 0.2f*(1-ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType))+0.4f;

				return;
			}
		}

			if (ai.controller.mother.ball.ourOwner != null && ai.controller.mother.ball.ourOwner != ai.controller)
			{
				if (Vector3.Distance(ai.controller.ourTransform.position, ai.controller.mother.ball.ourOwner.ourTransform.position) < 2)
				{
					Vector3 travelDirection = new Vector3(ai.controller.mother.ball.ourOwner.MoveVector.x, 0, ai.controller.mother.ball.ourOwner.MoveVector.y) * 3;
                    // Random.Range with int bounds returns −3 to 2, so the sidestep jitter is
                    // whole units around a point 3× the carrier's move vector ahead.
                    ai.SetDesiredPosition(ai.controller.ourTransform.position + travelDirection + new Vector3(UnityEngine.Random.Range(-3,3),0,UnityEngine.Random.Range(-3,3)), 0.5f, 1);
                    ai.nextPositionUpdate = 1f*ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType)+0.3f;

					return;
				}
			}

        if (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner.ourTeam != ai.controller.ourTeam)
        { // Foe has ball
            ObjectController foe = ai.controller.mother.ball.ourOwner;
            Ball ball = foe.mother.ball;

            // The carrier is projected two seconds ahead at its current velocity.
            Vector3 foeProjected = ball.ourTransform.position + (foe.ourRigidbody.velocity * 2);

            if ( (TackleCooldown() == false) && HasTackleAngle(ai.controller.ourTransform.position, ball, 80) )
            { // We could tackle
                if (Vector3.Distance(ai.controller.ourTransform.position, ball.ourTransform.position) > distanceForTackle && VerifyPosition(foeProjected, ai) == true)
                { // We are far away     &&      Its a valid movement option
                    // When far away, the player chases the ball, nudged by one frame of the
                    // carrier's velocity, and rechecks after 0.3 s.
                    ai.desiredPosition = ball.ourTransform.position + (foe.ourRigidbody.velocity * Time.deltaTime);
                    ai.nextPositionUpdate = 0.3f;
                }
                else
                { // We are close        &&      Its not a valid movement option (wall)
                    // The far-but-rejected case also lands in this branch, so the same check sends
                    // it to DecideWhereNext.
                    if (VerifyPosition(foeProjected, ai) == true)
                    { // Its a valid movement option

                        // The linecast only tests the player layer, so other players between this
                        // one and the ball block the tackle, but walls do not.
                        int layerMask = (1 << 9); // 9 is player layer
                        RaycastHit hit;
                        if (!Physics.Linecast(ai.controller.ourTransform.position, ball.ourTransform.position, out hit, layerMask))
                        {// No players in the way
                    ai.controller.tackleController.AIChargeTackle();
                    // The tackle starts a 1 s cooldown and drops any held slot. With a response of
                    // 1, the next update comes after 1.7 s.
                    SetTackleCooldown();
                    ai.nextPositionUpdate = 1.5f*ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType)+0.2f;
                    ClearHoldingPosition(ai);
                        }
                        else
                        { // Players in the way still
                            DecideWhereNext(foeProjected, ai);
                            ai.nextPositionUpdate = 0.2f*ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType)+0.2f;
                        }
                    }
                    else
                    { // Cant tackle
                        DecideWhereNext(foeProjected, ai);
                        ai.nextPositionUpdate = 0.2f*ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType)+0.2f;
                    }
                }
            }
            else
            { // Didnt have tackle angle.
                DecideWhereNext(foeProjected, ai);
                ai.nextPositionUpdate = 0.2f*ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType)+0.2f;
            }
        }
        else if (!ai.controller.mother.ball.GetIsOwned())
		{
			ai.SwitchState(new ScrambleForBall(0), true);
		}
        else if (ai.controller.ballManager.ourBall != null)
        {
            ai.SwitchState(new DribbleTowardsGoal(0), true);
        }
        else if (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner.ourTeam == ai.controller.ourTeam)
        { // Friend has ball
            ai.SwitchState(new ScrambleForBall(0), true);
        }
	}

    public bool CheckMaintainHold(Vector3 projected, ObjectAI ai)
    { // If we are on a line of attack for foe..
        
        // Returns true (keep holding) while VerifyPosition rejects the projected point. Acceptance
        // releases the slot and returns false.
        if (VerifyPosition(projected, ai))
        { // We need to find a new spot.
            ClearHoldingPosition(ai);
            return false;
        }
        else
        { // We can see no reason to leave a position.
            return true;
        }
    }

    public void ClearHoldingPosition(ObjectAI ai)
    {
        holding = false;
        
        // Only strikers and defenders have a formation to leave. Other types just clear the flag.
        if (ai.controller.ourPlayerType == PlayerType.Striker)
        { // We are a striker.
            ai.coach.UnsubscribeToForwardFormation(ai);
        }
        
        if (ai.controller.ourPlayerType == PlayerType.Defender)
        { // We are a defender.
            ai.coach.UnsubscribeToBackFormation(ai);
        }
    }

	public void DecideWhereNext(Vector3 projected, ObjectAI us)
	{
        // If the coach's suggestion is accepted by VerifyPosition, the player only moves there.
        // Otherwise it subscribes to its formation and holds.
        Vector3 bestPos = us.coach.GetNearestAttackAngle(us.controller.ourTransform.position, us, this);

        if (bestPos == us.controller.ourTransform.position)
        {
            Debug.Log("Churning");
        }

        us.desiredPosition = bestPos;

		if (VerifyPosition(us.desiredPosition, us))
		{
			return;
		}
        
        if (us.controller.ourPlayerType == PlayerType.Striker)
		{ // We are a striker.
            us.coach.SubscribeToForwardFormation(us);
		}
        
        if (us.controller.ourPlayerType == PlayerType.Defender)
		{ // We are a defender.
            us.coach.SubscribeToBackFormation(us);
		}

        holding = true;
        us.LogMessage("Holding position.");
	}

    public bool TackleCooldown()
    {
        // Uses real time, so bullet time does not lengthen the 1 s cooldown. Because lastTackle
        // starts at 0, the cooldown also applies during the first second after startup.
        if (Time.realtimeSinceStartup  - lastTackle < tackleCooldownLength)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    public void SetTackleCooldown()
    {
        lastTackle = Time.realtimeSinceStartup;
    }
}
