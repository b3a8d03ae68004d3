/*
 * Moves one player body and keeps its ObjectState in step with health, confusion and kicking. Each
 * frame Update reads input into MoveVector for the human-controlled player, while ObjectAI sets it
 * for the others. Move turns that vector into a facing direction and a rigidbody velocity scaled
 * by CalculateSpeed. Facing snaps to one of eight ObjectDir values from the vector's angle.
 * Collisions while Tackling play effects, apply damage and can award penalties through the game
 * state manager.
 */
using UnityEngine;
using System.Collections.Generic;

public enum ObjectState {
    Running,Idle,ChargingKick,ChargingTackle,Kicking,Tackling,PreTacking,WaitingForTackle,OutOfBounds,ImpotentTackling,Damaged,Confused,Cutscene,Celebrating,Dejected,Kissing,Dashing
}

public class ObjectController : MonoBehaviour {

    public Mother mother;
    public float Speed = 6.0f;
    public float Deadzone = 0.3f;
    public Transform ourTransform;
    public Rigidbody ourRigidbody;
    public ObjectDir ourDir;
    public float Angle;
    public Health ourHealth;
    public ObjectJumpController jumpController;
    public ObjectBallManager ballManager;
    public BodyHolder bodyHolder;
    public ObjectAI aiControl;
    public ObjectTackleController tackleController;
    public Collider ourCollider;
    public ObjectFOV ourFOV;
    public ObjectAnimationController animController;
    public Confusion confusion;
    public ObjectDash objectDash;
    public ObjectDive objectDive;
    public SlowPatchManager slowPatchMgr;
    public ObjectSprint objectSprint;
    public ObjectMouseLook mouseLook;
    public MeshRenderer ourShadow;
    public KickBar kickBar;
    public KickBar tackleBar;
    public Vector2 MoveVector;
    public int ourTeam;
    public int enemyTeam;
    public int ourNumber;
    public ObjectState objectState;
    public PlayerType ourPlayerType;
    public bool UnderInputControl = true;
    public bool isClosestToBall;
    public TeamManager theTeamManager;
    public Color jerseyColour;
    public Color skinColour;
    public Color hairColour;
    public Goal ourGoal;
    public Goal opponentGoal;
    public int currentZone;
    public float OverallGameSpeed = 1f;
    public float ourCutsceneRunSpeed;
    public ParticleSystem playerImpact;
    public ParticleSystem minorPlayerImpact;
    public ParticleSystem footsteps;
    public List<ParticleSystem> BloodImpacts;
    public ParticleSystem BloodPuddle;
    public ParticleSystem rainRunningFX;
    private bool kickSpeedMulti;

    /// <summary>
    /// enemyTeam is 1 only for team 0; every other index, including negative ones, gets 0. The
    /// player ends in Idle with a random cutscene run speed between 28 and 32.
    /// </summary>
    public void Setup(Mother m, KickBar k, KickBar tb, int team, Color jerseyCol, PlayerType t, TeamManager teammgr, Color skinCol, Color hairCol) {
        mother = m;
        kickBar = k;
        tackleBar = tb;
        bodyHolder.SetColours(jerseyCol, skinCol, hairCol);
        jerseyColour = jerseyCol;
        skinColour = skinCol;
        hairColour = hairCol;

        ourTeam = team;
        if(ourTeam == 0) {
            enemyTeam = 1;
        }
        else {
            enemyTeam = 0;
        }

        ourPlayerType = t;
        theTeamManager = teammgr;
        ourCutsceneRunSpeed = Random.Range(28f, 32f);
        SetObjectState(ObjectState.Idle);
    }

    public void SetObjectState(ObjectState s) {
        objectState = s;
    }

    public ObjectState GetObjectState() {
        return objectState;
    }
	
	// Update is called once per frame
	void Update () {
        // Pausing stops effects as well; a zero time scale still updates effect emission but stops
        // state changes and movement.
        if (mother.pauseManager.GetIsPaused()) { return; }

        if(GetObjectState() == ObjectState.Running) {
            footsteps.enableEmission = true;
        }
        else {
            footsteps.enableEmission = false;
        }
        if(ourRigidbody.velocity.magnitude >= 1f && mother.weatherManager.IsRaining()) {
            //running through the rain
            rainRunningFX.enableEmission = true;
        }
        else {
            rainRunningFX.enableEmission = false;
        }

        if (Time.timeScale == 0) { return; }
        // Damage and confusion force their own state and skip Move. Recovery to Idle happens only
        // on Healthy or NotConfused, so any other health or confusion value keeps the player
        // locked.
        if(ourHealth.healthState == HealthState.Damaged) {
            if(GetObjectState() != ObjectState.Damaged) {
                SetObjectState(ObjectState.Damaged);
            }
            return;
        }
        else {
            if(ourHealth.healthState == HealthState.Healthy && GetObjectState() == ObjectState.Damaged) {
                SetObjectState(ObjectState.Idle);
            }
        }
        if(confusion.confusionState == ConfusionState.Confused) {
            if(GetObjectState() != ObjectState.Confused) {
                SetObjectState(ObjectState.Confused);
            }
            return;
        }
        else {
            if (confusion.confusionState == ConfusionState.NotConfused && GetObjectState() == ObjectState.Confused) {
                SetObjectState(ObjectState.Idle);
            }
        }
        if (mother.gameStateMgr.currentGameState == GameState.Gameplay || mother.gameStateMgr.currentGameState == GameState.Penalty_waitingForInput) {
            if (UnderInputControl == true) {
                // Raw axes fill x and y; converting the Vector3 to the Vector2 MoveVector drops
                // the zero z.
                MoveVector = new Vector3(mother.inputManager.GetHorizontalValueRaw(), mother.inputManager.GetVerticalValueRaw(), 0);
            }
        }
        Move();
    }

    private void Move() {
        // Only these four states allow movement; in any other state the rigidbody keeps its
        // current velocity.
        if(GetObjectState() == ObjectState.Running || GetObjectState() == ObjectState.Idle || GetObjectState() == ObjectState.ChargingKick || GetObjectState() == ObjectState.ChargingTackle) { } else { return; }

        if (MoveVector.magnitude > Deadzone) {
            // Human players only turn during gameplay or penalty input, AI players turn in any
            // game state.
            if (mother.gameStateMgr.currentGameState == GameState.Gameplay || mother.gameStateMgr.currentGameState == GameState.Penalty_waitingForInput) {
                if (UnderInputControl == true) {
                    SetObjectDirection(MoveVector);
                }
            }
            if (UnderInputControl == false) {
                SetObjectDirection(MoveVector);
            }
            
        }
        // While a kick or tackle charges, horizontal velocity gets a single boost (x2.2, or x1.5
        // for a tackle), latched by kickSpeedMulti until the charge ends. For example, (4,0,3)
        // becomes (8.8,0,6.6) for a kick. MoveVector is ignored until then.
        if((ballManager.kicking && ballManager.GetInForcedKick() == false) || tackleController.chargingTackle == true) {
            if(kickSpeedMulti == false) {
                float rWeight = 2.2f;
                if(tackleController.chargingTackle) {
                    rWeight = 1.5f;
                }
                Vector3 rv = ourRigidbody.velocity;
                rv.x = rv.x * rWeight;
                rv.z = rv.z * rWeight;
                ourRigidbody.velocity = rv;
                kickSpeedMulti = true;
            }
            
            return;
        }
        else {
            kickSpeedMulti = false;
        }
        if (ballManager.postKickCooldown) { return; }
            // Vertical velocity is kept so jumps and gravity still act. The state drops to Idle
            // when the resulting speed is under 0.1.
            Vector2 movement = MoveVector * CalculateSpeed();
            ourRigidbody.velocity = new Vector3(movement.x, ourRigidbody.velocity.y, movement.y);
            SetObjectState(ObjectState.Running);
            if (ourRigidbody.velocity.magnitude < 0.1f) {
                SetObjectState(ObjectState.Idle);
            }
    }

    /// <summary>
    /// Outside Gameplay, the cutscene speed is returned untouched. Otherwise base speed is scaled
    /// by sprint, slow patches and the team's Speed value (0.6 for a negative team). Jumping and
    /// holding the ball then apply a final factor and return early. Example: Speed 6, game speed 1,
    /// no sprint, slow factor 1, team Speed 1, holding the ball gives 6 x 0.4 = 2.4.
    /// </summary>
    private float CalculateSpeed() {
        float s = Speed * mother.teamManager.OverallGameSpeed;      //Probably don't need the game speed anymore, but TEAM BASED SPEED
        if (mother.gameStateMgr.currentGameState != GameState.Gameplay) {
            return ourCutsceneRunSpeed;
        }

        if (objectSprint.isSprinting == true) {
            s = s * objectSprint.GetSprintBoostAmount();
        }
        s = s * slowPatchMgr.SlowestAmount;
        if (ourTeam >= 0) {
            s = s * theTeamManager.teams[ourTeam].ourTeamProfile.GetAIValue("Speed");
        }
        else {
            s = s * 0.6f;
        }
        
        if(jumpController.inJump == true) {
            s = s * 0.3f;
            return s;
        }

        if(ballManager.ourBall != null) {
            s = s * 0.4f;
            return s;
        }
        // In slow motion, a goalie without the ball uses the team's GoalieSpeedMultiplier, but
        // only for team indices above 0. Otherwise a goalie moves at double speed while nobody
        // owns the ball.
        if(Time.timeScale < 1.0f && ourPlayerType == PlayerType.Goalie && ballManager.ourBall == null && ourTeam > 0) {
            return s * mother.teamManager.teams[ourTeam].ourTeamProfile.GetAIValue("GoalieSpeedMultiplier");
        }
        if (ourPlayerType == PlayerType.Goalie) {
            if (!mother.ball.GetIsOwned()) {
                s = s * 2.0f;
            }
        }
        return s;
    }

    public void ForceObjectDirDirectAndInstant(ObjectDir d) {
        ourDir = d;
        animController.UpdateBodyManagers();
        MoveVector = Vector2.zero;  //So we don't change it after setting it
    }

    /// <summary>
    /// Atan2 gives degrees in -180..180, and each AnglePrettyMuch window is 40 degrees wide around
    /// a 45-degree step, leaving 5-degree gaps. An angle of 22.5 misses both 0 (needs under 20) and
    /// 45 (needs over 25), so ourDir keeps its previous value.
    /// </summary>
    public void SetObjectDirection(Vector3 currentInput) {
        Angle = Mathf.Atan2(currentInput.y, currentInput.x) * Mathf.Rad2Deg;

        if (AnglePrettyMuch(90)) {
            ourDir = ObjectDir.Up;
        }
        if (AnglePrettyMuch(-90)) {
            ourDir = ObjectDir.Down;
        }
        if (AnglePrettyMuch(0)) {
            ourDir = ObjectDir.Right;
        }
        if (AnglePrettyMuch(180) || AnglePrettyMuch(-180)) {
            ourDir = ObjectDir.Left;
        }
        if (AnglePrettyMuch(45)) {
            ourDir = ObjectDir.UpRight;
        }
        if (AnglePrettyMuch(-45)) {
            ourDir = ObjectDir.DownRight;
        }
        if (AnglePrettyMuch(135)) {
            ourDir = ObjectDir.UpLeft;
        }
        if (AnglePrettyMuch(-135)) {
            ourDir = ObjectDir.DownLeft;
        }
    }

    /// <summary>
    /// Up is 0, turning left is positive and right negative; any unmatched direction gives 0.
    /// </summary>
    public float AngleFromOurDir() {
        switch (ourDir) {
            case ObjectDir.Up:
                return 0;
            case ObjectDir.Down:
                return 180;
            case ObjectDir.Left:
                return 90;
            case ObjectDir.Right:
                return -90;
            case ObjectDir.UpRight:
                return -45;
            case ObjectDir.DownRight:
                return -135;
            case ObjectDir.UpLeft:
                return 45;
            case ObjectDir.DownLeft:
                return 135;
        }
        return 0;
    }

    public void LookAt(Vector3 pos) {
        // World x,z go into the x,y that SetObjectDirection reads, so a target further along world
        // +z faces Up.
        Vector3 dir = (pos - ourTransform.position).normalized;
        Vector3 dirV2 = new Vector3(dir.x, dir.z,0f);
        SetObjectDirection(dirV2);
    }

    public void SetDirDirectly(ObjectDir d) {
        ourDir = d;
    }

    /// <summary>
    /// Both bounds are strict, so an angle exactly 20 degrees off fails.
    /// </summary>
    private bool AnglePrettyMuch(float toTest) {
        float angleThreshold = 20;
        if (toTest > (Angle - angleThreshold) && toTest < (Angle + angleThreshold)) {
            //We are within range
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only an object in the Tackling state reacts. The returns below leave it Tackling; every
    /// other path ends in ImpotentTackling.
    /// </summary>
    void OnCollisionEnter(Collision other) {
        if(GetObjectState() != ObjectState.Tackling) {
            return;
        }
        if(other.collider.gameObject.layer == LayerMask.NameToLayer("Player")) {
            AudioController.Play("PlayerHit");
            Instantiate(playerImpact, other.gameObject.transform.position, Quaternion.Euler(new Vector3(90, 0, 0)));
                if (mother.skinMgr.ourSkinMode == SkinMode.DeathBall) {
                    //SPAWN BLOOOD
                    if (Random.value > 0.6f) {
                        AudioController.Play("BoneBreak");
                    }
                    
                    if (Random.value > 0.2f) {
                        AudioController.Play("Grunt");
                    }
                Instantiate(BloodImpacts[Random.Range(0,BloodImpacts.Count)], other.gameObject.transform.position, Quaternion.Euler(new Vector3(-90, 0, 0)));
                    Instantiate(BloodPuddle, other.gameObject.transform.position, Quaternion.Euler(new Vector3(0, 0, 0)));
                }
            ObjectController tackled = other.gameObject.GetComponent<ObjectController>();
            if(tackled != null) {
                // In slow motion no damage, penalty or stop is applied.
                if (Time.timeScale != 1) { 
                    return;
                }
                // A tackled player without the ball and the tackler are each damaged by their own
                // velocity.
                if (tackled.ballManager.ourBall == null) {
                        Vector3 ourImpact = ourRigidbody.velocity;
                        Vector3 theirImpact = tackled.ourRigidbody.velocity;

                        ourHealth.Damage(ourImpact);
                        tackled.ourHealth.Damage(theirImpact);
                }
                // Hitting an opposing goalie always gives a penalty, whether or not the goalie has
                // the ball.
                if (tackled.ourPlayerType == PlayerType.Goalie && tackled.ourTeam != ourTeam) {
                    mother.gameStateMgr.DoPenalty(this, tackled, "Rule 14(f): 'GOLDKEEPERS are precious'");
                    mother.teamManager.teams[ourTeam].Penalties += 1;
                    //Penalty on this player for hard tackling Goldkeeper
                    return;
                }
                
                if (tackled.ballManager.ourBall == null && tackled.ourTeam != ourTeam) {
                    //Make sure this player has no ball, and they are not on our team
                    float nearBallDistance = 5f;
                    // An enemy who still has hadBallTimer running, or is within 5 units of the
                    // ball, is damaged again and stopped with no penalty; any other ball-less
                    // enemy earns the tackler a penalty.
                    if(tackled.ballManager.hadBallTimer > 0f || Vector3.Distance(tackled.ourTransform.position, tackled.mother.ball.ourTransform.position) < nearBallDistance) {
                        //If the other player has only just lost the ball ORIGINALLY, do no pen
                        tackled.ourHealth.Damage(tackled.ourRigidbody.velocity);
                        tackled.ourRigidbody.velocity = Vector3.zero;
                        return;
                    }
                    else {
                        mother.gameStateMgr.DoPenalty(this, tackled, "Rule 47(c): 'Thou Shalt not Tackle a No-baller'");
                        mother.teamManager.teams[ourTeam].Penalties += 1;
                        return;
                    }
                    
                }
                
                // A ball carrier or a teammate is simply stopped dead.
                tackled.ourRigidbody.velocity = Vector3.zero;
            }
        }
        SetObjectState(ObjectState.ImpotentTackling);
        return;
    }
}
