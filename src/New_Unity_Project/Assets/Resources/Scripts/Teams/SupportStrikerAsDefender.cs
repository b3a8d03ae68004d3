/*
 * Runs one AIState for a player who supports a teammate holding the ball by hanging back as a
 * defender. OnEnter works out which way along z the team attacks and randomises spacing from the
 * team profile's Spread. It then asks the coach for an attack-route slot and falls back to the
 * back formation if that fails. OnUpdate hands off to DribbleTowardsGoal or ScrambleForBall when
 * possession changes. Otherwise it moves the player to the coach's subscribed position, or to a
 * ChooseRandomPosition spot that trails the ball owner inside our half. OnExit drops both coach
 * subscriptions.
 */
using UnityEngine;

public class SupportStrikerAsDefender : AIState
{
    /// <summary>
    /// While true and the ball is loose, OnUpdate stays in this state instead of switching to
    /// ScrambleForBall; the first frame the ball is owned clears it for good.
    /// </summary>
    private bool hypothetical = false;
    /// <summary>
    /// True when the opponent goal sits at lower z than the centre, so ChooseRandomPosition negates
    /// its sampled offsets to keep them behind the owner.
    /// </summary>
    private bool movingDown = false;

    /// <summary>
    /// Sampled z offsets from the ball owner run from minBehind up to maxAhead, in the attacking
    /// direction.
    /// </summary>
    private float maxAhead = 0f;
    private float minBehind = -50;
    /// <summary>
    /// Half-width of the random x shift around the player's current x.
    /// </summary>
    private float maxLateralChange = 40;
    /// <summary>
    /// Closest distance a chosen spot may be to the ball owner, for the first 100 tries of the
    /// search.
    /// </summary>
    private float minDistanceToBall = 30;
    /// <summary>
    /// Without a coach, repositioning only happens while the ball is within this distance of our
    /// own goal.
    /// </summary>
    private float defenceDistance = 30;

    public SupportStrikerAsDefender(bool hyp = false)
    {
        hypothetical = hyp;
    }

    public override void OnEnter(ObjectAI ai)
    {
        if (ai.ReportStateChange)
            Debug.Log("Entered SupportStrikerAsDefender");

        // Lets samples reach a full pitch radius behind the owner; a diameter of 200 gives
        // minBehind -100.
        minBehind = -ai.controller.mother.pitchManager.PitchDiameter / 2;

        Vector3 opponentGoalPos = ai.opponentGoal.ourTransform.position;

        if (opponentGoalPos.z < ai.controller.mother.pitchManager.CentrePoint.position.z)
        {
            movingDown = true;
        }

        // With Spread 0.5, draws of 0.3 and 0.2 give maxLateralChange 40 + 6 = 46 and
        // minDistanceToBall 30 - 10 * 0.8 = 22.
        maxLateralChange += 20 * Random.Range(0f, ai.teamProfile.Spread);
        minDistanceToBall -= 10 * (1 - Random.Range(0f, ai.teamProfile.Spread));

        if (ai.UseCoach == true)
        {
            if (!ai.coach.SubscribeToAttackRoute(ai))
            {
                ai.coach.SubscribeToBackFormation(ai);
            }
        }
    }

    public override void OnExit(ObjectAI ai)
    {
        if (ai.ReportStateChange)
            Debug.Log("Left SupportStrikerAsDefender");

        if (ai.UseCoach == true)
        {
            ai.coach.UnsubscribeToAttackRoute(ai);
            ai.coach.UnsubscribeToBackFormation(ai);
        }
    }

    public override void OnUpdate(ObjectAI ai)
    {
        //Pack it in if we get any possession:
        if (ai.controller.mother.ball.GetIsOwned() &&
            ai.controller.mother.ball.ourOwner == ai.controller)
        {
            // Returns at once so nothing below acts on the state being left.
            ai.SwitchState(new DribbleTowardsGoal());
            return;
        }

        //If we're just using this state hypothetically, then don't update our position
        //unless the ball has switched possession:
        if (hypothetical && ai.controller.mother.ball.GetIsOwned())
        {
            hypothetical = false;
        }

        //If the ball is not owned, or owned by another one of our guys - then move to a new position:
        if ((hypothetical && !ai.controller.mother.ball.GetIsOwned()) ||
            (ai.controller.mother.ball.GetIsOwned() && ai.controller.mother.ball.ourOwner.ourTeam == ai.controller.ourTeam
            && ai.controller.mother.ball.ourOwner != ai.controller))
        {
            if (ai.UseCoach)
            {
                // With a coach, the subscribed slot is taken as is; the next update delay is 0 to
                // 1 plus up to 2 times Spread.
                ai.desiredPosition = ai.subscribedPosition;
                ai.spIsDirty = false;
                ai.nextPositionUpdate = Random.Range(0f, 1f) + (2f * Random.Range(0f, ai.teamProfile.Spread));
                return;
            }

            if (Vector3.Distance(ai.controller.mother.ball.ourTransform.position, ai.ourGoal.ourTransform.position) < defenceDistance)
            {
                // A hypothetical support near our goal has no owner to measure against, so it
                // keeps its place.
                if (hypothetical)
                    return;

                ObjectController ballOwner = ai.controller.mother.ball.ourOwner;

                // Too close to the owner: pick a new spot and wait 1 to 2 plus a Spread-scaled
                // extra.
                if (Vector3.Distance(ai.controller.ourTransform.position, ballOwner.ourTransform.position) < minDistanceToBall)
                {
                    ai.desiredPosition = ChooseRandomPosition(ai);
                    ai.nextPositionUpdate = Random.Range(1f, 2f) + (2f * Random.Range(0f, ai.teamProfile.Spread));
                    return;
                }

                if (!CanSeePlayerFrom(ai.controller.ourTransform.position, ballOwner))
                {
                    ai.desiredPosition = ChooseRandomPosition(ai);
                    ai.nextPositionUpdate = (Random.Range(1f, 2f) + (2f * Random.Range(0f, ai.teamProfile.Spread)))
                                                * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
                    return;
                }

                // Example with minBehind -100 and maxAhead 0: the spot is kept while diff stays in
                // [-95, -5], so diff -3 is too level with the owner and triggers a new spot.
                if (!movingDown)
                {
                    float diff = ai.controller.ourTransform.position.z - ballOwner.ourTransform.position.z;

                    if (diff < (minBehind + 5) || diff > (maxAhead - 5))
                    {
                        ai.desiredPosition = ChooseRandomPosition(ai);
                    }
                }
                else
                {
                    float diff = ballOwner.ourTransform.position.z - ai.controller.ourTransform.position.z;

                    if (diff < (minBehind + 5) || diff > (maxAhead - 5))
                    {
                        ai.desiredPosition = ChooseRandomPosition(ai);
                    }
                }

                ai.nextPositionUpdate = (Random.Range(1f, 2f) + (2f * Random.Range(0f, ai.teamProfile.Spread)))
                                         * ai.teamProfile.ResponseMultiplier(ai.controller.ourPlayerType);
                return;
            }
        }

        // Reached when nothing above returned: a loose ball ends non-hypothetical support, and so
        // does an opponent winning it.
        if (!hypothetical && !ai.controller.mother.ball.GetIsOwned())
        {
            ai.SwitchState(new ScrambleForBall());
        }
        else if (ai.controller.mother.ball.GetIsOwned() &&
            ai.controller.mother.ball.ourOwner.ourTeam != ai.controller.ourTeam)
        {
            ai.SwitchState(new ScrambleForBall());
        }
    }

    /// <summary>
    /// Samples points a random distance behind the owner along z, shifted sideways from our current
    /// x, until the point passes every check.
    /// </summary>
    public Vector3 ChooseRandomPosition(ObjectAI ai)
    {
        ObjectController ballOwner = ai.controller.mother.ball.ourOwner;

        float ownerZ = ballOwner.ourTransform.position.z;

        Vector3 oldPos = ai.controller.ourTransform.position;

        float newZ = Random.Range(minBehind, maxAhead);

        if (movingDown)
            newZ *= -1;

        newZ += ownerZ;

        Vector3 newPos = new Vector3(oldPos.x + Random.Range(-maxLateralChange, maxLateralChange), oldPos.y, newZ);

        int emergency = 0;

        // After 100 tries the distance rule is dropped. After more than 200 tries the loop stops
        // with the last sample, even if it fails the checks.
        while (!PositionIsOnPitch(ai.controller.mother.pitchManager, newPos) ||
                (emergency < 100 && Vector3.Distance(newPos, ballOwner.ourTransform.position) < minDistanceToBall) ||
                !CanSeePlayerFrom(newPos, ballOwner) || !AreaIsClearOfPlayers(newPos, Maths.GetFloatAsBetween(ai.teamProfile.GetAIValue("TackleFear"), 0, 1, 6, 4)) ||
                !PositionInOurHalf(newPos, ai))
        {
            newZ = Random.Range(minBehind, maxAhead);

            if (movingDown)
                newZ *= -1;

            newZ += ownerZ;

            newPos = new Vector3(oldPos.x + Random.Range(-maxLateralChange, maxLateralChange), oldPos.y, newZ);

            if (emergency++ > 200)
                break;
        }

        // An off-pitch leftover is replaced by the player's current position, so the player stays
        // put.
        if (!PositionIsOnPitch(ai.controller.mother.pitchManager, newPos))
            return ai.controller.ourTransform.position;

        return newPos;
    }

    bool PositionInOurHalf(Vector3 pos, ObjectAI ai)
    {
        Vector3 ourGoalPos = ai.ourGoal.ourTransform.position;
        // Both z values must fall on the same side of the centre as our goal.
        return (ourGoalPos.z < ai.controller.mother.pitchManager.CentrePoint.position.z) ==
                (pos.z < ai.controller.mother.pitchManager.CentrePoint.position.z);
    }

    bool PositionIsOnPitch(PitchManager p, Vector3 pos)
    {
        // The pitch is treated as a circle: on it means within half the diameter of the centre
        // point.
        return (pos - p.CentrePoint.position).magnitude < p.PitchDiameter / 2;
    }
}
