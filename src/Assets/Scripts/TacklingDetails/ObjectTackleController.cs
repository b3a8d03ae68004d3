/*
 * Drives a player's slide tackle from charge to release. A human player holds Tackle to build
 * TackleStrength under slight bullet time. Releasing the button, or reaching maxTackleStrength,
 * fires the tackle through DoChargedTackle into StartTackle, which sets the Rigidbody velocity and
 * the Tackling state. AI players skip the charge and go through AIChargeTackle. While the state is
 * Tackling or ImpotentTackling, Update slows the slide and scans the sensor for the ball. It kicks
 * a loose ball, or strips the owner through DoBallRelease. For a human with the skill unlocked, it
 * opens a timed tackle-grab window. EndTackle and EndInputControlledElements reset the shared
 * charge, state and bullet-time flags.
 */
using System;
using System.Collections;
using UnityEngine;

using Rewired;
using Vectrosity;

public class ObjectTackleController : MonoBehaviour {
    public ObjectController controller;

    private Vector3 prevNonZeroVelocity;
    public ParticleSystem skidMark;
    public tk2dClippedSprite clippedTackleFXprefab;
    public SpriteRenderer aiTackleSprite;
    public ParticleSystem localChargeFX;
    public ParticleSystem tackleGOfx;
    public ParticleSystem tackleTinyFx;
    /// <summary>
    /// When true, Update returns at once, so no charging, sliding slowdown or ball scan happens.
    /// </summary>
    public bool tacklingLocked;
    public float recentTackleMeter;
    private float recentTackleMax = 0.2f;
    /// <summary>
    /// True while the tackle-grab window is open. It is set when a human strips an owner and
    /// cleared by EndTackleBT or by the EndTackleGrabBT timer.
    /// </summary>
    public bool inRecentTackle;
    /// <summary>
    /// Length of the grab window in unscaled seconds, so bullet time does not stretch it.
    /// </summary>
    private float tackleSlowDuration = 1.5f;
    public GameObject tackleRainFX;

    public bool inAIChargeTackle;
    private float chargeTime;
    public bool chargingTackle;
    public float maxTackleStrength = 60f;
    /// <summary>
    /// Current charge. It is applied directly as the slide velocity's magnitude and is reset to 0
    /// by EndInputControlledElements.
    /// </summary>
    private float TackleStrength;
    /// <summary>
    /// Divides TackleStrength before it goes to the tackle bar's SetAmount.
    /// </summary>
    private float TackleMeterMultiplier = 1500f;
    private float minTackleStrength;
    public Sensor sensor;

    /// <summary>
    /// Last aim angle in degrees, used as a z-rotation of Vector2.up. ChargeTackle stores it, and
    /// the button-release path in Update reads it.
    /// </summary>
    private float angle;
    private float lastMouseAngle;

    private tk2dClippedSprite currentClippedTackleSprite;
    /// <summary>
    /// Guards StartTackle against re-entry. It is cleared again before StartTackle returns, on both
    /// the human and AI paths.
    /// </summary>
    private bool inTackle;

    void Start ()
    {
    }

    /// <summary>
    /// Closes the grab window after tackleSlowDuration real seconds. It is started by its string
    /// name, which lets StopCoroutine("EndTackleGrabBT") in EndTackleBT cancel it.
    /// </summary>
    private IEnumerator EndTackleGrabBT()
    {
        yield return WaitForRealSeconds(tackleSlowDuration);
        controller.mother.bulletTimeManager.TryEndBulletTime(controller, "TackleGrab");
        inRecentTackle = false;
    }

    /// <summary>
    /// Counts down using unscaled time, so it keeps its length while timeScale is slowed. Each
    /// frame's step is capped at 0.2 s, so a long frame hitch counts as at most 0.2 s of the wait.
    /// </summary>
    public IEnumerator _WaitForRealSeconds(float aTime)
    {
        while (aTime > 0f)
        {
            aTime -= Mathf.Clamp(Time.unscaledDeltaTime, 0f, 0.2f);
            yield return null;
        }
    }
 
    public Coroutine WaitForRealSeconds(float aTime)
    {
        return StartCoroutine(_WaitForRealSeconds(aTime));
    }

    /// <summary>
    /// Ends the grab window early after a grab succeeds or fails, cancelling the pending timer so
    /// it does not end bullet time a second time.
    /// </summary>
    public void EndTackleBT()
    {
        StopCoroutine("EndTackleGrabBT");
        controller.mother.bulletTimeManager.TryEndBulletTime(controller, "TackleGrab");
        inRecentTackle = false;
    }
    
    void Update () {

        if (tacklingLocked) return;
        
        // Grab window: pressing Tackle while the tackle-grab zone reports isInZone takes the ball
        // from its current owner; otherwise the grab is marked failed. Either way the window
        // closes.
        if (controller.GetObjectState() == ObjectState.Tackling || controller.GetObjectState() == ObjectState.ImpotentTackling)
        {
            if (inRecentTackle)
            {
                if (controller.UnderInputControl)
                {
                    if (controller.mother.inputManager.thisRewiredPlayer.GetButtonDown("Tackle"))
                    {
                        if (controller.mother.tackleGrabIdentifier.isInZone)
                        {
                            controller.mother.tackleGrabIdentifier.Success();
                            
                            controller.mother.XPmgr.AddXP(controller, 25, controller.ourTransform.position);
                        
                            EndTackle();
                            // The ball must be disowned from its current owner before OwnBall
                            // hands it to this player.
                            if (controller.mother.ball.GetIsOwned())
                            {
                                controller.mother.ball.ourOwner.ballManager.DisownBall();
                            }
                            controller.ballManager.ourBallFinder.OwnBall(controller.mother.ball);
                            EndTackleBT();
                        }
                        else
                        {
                            controller.mother.tackleGrabIdentifier.Failed(false);
                            EndTackleBT();
                        }
                    }
                }
            }
        }
        else if ( InputManager.I.usingMouseControls)
        {
            if (controller.mother.inputManager.thisRewiredPlayer.GetButtonDown("Tackle"))
            {
                controller.mouseLook.SetToStartRot();
            }
        }


        if (currentClippedTackleSprite != null)
        {
            if (controller.GetObjectState() == ObjectState.Tackling)
            {
                // The clipped slide sprite stays where it spawned, so the distance slid reveals
                // it. That distance is mapped from a 0–30 range into the 0–1 clip width.
                float dist = Vector3.Distance(controller.ourTransform.position, currentClippedTackleSprite.transform.position);
                float clipX = Maths.GetFloatAsBetween(dist, 0f, 30f, 0f, 1f);
                currentClippedTackleSprite.ClipRect = new Rect(0f, 0f, clipX, 1);
            }
        }
            
            // Charging is only possible without the ball, from Idle or ChargingTackle, and while
            // the right stick's horizontal value is exactly zero.
            if (controller.ballManager.ourBall == null)
            {
                if (controller.GetObjectState() == ObjectState.Idle || controller.GetObjectState() == ObjectState.ChargingTackle)
                {
                    if (controller.UnderInputControl)
                    {
                        if (controller.mother.inputManager.GetRSHorizontalValue() == 0)
                        {
                            if (controller.mother.inputManager.thisRewiredPlayer.GetButton("Tackle"))
                            {
                                ChargeTackle();
                            }

                            if (chargingTackle)
                            {
                                if (controller.mother.inputManager.thisRewiredPlayer.GetButtonUp("Tackle"))
                                {
                                    // With a pad or keys, releasing Tackle while there is no move
                                    // input cancels the charge instead of firing it. Mouse
                                    // controls always fire along the current angle.
                                    if (!InputManager.I.usingMouseControls && Mathf.Approximately(controller.MoveVector.magnitude, 0f))
                                    {
                                        chargingTackle = false;
                                        EndTackle();
                                        AudioController.Stop("ChargeKick");
                                    }
                                    else
                                    {
                                        DoChargedTackle(angle);
                                        AudioController.Stop("ChargeKick");
                                    }
                                }
                            }
                        }
                    }
                }
            }

        
        // Gaining the ball ends an active Tackling slide. ImpotentTackling slides are left to slow
        // down on their own.
        if (controller.ballManager.ourBall != null)
        {
            if (controller.GetObjectState() == ObjectState.Tackling)
            {
                EndTackle();
            }
        }
        

        if (controller.GetObjectState() == ObjectState.Tackling ||
            controller.GetObjectState() == ObjectState.ImpotentTackling)
        {
            // The slide decays toward zero. At 60 fps, t = 3 × 1/60 = 0.05, so the body keeps
            // about 95% of its velocity each frame. Rain halves the factor, so the slide carries
            // further. The slide ends once speed drops to 1 or below.
            float slowFactor = 3f;
            if (controller.mother.weatherManager.IsRaining())
            {
                slowFactor = 1.5f;
            }
            controller.ourRigidbody.velocity = Vector3.Lerp(controller.ourRigidbody.velocity, Vector3.zero, slowFactor * Time.deltaTime);

            var tackVel = controller.ourRigidbody.velocity;
            
            if (tackVel.magnitude <= 1f)
            {
                EndTackle();
            }

            // Only an un-spent Tackling slide can affect the ball. Both branches below switch to
            // ImpotentTackling, so one slide acts on the ball at most once.
            if (controller.GetObjectState() == ObjectState.Tackling)
            {
                // Copied to an array because the loop removes colliders from collidersInTrigger.
                Collider[] collidersToSearch = sensor.collidersInTrigger.ToArray();
                foreach (var c in collidersToSearch)
                {
                    if (c.gameObject.layer == LayerMask.NameToLayer("Ball"))
                    {
                        var b = c.GetComponent<Ball>();
                        if (b != null)
                        {
                            // Loose ball: it is kicked along the line from the player to the ball,
                            // at the player's current speed, and credited to this player as
                            // lastOwner.
                            if (!b.GetIsOwned() && b.IsCollectible)
                            {
                                var dir = controller.ourTransform.position - b.ourTransform.position;
                                Vector3 dash = -dir.normalized * controller.ourRigidbody.velocity.magnitude;
                                b.Kick(new Vector2(dash.x, dash.z), 0f, b.ourTransform.position, false);

                                controller.mother.XPmgr.AddXP(controller, 30, b.ourTransform.position);

                                controller.SetObjectState(ObjectState.ImpotentTackling);
                                b.lastOwner = controller;
                            }

                            if (b.GetIsOwned())
                            {
                                // An owner with dash immunity cannot be tackled.
                                if (b.GetIsOwned() && b.ourOwner.objectDash.hasDashImmunity)
                                {
                                    continue;
                                }

                                // A goalie owner is only stripped when the slide is faster than 40
                                // and a random roll falls below the goalie team's mapped
                                // GoalieIneptitude value.
                                if (b.ourOwner.ourPlayerType == PlayerType.Goalie)
                                {
                                    if (b.ourOwner.ourPlayerType != PlayerType.Goalie)
                                    {
                                        continue;
                                    }

                                    if (!(tackVel.magnitude > 40f) || 
                                        !(UnityEngine.Random.value < controller.mother.teamManager.teams[b.ourOwner.ourTeam].ourTeamProfile.GetAIValue("GoalieIneptitude")))
                                    {
                                        continue;
                                    }
                                }

                                
                                
                                // A human tackler with the TacklePossUnlocked skill gets
                                // near-frozen bullet time (scale 0.01), a timed grab window, and
                                // the tackle-grab identifier set up using the victim team's
                                // TacklePossessionEvade.
                                if (controller.UnderInputControl)
                                {
                                    if (controller.mother.skillsManager.TacklePossUnlocked())
                                    {
                                        controller.mother.bulletTimeManager.StartBulletTime(0.01f, "TackleGrab");
                                        StartCoroutine("EndTackleGrabBT");

                                        controller.mother.tackleGrabIdentifier.GoTackle(controller,
                                            controller.mother.teamManager.teams[b.ourOwner.ourTeam].ourTeamProfile
                                                .TacklePossessionEvade);

                                        b.lastOwner = controller;
                                        
                                        inRecentTackle = true;
                                    }
                                }

                                // A tackle during the owner's kick shows the snag effect and
                                // cancels the kick.
                                if (b.GetIsOwned() && b.ourOwner.ballManager.kicking)
                                {
                                    controller.ballManager.ourBallFinder.snagBallFX.Emit(5);

                                    AudioController.Play("TackleFail");

                                    b.ourOwner.ballManager.EndKicking();
                                }

                                DoBallRelease(b);
                                // Removed so the same ball collider is not handled again while it
                                // stays in the trigger.
                                sensor.collidersInTrigger.Remove(c);
                                controller.mother.XPmgr.AddXP(controller, 22, b.ourTransform.position);
                                controller.mother.teamManager.teams[controller.ourTeam].Tackles += 1;

                                
                                // An AI tackler keeps the ball outright when the enemy team's raw
                                // TackleFear is below its own team's raw TacklePossessionSkill.
                                if (!controller.UnderInputControl)
                                {
                                    if (controller.mother.teamManager.teams[controller.enemyTeam].ourTeamProfile.TackleFear <
                                        controller.mother.teamManager.teams[controller.ourTeam].ourTeamProfile.TacklePossessionSkill)
                                    {
                                        EndTackle();
                                        controller.ballManager.ourBallFinder.OwnBall(controller.mother.ball);
                                    }
                                }
                                
                                // Stops this frame's Update after a steal, which also skips the
                                // skid-mark check below.
                                return;
                            }
                        }
                    }
                }
            }
        }

        if (skidMark.enableEmission)
        {
            if (controller.GetObjectState() == ObjectState.Idle || controller.GetObjectState() == ObjectState.Idle)
            {
                skidMark.enableEmission = false;
            }
        }
    }

    /// <summary>
    /// Launches an AI tackle without a charge phase. On the human team it does nothing while the
    /// controlled player is healthy and not confused.
    /// </summary>
    public void AIChargeTackle()
    {
        if (controller.ourTeam == controller.mother.teamManager.playerTeam)
        {
            if (controller.mother.teamManager.currentControlledPlayer != null)
            {
                if (controller.mother.teamManager.currentControlledPlayer.ourHealth.healthState ==
                    HealthState.Normal &&
                    controller.mother.teamManager.currentControlledPlayer.confusion.confusionState ==
                    ConfusionState.NotConfused)
                {
                    return;
                }
            }
        }


        Vector3 predictiveClosingVec = Vector3.zero;
        if (controller.mother.ball.ourOwner != null)
        {
            // Leads the target by 3 units along the ball owner's direction of travel.
            predictiveClosingVec = controller.mother.ball.ourOwner.ourRigidbody.velocity.normalized * 3f;
        }
        
        Vector2 tackleDir = controller.aiControl.GetMoveVector(controller.ourTransform.position, controller.mother.ball.ourTransform.position + predictiveClosingVec);
        // With the default max of 60, the strength falls between 60/2 = 30 and 60/1.5 = 40.
        TackleStrength = maxTackleStrength / UnityEngine.Random.Range(1.5f, 2f);
        DoChargedTackleAtVector(tackleDir, TackleStrength);
    }

    /// <summary>
    /// Called every frame that Tackle is held. It moves into ChargingTackle, aims, and grows
    /// TackleStrength. It fires automatically once the strength passes the maximum.
    /// </summary>
    public void ChargeTackle()
    {
        if (controller.GetObjectState() == ObjectState.Idle ||
            controller.GetObjectState() == ObjectState.ChargingTackle)
        {
        }
        else
        {
            return;
        }


        if (controller.GetObjectState() != ObjectState.ChargingTackle)
        {
            controller.SetObjectState(ObjectState.ChargingTackle);
        }

        // Without mouse controls, charging needs move input during gameplay. Otherwise the charge,
        // bullet time, tackle bar and cinematic are cancelled.
        if (Mathf.Approximately(controller.MoveVector.magnitude, 0f) ||
            controller.mother.gameStateMgr.currentGameState != GameState.Gameplay)
        {
            if (!InputManager.I.usingMouseControls)
            {
                controller.mother.cinematics.Stop();
                chargingTackle = false;
                controller.mother.bulletTimeManager.TryEndBulletTime(controller, "Tackle");
                controller.tackleBar.setInUse(false);
                return;
            }
        }

        // The angle rotates Vector2.up onto MoveVector. For example, MoveVector (1, 0) gives
        // atan2(1, 0) = 90°, negated to −90°, and rotating up by −90° about z gives (1, 0).
        angle = Mathf.Atan2(controller.MoveVector.x, controller.MoveVector.y) * Mathf.Rad2Deg * -1;       
        if (InputManager.I.usingMouseControls)
        {

            float mouseX = InputManager.I.GetMouseHorizontalValue();
            if (mouseX != 0)
            {
                controller.mouseLook.Move(new Vector2(mouseX, 0f).normalized.x, 0f);
            }

            Vector2 nubbinPos = new Vector2(controller.mouseLook.nubbin.position.x, controller.mouseLook.nubbin.position.z);
            // With the mouse, the aim comes from the player toward the mouseLook nubbin on the
            // ground plane, offset by −90°.
            angle = Maths.AngleBetweenVector2(new Vector2(controller.ourTransform.position.x, controller.ourTransform.position.z), nubbinPos) - 90f;
        }
        
        controller.tackleBar.TrackingInfo.toTrack = controller.ourTransform;
        controller.tackleBar.ourTransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
        // Bullet time and the charge sound start only on the first charging frame.
        if (!chargingTackle)
        {
            controller.mother.bulletTimeManager.StartBulletTime(0.05f, "Tackle"); 
            AudioController.Play("ChargeKick");
        }

        controller.mother.ShakeCam(3);
        chargingTackle = true;
        
        //TACKLE SPEED HERE
        TackleStrength += (!InputManager.I.usingMouseControls ? 50 : 25) * Time.unscaledDeltaTime;
        if (TackleStrength < minTackleStrength)
        {
            TackleStrength = minTackleStrength;
        }

        if (TackleStrength > maxTackleStrength)
        {
            TackleStrength = maxTackleStrength;
            DoChargedTackle(angle);
            AudioController.Stop("ChargeKick");
            return;
        }

        controller.tackleBar.SetAmount(TackleStrength / TackleMeterMultiplier);
        controller.tackleBar.setInUse(true);

        if (!controller.mother.cinematics.IsPlaying)
        {
            controller.mother.DoCinematicFocus(this.controller.ourTransform, 0.1f, -1f, 1.3f);
        }
    }

    /// <summary>
    /// Converts a world-plane direction into the same z-angle form ChargeTackle uses, then fires
    /// with the given charge.
    /// </summary>
    public void DoChargedTackleAtVector(Vector2 v, float charge)
    {
        float tackleAngle = Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg * -1;
        TackleStrength = charge;
        DoChargedTackle(tackleAngle);
    }
    
    private void DoChargedTackle(float theAngle)
    {
        // Rotates up by the angle and scales it by TackleStrength. The 2D x and y become world x
        // and z.
        Vector2 tackleVel = (Vector2) (Quaternion.Euler(0, 0, theAngle) * Vector2.up) * TackleStrength;

        StartTackle(new Vector3(tackleVel.x, 0f, tackleVel.y));
    }

    /// <summary>
    /// The dir vector is used as both the move vector and the exact starting velocity, so its
    /// length sets the slide speed.
    /// </summary>
    public void StartTackle(Vector3 dir)
    {
        if (inTackle)
        {
            return;
        }
        
        inTackle = true;
        
        if (this.controller.mother.teamManager.currentControlledPlayer == controller)
        {
            Instantiate(tackleGOfx, controller.ourTransform.position, Quaternion.identity);
        }

        if (controller.mother.weatherManager.IsRaining())
        {
            tackleRainFX.SetActive( true);
        }

        var angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg * -1;
        // The slide sprite is laid flat and turned about the vertical axis to match dir.
        currentClippedTackleSprite = Instantiate(clippedTackleFXprefab, transform.position,
            Quaternion.Euler(new Vector3(90, 0, angle + 90)));

        controller.MoveVector = dir;
        controller.SetObjectState(ObjectState.Tackling);
        controller.LookAt(controller.mother.ball.ourTransform.position);
        skidMark.enableEmission = true;
        chargingTackle = false;
        controller.ourRigidbody.velocity = dir;
        // For a human, this also resets TackleStrength and the charge flags right after the
        // velocity is set, so the next charge starts from zero.
        if (controller.UnderInputControl)
        {
            EndInputControlledElements();
        }
        else
        {
            inTackle = false;
        }
        
        AudioController.Play("BodySlide");
    }

    /// <summary>
    /// Returns the player to Idle and stops all motion. For a human it also clears bullet time, the
    /// bar and the charge values.
    /// </summary>
    public void EndTackle()
    {
        controller.SetObjectState(ObjectState.Idle);
        skidMark.enableEmission = false;
        controller.ourRigidbody.velocity = Vector3.zero;

        if (tackleRainFX.activeSelf)
        {
            tackleRainFX.SetActive(false);
        }
        
        if (controller.UnderInputControl)
        {
            EndInputControlledElements();
        }
        else
        {
            controller.MoveVector = Vector3.zero;
            controller.ourRigidbody.velocity = Vector3.zero;
        }

        AudioController.Stop("ChargeKick");
    }

    public void EndInputControlledElements()
    {
        if (controller.UnderInputControl)
        {
            controller.mother.bulletTimeManager.TryEndBulletTime(controller, "Tackle");
        }

        controller.MoveVector = Vector3.zero;
        controller.tackleBar.setInUse(false);
        TackleStrength = 0f;
        controller.mother.cinematics.Stop();
        chargeTime = 0f;
        chargingTackle = false;
        inTackle = false;
    }

    /// <summary>
    /// Strips the ball from its owner and knocks it onward. The kick uses a quarter of the
    /// tackler's velocity times 1.8, i.e. 0.45 × velocity; for example, a slide at 40 sends it at
    /// 18. The second kick argument is an int range, which yields 5 or 6.
    /// </summary>
    private void DoBallRelease(Ball b)
    {
        Vector3 ballSpeed = controller.ourRigidbody.velocity / 4f;

        if (b.ourOwner != null)
        {
            if (b.ourOwner.ourHealth.healthState == HealthState.Normal)
            {
                b.ourOwner.confusion.Confuse(2.5f);
            }

            if (b.ourOwner.ballManager.kicking)
            {
                
                b.ourOwner.ballManager.EndKicking();
            }


            // An owner caught mid-charge has its own tackle ended.
            if (b.ourOwner.tackleController.chargingTackle)
            {
                b.ourOwner.tackleController.EndTackle();
            }

            b.ourOwner.aiControl.NotifyEvent("LOSTBALL");
            
            b.ourOwner.ballManager.EndKicking();
            // The owner may not own the ball right after losing it.
            b.ourOwner.ballManager.CanOwnBall = false;
            b.ourOwner.ballManager.DisownBall();

            controller.SetObjectState(ObjectState.ImpotentTackling);
        }
        else
        {
            // With no owner, the tackler is the one barred from owning the ball.
            controller.ballManager.CanOwnBall = false;
        }
        
        b.Kick(new Vector2(ballSpeed.x, ballSpeed.z) * 1.8f, UnityEngine.Random.Range(5, 7), b.ourTransform.position,
            false);
    }
}
