/*
 * Runs one AI player each frame. It steers the controller toward desiredPosition and spreads that
 * position away from teammates' targets. It ticks the current AIState only once the reposition
 * timer set by SetDesiredPosition or StopWhereYouAre has run out. States change through
 * SwitchState, SuggestState (refused while stickyState is set) and PushState, while SuspendState
 * and ResumeState stash and restore a single state for temporary behaviour such as the offside
 * response coroutine. NotifyEvent relays match events, and the query helpers give states
 * ball-relative, pressure, intimidation and score inputs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public delegate void IdleHold(float t);

public class ObjectAI : MonoBehaviour {
    public ObjectController controller;
    public ObjectAwareness awareness;
    public bool isDisabled = false;
    public Vector3 desiredPosition;
    public Vector3 subscribedPosition;
    /// <summary>
    /// Set by SubscribedPositionUpdate; nothing in this class clears it.
    /// </summary>
    public bool spIsDirty = false;
    public string currentStateName = string.Empty;
    public string log = string.Empty;
    public Goal ourGoal;
    public Goal opponentGoal;
    public float lastReposition = 0.0f;
    /// <summary>
    /// Countdown in seconds; the state ticks only once it reaches zero, and keeps ticking every
    /// frame until something sets it positive again.
    /// </summary>
    public float nextPositionUpdate = 0.0f;
    public bool LabelCurrentState = false;
    public GameObject pfbLabel;
    private GameObject ourLabel;
    private GameObject ourLog;
    private float nextPosCount;
    public bool ReportStateChange = false;
    public bool isMarked;
    public int markCountStrikers;
    public int markCountDefenders;
    public TeamProfile teamProfile;
    public TeamCoach coach;
    public bool UseCoach;
    public bool stickyState = false;
    /// <summary>
    /// 1 when no enemy is within 40 units, otherwise whatever Maths.GetFloatAsBetween returns for
    /// the nearest enemy's distance.
    /// </summary>
    public float ClearnessRating;

    private AIState currentState;
    /// <summary>
    /// While this holds a state, SwitchState resumes it instead of switching to the requested one.
    /// </summary>
    private AIState suspendedState;
    private bool offsideActive = false;

    public bool ForceTick = false;

    public int offside;
    public float offsideTime;
    private bool stateWasSticky;
    /// <summary>
    /// Seconds left before GetClearDesiredPosition checks teammates again after nudging the target.
    /// </summary>
    private float ClearDesPosCount;

	// Use this for initialization
	void Start () {
        nextPositionUpdate = 0.0f;
        if (LabelCurrentState) {
            ourLabel = GameObject.Instantiate(pfbLabel);
            ourLabel.transform.parent = this.transform;
            ourLabel.transform.localPosition = new Vector3(2.0f,0.0f,0.0f);
            ourLabel.GetComponent<TextMesh>().text = currentStateName;

            ourLog = GameObject.Instantiate(pfbLabel);
            ourLog.transform.parent = this.transform;
            ourLog.transform.localPosition = new Vector3(2.0f, 0.0f, -1f);
            ourLog.GetComponent<TextMesh>().text = log;
            ourLog.GetComponent<TextMesh>().fontSize = 80;
            ourLog.GetComponent<TextMesh>().color = new Color(1f, 1f, 1f, 0.5f);
        }
	}

    public void LogMessage(string msg) {
        log = msg;
    }
	
    public void SubscribedPositionUpdate(Vector3 pos) {
        subscribedPosition = pos;
        spIsDirty = true;
    }

    /// <summary>
    /// The random delay becomes the tick countdown, so the state is not re-run until the player has
    /// had that long to move.
    /// </summary>
    public void SetDesiredPosition(Vector3 pos, float timeMin,float timeMax) {
        desiredPosition = pos;
        nextPositionUpdate = Random.Range(timeMin, timeMax);
    }

    public void StopWhereYouAre(float minWait, float maxWait) {
        desiredPosition = controller.ourTransform.position;
        nextPositionUpdate = Random.Range(minWait, maxWait);
    }
    /// <summary>
    /// With a free ball or one our team holds, ahead means closer to the opponent goal in z than
    /// the ball is. When an enemy holds it, ahead means closer to our own goal than the ball.
    /// Example: our goal at z 0, opponent goal at 100, free ball at 50, desired at 60: 40 &lt; 50,
    /// so true. If an enemy held that ball, 60 &lt; 50 fails, so false.
    /// </summary>
    public bool isDesiredPositionAheadOfBall() {
        if(ourGoal == null || opponentGoal == null) {
            return false;
        }
        // GetIsOwned is checked first, so ourOwner is only read when the ball has an owner.
        bool ballIsFree = controller.mother.ball.GetIsOwned() == false || (controller.mother.ball.ourOwner.ourTeam == controller.ourTeam);
        Vector3 ballPos = controller.mother.ball.ourTransform.position;

        //Doesn't matter where we look, the OG is always defensive, so no team checks needed
        if (ballIsFree) {
            if (Mathf.Abs(desiredPosition.z - opponentGoal.ourTransform.position.z) < Mathf.Abs(ballPos.z - opponentGoal.ourTransform.position.z)) {
                return true;
            }
        }
        if (!ballIsFree) {
            if (Mathf.Abs(desiredPosition.z - ourGoal.ourTransform.position.z) < Mathf.Abs(ballPos.z - ourGoal.ourTransform.position.z)) {
                return true;
            }
        }

        return false;
    }
    public void KickBall(Vector3 targetPos) {
        Debug.Log("Hello yes this is used.");
    }

    /// <summary>
    /// Compares only the signs of the z velocities; a zero z on either body counts as not opposite.
    /// </summary>
    public bool TravellingInOppositeDirection(Rigidbody a, Rigidbody b) {
       if(a.velocity.z > 0 && b.velocity.z < 0) {
            return true;
        }
        if (a.velocity.z < 0 && b.velocity.z > 0) {
            return true;
        }
        return false;
    }

    public Vector2 GetMoveVector(Vector3 from, Vector3 to) {
        // Negating from-minus-to gives the unit direction from 'from' toward 'to', kept on the x,z
        // plane.
        Vector3 move = (from - to).normalized * -1;
        return new Vector2(move.x, move.z);
    }

    /// <summary>
    /// Ties count as intimidated; only an opponent with a strictly lower Intimidation value returns
    /// false.
    /// </summary>
    public bool IsIntimidated() {

        if(controller.mother.teamManager.teams[controller.enemyTeam].ourTeamProfile.GetAIValue("Intimidation") < teamProfile.GetAIValue("Intimidation")) {
            //Opponent is less intimidating than me, 
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Scans every enemy within 40 units for the nearest one. With none in range the rating is 1;
    /// otherwise the nearest distance is mapped from the 0..40 range onto 0..1 by
    /// Maths.GetFloatAsBetween.
    /// </summary>
    public void CalculateClearnessRating() {
        float maxDist = 40.0f;
        ObjectController closestEnemy = null;
        //Find Closest Pressure
        for (int p = 0; p < controller.theTeamManager.teams[controller.enemyTeam].players.Count; p++) {
            if(Vector3.Distance(controller.theTeamManager.teams[controller.enemyTeam].players[p].ourTransform.position, controller.ourTransform.position) < maxDist) {
                //This player is close
                if(closestEnemy == null) {
                    closestEnemy = controller.theTeamManager.teams[controller.enemyTeam].players[p];
                }
                else {
                    //Check distance comparison
                    if(Vector3.Distance(controller.ourTransform.position,controller.theTeamManager.teams[controller.enemyTeam].players[p].ourTransform.position) < Vector3.Distance(controller.ourTransform.position,closestEnemy.ourTransform.position)) {
                        closestEnemy = controller.theTeamManager.teams[controller.enemyTeam].players[p];
                    }
                }
            }
        }
        //Got Closest Enemy
        if(closestEnemy == null) {
            //This player is clear
            ClearnessRating = 1f;
            return;
        }

        float closestDist = Vector3.Distance(controller.ourTransform.position, closestEnemy.ourTransform.position);
        ClearnessRating = Maths.GetFloatAsBetween(closestDist, 0, maxDist, 0, 1f);
    }

	// Update is called once per frame
	void Update () {
        if (controller.mother.IsTraining()) { return; }
        Debug.DrawLine(this.transform.position, desiredPosition, Color.red);
        if (isDisabled == true) { return; }
        CalculateClearnessRating();
        // A damaged player stops moving and skips both movement and state ticking this frame.
        if (controller.ourHealth.healthState == HealthState.Damaged) {
            LogMessage("Ouch! Tackled.");
            controller.MoveVector = Vector2.zero;
            return;
        }
        if (controller.UnderInputControl == true) {
            //Do nothing? We don't understand what to do with ourselves here.
            return; 
        }
        // Movement runs every frame, but the state only ticks when the reposition countdown has
        // expired.
        bool canTick = HandleMovement_UpdatePos();

        if (canTick) {
            // While waiting for penalty input, only a TakePenalty state is ticked; the gameplay
            // check below then returns before the normal tick.
            if (controller.mother.gameStateMgr.currentGameState == GameState.Penalty_waitingForInput) {
                if(currentStateName == "TakePenalty") {
                    currentState.Update(this);
                }
            }
            if (controller.mother.gameStateMgr.currentGameState != GameState.Gameplay) {
                
                LogMessage("Not in Gameplay Mode");
                return;
            }
            if(AIState.UseMikeAI == true) {
                if (currentState != null) {
                    if (controller.UnderInputControl == false) {
                        LogMessage("Updating AI");
                        currentState.Update(this);
                    }
                }
                else {
                    // With no state, ScrambleForBall is assigned as a fallback, and SwitchState
                    // ticks it at once.
                    if(controller.UnderInputControl == false) {
                        //Error Handle, assign something to do
                        SwitchState(new ScrambleForBall(0));
                    }
                    LogMessage("Didn't update the AI");
                }
            }
        }
        else {
            LogMessage("Failed the update pos check");
        }
	}

    /// <summary>
    /// If a suspended state exists, it is restored and 'next' is dropped without Enter being
    /// called. Otherwise the old state's Exit runs before the new one's Enter, and with tick set
    /// the new state gets one immediate update unless input controls the player.
    /// </summary>
    public void SwitchState(AIState next, bool tick = true) {
        
        if(suspendedState != null) {
            ResumeState();
            return;
        } 
        
        if(currentState != null) {
            currentState.Exit(this);
        }
        next.Enter(this);
        currentState = next;
        currentStateName = currentState.GetType().Name;
        if (ourLabel != null) {
            ourLabel.GetComponent<TextMesh>().text = currentStateName;
        }
        if (tick == true) {
            if(!controller.UnderInputControl)
                currentState.Update(this);
        }
    }
    /// <summary>
    /// Returns whether the suggestion was applied; a sticky state refuses it.
    /// </summary>
    public bool SuggestState(AIState next, bool tick = true) {
        if (stickyState == false) {
            SwitchState(next, tick);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Runs next's Enter and one update, then switches back to the previous state without a tick.
    /// The previous state therefore gets Exit and Enter again.
    /// </summary>
    public void PushState(AIState next) {
        AIState cur = currentState;
        SwitchState(next, true);
        SwitchState(cur, false);
    }

    /// <summary>
    /// Waits offsideTime minus a random 0..4 seconds, so the response can start up to 4 seconds
    /// early, or at once if offsideTime is smaller. It then suspends the current state for
    /// OffsideResponse for 2..3 seconds and resumes. offsideActive stops a second OFFSIDE event
    /// from starting an overlapping timer.
    /// </summary>
    private IEnumerator OffsideResponseTimer() {

        offsideActive = true;
        float moveTime = Random.Range(0f, 4f);
        float timer = 0;
        for (timer = 0; timer < offsideTime - moveTime; timer += Time.deltaTime) {
            yield return 0;
        }

        SuspendState(new OffsideResponse(offside));
        float waitTime = Random.Range(2f, 3f);
        for(timer = 0; timer < waitTime; timer += Time.deltaTime) {
            yield return 0;
        }
        offsideActive = false;
        ResumeState();
    }

    public void NotifyEvent(string notification) {
        if(notification == "OFFSIDE") {
            //notifcation is offside flag.
            //Stop what we are doing and then go back and reset last position
            if (offsideActive == false) {
                StartCoroutine("OffsideResponseTimer");
            }
        }
        // Every other player on every team is offered ScrambleForBall; players with a sticky state
        // ignore it.
        if(notification == "LOSTBALL") {
            for (int i = 0; i < controller.theTeamManager.teams.Count; i++) {
                for (int p = 0; p < controller.theTeamManager.teams[i].players.Count; p++) {
                    if (controller.theTeamManager.teams[i].players[p] != controller) {
                        controller.theTeamManager.teams[i].players[p].aiControl.SuggestState(new ScrambleForBall(0.0f));
                    }
                }
            }

        }
    }

    /// <summary>
    /// No Exit or Enter hooks run. Stickiness is saved and cleared so the temporary state can still
    /// be replaced by suggestions.
    /// </summary>
    public void SuspendState(AIState newState) {
        
        suspendedState = currentState;
        stateWasSticky = stickyState;
        stickyState = false;
        currentState = newState;

        currentStateName = currentState.GetType().Name;
        
    }

    /// <summary>
    /// Restores the stashed state and its stickiness without calling Enter; with nothing stashed it
    /// only refreshes the name and label.
    /// </summary>
    public void ResumeState() {
        if(suspendedState != null) {
            currentState = suspendedState;
            suspendedState = null;
            stickyState = stateWasSticky;
        }
        currentStateName = currentState.GetType().Name;
        if (ourLabel != null) {
            ourLabel.GetComponent<TextMesh>().text = currentStateName;
        }
    }

    /// <summary>
    /// Positive when our team leads, negative when behind, zero when level.
    /// </summary>
    public int ScoreDifference() {
        //Always positive for our team;
        return (controller.theTeamManager.teams[controller.ourTeam].score - controller.theTeamManager.teams[controller.enemyTeam].score);
    }

    /// <summary>
    /// Tackling players neither steer nor tick. In Gameplay the target is re-spaced every frame
    /// before the move vector points toward it, and the player stops within 1 unit of it.
    /// </summary>
    private bool HandleMovement_UpdatePos() {
        if (controller.GetObjectState() == ObjectState.Tackling || controller.GetObjectState() == ObjectState.ImpotentTackling) {
            return false;
        }

        if (controller.mother.gameStateMgr.currentGameState == GameState.Gameplay) {
            desiredPosition = GetClearDesiredPosition();
        }
        if (controller.UnderInputControl == false) {
            Vector3 dir = (this.transform.position - desiredPosition).normalized * -1;
            controller.MoveVector = new Vector2(dir.x, dir.z);
        }
        
        if (Vector3.Distance(this.transform.position,desiredPosition) <= 1) {
            if (controller.GetObjectState() == ObjectState.Tackling || controller.GetObjectState() == ObjectState.ImpotentTackling) {
                //DO NOTHING
            }
            else {
                controller.MoveVector = Vector2.zero;
            }
        }

        // A ScrambleForBall player holding a ball ticks immediately instead of waiting out the
        // countdown.
        if(nextPositionUpdate > 0 && controller.ballManager.ourBall != null) {
            if(currentStateName == "ScrambleForBall") {
                nextPositionUpdate = 0;
            }
        }

        nextPositionUpdate -= (1* Time.deltaTime);
        if (nextPositionUpdate <= 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// After a nudge, the target is frozen for 2 seconds. When any teammate's target is within 8
    /// units, this target moves by up to 5 units randomly on x and z. Since
    /// HandleMovement_UpdatePos stores the result back into desiredPosition, the nudge persists. A
    /// negative team index skips spacing.
    /// </summary>
    private Vector3 GetClearDesiredPosition() {

        if (ClearDesPosCount > 0f) {
            ClearDesPosCount -= (1.0f * Time.deltaTime);
            return desiredPosition;
        }
        if(controller.ourTeam < 0) {
            return desiredPosition;
        }

        for (int i = 0; i < controller.theTeamManager.teams[controller.ourTeam].players.Count; i++) {
            if(controller.theTeamManager.teams[controller.ourTeam].players[i] == controller) { continue; }
            if (Vector3.Distance(controller.theTeamManager.teams[controller.ourTeam].players[i].aiControl.desiredPosition, controller.aiControl.desiredPosition) < 8) {
                ClearDesPosCount = 2.0f;
                return controller.aiControl.desiredPosition + new Vector3(Random.Range(-5f, 5f), 0, Random.Range(-5f, 5f));
            }
        }
        return controller.aiControl.desiredPosition;
    }
}
