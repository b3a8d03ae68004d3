/*
 * Per-player component that holds the ball while it is owned and turns input into kicks and
 * passes. For a human-controlled player, Update refreshes the pass target every frame and then
 * reads the Kick button. Holding Kick calls ChargeKick, which builds strength once a short tap
 * window has passed. Releasing it fires that charged kick through DoKick, or calls PassBall after
 * a quicker tap. DoKick is where every kick and pass leaves the player: it launches the ball,
 * disowns it, clears CanOwnBall and starts a coroutine that brakes the player before clearing the
 * kicking flags. FindPassCandidate sets PassCandidate and passType, which PassBall reads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public enum PassType
{
	Local,
	Directional,
	None
}

public class ObjectBallManager : MonoBehaviour {

	/// <summary>
	/// DoKick clears this after every kick, and nothing in this component sets it back to true.
	/// </summary>
	public bool CanOwnBall = true;
	
	public ObjectController controller;
	public Ball ourBall;
	private float KickStrength = 0f;
	private float KickHeight = 14;
	public float maxKickStrength = 48f;
	public float minKickStrength = 32f;
	private float BigKickFXqualifier = 25f;
	private float maxYkickStrength = 10f;
	/// <summary>
	/// Divides the charged strength to fill the kick meter and to size the random aim spread;
	/// ChargeKick overwrites it before any charge.
	/// </summary>
	private float KickStrengthMeterDivider = 400f;
	
	public List<Collider> collidersInTrigger;

	public BallFinder ourBallFinder;

	private bool inForcedKick = false;
	public float hadBallTimer;
	/// <summary>
	/// hadBallTimer is set to this half second after each kick and counts down to zero in Update.
	/// </summary>
	private float hadBallTimerMax = .5f;

	/// <summary>
	/// Seconds the current possession has lasted; reset to zero on any frame with no ball.
	/// </summary>
	public float OwnedBallCount;
	private float FindPassCandidateCount;

	public float PassRange 			= 40.0f;
	public float PassLookAngle		= 90.0f;
	public PassType passType;

	private float maxPassDistance = 40f;
	private float minPassDistance = 4f;
	private float drift = 2f;

	public ParticleSystem kickBallParticles;
	public ParticleSystem passBallParticles;

	public bool kickingLocked;

	void Start()
	{
		// Team index 0 keeps the base strengths; other teams scale both bounds by their profile's
		// KickStrength, e.g. 1.25 turns 32–48 into 40–60.
		if (controller.ourTeam > 0)
		{
			minKickStrength *= controller.mother.teamManager.teams[controller.ourTeam].ourTeamProfile.GetAIValue ("KickStrength");
			maxKickStrength *= controller.mother.teamManager.teams[controller.ourTeam].ourTeamProfile.GetAIValue ("KickStrength");					  
		}
	}

	public void SetInForcedKick(bool on)
	{
		this.inForcedKick = on;
	}

	public bool GetInForcedKick()
	{
		return inForcedKick;
	}
	private Vector2 kickDir	= Vector2.zero;
	public bool kicking = false;
	
	public Text debugText;
	
	void Update()
	{
		// A locked component freezes everything, the possession timers included.
		if (kickingLocked) return;
		if (hadBallTimer > 0f)
		{
			hadBallTimer -= 1f * Time.deltaTime;
		}
		else
		{
			hadBallTimer = 0f;
		}

		if(ourBall == null) OwnedBallCount = 0f;
		else OwnedBallCount += 1f * Time.deltaTime;
		
		// Everything below runs only for the human-controlled player.
		if (controller.UnderInputControl == false) return;
		if (ourBall != null) FindPassCandidate();
		if (controller.mother.IsTraining() && controller.mother.trainingManager.TextUp) return;

		if (InputManager.I.usingMouseControls && controller.mother.inputManager.thisRewiredPlayer.GetButtonDown("Kick"))
		{
			Debug.Log ("setting to start");
			controller.mouseLook.SetToStartRot();
		}

		kickDir = controller.MoveVector;
		if (InputManager.I.usingMouseControls)
		{
			Vector3 toNubbin = controller.mouseLook.nubbin.position - controller.ourTransform.position;
			// Maps the ground offset (x, z) onto the 2D kick vector (x, y).
			toNubbin.y = toNubbin.z; toNubbin.z = 0f;
			kickDir = toNubbin;
		}
		
		// Holding Kick, or being in a forced kick, charges only while a ball is held; without a
		// ball, any charge in progress is cancelled.
		if (controller.mother.inputManager.thisRewiredPlayer.GetButton("Kick") || inForcedKick)
		{
			if (controller.ballManager.ourBall != null)
			{	
				ChargeKick();
			}
			else
			{	
				EndKicking();
			}
		}
		
		if (controller.mother.inputManager.thisRewiredPlayer.GetButtonUp("Kick"))
		{
			// Releasing after the tap window fires an imprecise kick that uses the charged
			// strength as both power and height; a quicker release is a pass. The tap counter is
			// then zeroed for the next press.
			if (kickTapCount >= kickTapMax)
			{
				if (kicking)
					AudioController.Play("BigKickPostEffect");
				DoKick (kickDir, KickStrength, KickStrength, false, true);
			}
			else
			{
				PassBall ();
			}
			kickTapCount = 0f;
		}

		// During a forced kick, a fresh press fires a precise kick at full strength.
		if (inForcedKick && controller.mother.inputManager.thisRewiredPlayer.GetButtonDown ("Kick"))
		{
			DoKick(kickDir, maxKickStrength, KickStrength, true, false);
		}
	}
	private float LastNonZeroAngle;
	private float chargeTime;
	/// <summary>
	/// How long the current press has lasted, in scaled time; at 0.4 seconds a pass turns into a
	/// charged kick.
	/// </summary>
	private float kickTapCount;
	private float kickTapMax = .4f;
	public bool postKickCooldown;

	public void ChargeKick()
	{
		if (ourBall == null) return;
		// A charge only starts from the default state or continues from ChargingKick; in any other
		// state the button is ignored.
		if (controller.GetObjectState() == default(ObjectState) || controller.GetObjectState() == ObjectState.ChargingKick)
		{
		}
		else return;
		if (controller.mother.GetGameMode() == GameMode.PvP)
		{
			// In PvP the meter divider follows the team's Accuracy between bounds of 450 and 700;
			// a larger divider fills the meter more slowly and narrows the aim spread.
			KickStrengthMeterDivider = Maths.GetFloatAsBetween(
				controller.aiControl.teamProfile.Accuracy,
				0f, 1f, 450f, 700f);
		}
		else
		{
			KickStrengthMeterDivider = 450f;
		}
		if (controller.GetObjectState() != ObjectState.ChargingKick)
		{
			controller.SetObjectState(ObjectState.ChargingKick);	
		}
		// A forced kick skips the tap window.
		if (inForcedKick)
		{
			kickTapCount = kickTapMax;	
		}
		kickTapCount += 1f * Time.deltaTime * Time.timeScale;
		if (kickTapCount < kickTapMax) return;
		// Atan2(x, y), negated, gives the z rotation for the kick bar; with no movement input the
		// player's facing is used instead.
		float ang = (Mathf.Atan2(controller.MoveVector.x,
		                       controller.MoveVector.y) * Mathf.Rad2Deg) * -1f;
		if (Mathf.Approximately(controller.MoveVector.magnitude, 0f))
		{
			ang = controller.AngleFromOurDir() * -1f;
		}
		if (InputManager.I.usingMouseControls)
		{
			float hor = InputManager.I.GetMouseHorizontalValue();
			if (hor != 0)
			{
				Vector2 norm = new Vector2(hor, 0).normalized;
				controller.mouseLook.Move(norm.x, 0);
			}
			Vector3 p = controller.ourTransform.position;
			ang = Maths.AngleBetweenVector2(new Vector2(p.x,
			                                            controller.ourTransform.position.z),
			                                new Vector2(controller.mouseLook.nubbin.position.x,
			            controller.mouseLook.nubbin.position.z)) - 90f;
		}

		controller.kickBar.ourTransform.localRotation = Quaternion.Euler (new Vector3(0f,0f,ang));

		
		// Only the first charging frame starts bullet time and the charge sound.
		if (kicking == false)
		{
			controller.mother.bulletTimeManager.StartBulletTime(.3f, "Kick");	
			AudioController.Play("ChargeKick");
		}
		
		controller.mother.ShakeCam(3);
		kicking = true;
		// Strength grows 30 per second of unscaled time, so bullet time does not slow the charge;
		// from 0 it reaches a cap of 48 in 1.6 seconds.
		KickStrength += 30f * Time.unscaledDeltaTime;

		// Reaching the cap kicks at once and awards 30 XP; DoKick then skips its own 10 XP because
		// the strength equals the cap.
		if (KickStrength > maxKickStrength)
		{
			KickStrength = maxKickStrength;
			DoKick (kickDir, KickStrength, KickStrength, false, true);
			controller.mother.XPmgr.AddXP(controller, 30, controller.ourTransform.position);
			AudioController.Play("BigKickPostEffect");
		}
		else
		{
			// Example: 24 / 450 fills about 5% of the meter.
			controller.kickBar.SetAmount (KickStrength / KickStrengthMeterDivider);
			controller.kickBar.setInUse (true);
		}
	}

	public void DoKick(Vector2 kickVector, float strength, float height, bool precise, bool tempPreventCollection)
	{
		if (controller.mother.IsTraining())
		{
			if (controller.mother.trainingManager.TextUp)
				return;
		}
		if (ourBall == null) return;
		// Kicks are only allowed from the default, Idle or ChargingKick state.
		if (controller.GetObjectState() == default(ObjectState) || controller.GetObjectState() == ObjectState.Idle || controller.GetObjectState() == ObjectState.ChargingKick)
		{
			
		}
		else return;

		if (strength != maxKickStrength)
			controller.mother.XPmgr.AddXP(controller, 10, controller.ourTransform.position);
		float ang = (Mathf.Atan2(kickVector.x, kickVector.y) * Mathf.Rad2Deg) * - 1f;
		// An imprecise kick scatters its angle by up to 360 × strength / divider degrees either
		// way (48 / 450 gives about ±38) and is clamped to the min–max strength. Precise kicks
		// keep their strength unclamped, so a pass at 1.6 × max stays at that value.
		if (precise == false)
		{
			float spread = (360f * (strength / KickStrengthMeterDivider));
			ang += UnityEngine.Random.Range (-spread, spread);
			if (strength < minKickStrength)
			{
				strength = minKickStrength;
			}
			if (strength > maxKickStrength)
			{
				strength = maxKickStrength;
			}
			
			controller.mother.teamManager.teams[controller.ourTeam].BigKicks++;
			Instantiate(kickBallParticles, controller.ourTransform.position, Quaternion.identity);
		}
		else
		{
			Instantiate(passBallParticles, controller.ourTransform.position, Quaternion.identity);
		}
		// Rotating 2D up by the angle around z and scaling it by strength gives the ball's
		// velocity.
		Vector2 kickVelocity = (Quaternion.Euler (0f, 0f, ang) * Vector2.up) * strength;
		
		controller.mother.ShakeStop();
		controller.mother.ShakeCam(0);

		// Only a human kicker has the bullet time, kick bar and charge sound that need shutting
		// down.
		if (controller.UnderInputControl)
		{
			kicking = false;
			controller.mother.bulletTimeManager.TryEndBulletTime(controller, "Kick");
			controller.mother.bulletTimeManager.PauseBeat(.15f);
			controller.kickBar.setInUse (false);

			AudioController.Stop("ChargeKick");
		}
		// Height is capped at 10 however long the charge lasted.
		if (height > maxYkickStrength)
		{
			height = maxYkickStrength;
		}
		ourBall.Kick(new Vector2(kickVelocity.x, kickVelocity.y), height, controller.ourTransform.position, tempPreventCollection);

		// After the launch the player goes Idle and lets go of the ball, and it cannot collect the
		// ball while CanOwnBall stays false.
		controller.SetObjectState(ObjectState.Idle);
		DisownBall ();
		CanOwnBall = false;
		
		KickStrength = 0f;
		chargeTime = 0f;

		postKickCooldown = true;
		SetInForcedKick(false);
		// kicking and postKickCooldown stay set until this coroutine finishes.
		StartCoroutine ("ReleaseFromKicking");

		AudioController.Play("SmallKick");
		hadBallTimer = hadBallTimerMax;
	}

	
	IEnumerator ReleaseFromKicking()
	{
		// Eases the player's velocity 5% of the way toward zero each frame until speed is 2 or
		// less, then clears both kicking flags.
		while (controller.ourRigidbody.velocity.magnitude > 2f)
		{
			controller.ourRigidbody.velocity = 
				Vector3.Lerp(controller.ourRigidbody.velocity, 
				             Vector3.zero, 
				             .05f);
			yield return null;
		}
		kicking = false;
		postKickCooldown = false;
	}

	public void EndKicking()
	{
		// Does nothing unless a charge is in progress, so Update can call it on every held frame
		// without a ball.
		if (kicking == false) return;
		
		kicking = false;
		KickStrength = 0;
		controller.kickBar.setInUse (false);
		chargeTime = 0f;
		controller.mother.bulletTimeManager.TryEndBulletTime(controller, "Kick");
		
		AudioController.Stop("ChargeKick");
	}

	public void DisownBall()
	{
		if (ourBall != null)
		{
			ourBall.SetAsOwned(null);
		}
		
		ourBall = null;

		// Leaving the Kicking state also ends any kick bullet time and puts the player back to
		// Running.
		if (controller.GetObjectState() == ObjectState.Kicking)
		{
			controller.mother.bulletTimeManager.TryEndBulletTime(controller, "Kick");
			controller.SetObjectState(ObjectState.Running);
		}
	}
	public ObjectController PassCandidate;
	
	/// <summary>
	/// Looks for teammates in the field-of-view cone first and, if there are none, in a shorter
	/// radius; the nearest teammate that is neither Damaged nor Confused becomes PassCandidate.
	/// </summary>
	public void FindPassCandidate()
	{
		List<ObjectController> fovTargetObjects = new List<ObjectController>();

		TeamProfile theTeamProfile = 
			controller.theTeamManager.teams[controller.ourTeam].ourTeamProfile;

		// The cone's range lies between 0.7 and 1.5 × PassRange (28–60 with 40) depending on
		// Accuracy, and its angle between 0.7 and 1.1 × PassLookAngle (63–99 degrees with 90)
		// depending on Teamplay.
		foreach (Transform thisGuy in controller.ourFOV.FindVisibleTargets(
			Maths.GetFloatAsBetween(theTeamProfile.Accuracy, 0f, 1f, 
			             PassRange * .7f, PassRange * 1.5f),
			Maths.GetFloatAsBetween(theTeamProfile.Teamplay, 0f, 1f, 
			                        		   	PassLookAngle * .7f, PassLookAngle * 1.1f),
			controller.Angle)
		)
		{
			ObjectController oc = thisGuy.GetComponent <ObjectController>();
			if (oc != null)
			{
				if (oc.ourTeam == controller.ourTeam)
				{
					fovTargetObjects.Add(oc);
				}
			}
		}
		// The player can appear among its own visible targets, so it is removed before the choice.
		if (fovTargetObjects.Contains(controller))
		{
			fovTargetObjects.Remove(controller);
		}
		// passType becomes Directional even when every teammate was skipped and PassCandidate
		// stays null; PassBall then treats the pass as None.
		if (fovTargetObjects.Count > 0)
		{
			float Distance = 1000000f;
			ObjectController randomTeamMate = fovTargetObjects[UnityEngine.Random.Range 
				                                         (0, fovTargetObjects.Count - 1)];
			PassCandidate = null;
			foreach (ObjectController oc in fovTargetObjects)
			{
				if (oc.ourHealth.healthState == HealthState.Damaged) continue;
				if (oc.confusion.confusionState == ConfusionState.Confused) continue;
				float newDistance = Vector3.Distance(oc.ourTransform.position, 
				                                     controller.ourTransform.position);
				if (newDistance < Distance)
				{
					Distance = newDistance;
					PassCandidate = oc;
				}
			}
			passType = PassType.Directional;
			return;
		}

		List<ObjectController> Targets = new List<ObjectController>();
		// The fallback search uses one third of the cone range, with the unmodified PassLookAngle.
		foreach (Collider col in controller.ourFOV.GetAllTargetsInRadius 
		         (Maths.GetFloatAsBetween(theTeamProfile.Accuracy, 0f, 1f, 
		                                  PassRange * .7f, PassRange * 1.5f) / 3.0f, 
		            	PassLookAngle, 
		            	controller.Angle)
		         )
		{
			ObjectController player = col.gameObject.GetComponent<ObjectController>();
			if (player != null)
			{
				if (player.ourTeam == controller.ourTeam)
				{
					Targets.Add (player);
				}
			}
		}
		if (Targets.Contains(controller))
		{
			Targets.Remove (controller);
		}
		if (Targets.Count > 0)
		{
			float Distance = 1000000f;
			ObjectController randomTeamMate = Targets[UnityEngine.Random.Range(0, Targets.Count - 1)];
			PassCandidate = null;
			foreach (ObjectController pc in Targets)
			{
				if (pc.ourHealth.healthState == HealthState.Damaged) continue;
				if (pc.confusion.confusionState == ConfusionState.Confused) continue;
				float newDistance = Vector3.Distance(pc.ourTransform.position, 
				                                     controller.ourTransform.position);
				if (newDistance < Distance)
				{
					Distance = newDistance;
					PassCandidate = pc;
				}
			}
			passType = PassType.Local;
			return;
		}
		else
		{
			passType = PassType.None;
			PassCandidate = null;
			return;	
		}
	}

	public void PassBall()
	{
		// Nothing happens until passing is unlocked; a missing candidate turns the pass into a
		// plain kick, and without a held ball there is no pass at all.
		if (controller.mother.skillsManager.PassingUnlocked() == false) return;
		
		if (PassCandidate == null) passType = PassType.None;

		if (ourBall == null) return;

		switch (passType)
		{
			case PassType.Directional:
			{
				controller.mother.ball.lastPassedTo = PassCandidate;

				Vector3 targetPos = PassCandidate.ourTransform.position;

				Vector2 moveVector = controller.aiControl.
					GetMoveVector(controller.mother.ball.ourTransform.position, 
				              				targetPos);
				// Passes are precise, zero-height kicks at 1.6 × max strength, e.g. 76.8 for a cap
				// of 48.
				controller.ballManager.DoKick(moveVector, maxKickStrength * 1.6f, 
				                              0f, true, false);

				// In PvP, a roll against a value from the Accuracy AI value, bounded by 0.6 and 1,
				// sets LandedSinceKicked on the ball.
				if (controller.mother.GetGameMode() == GameMode.PvP &&
				    UnityEngine.Random.value < 
				    Maths.GetFloatAsBetween(controller.aiControl.teamProfile.GetAIValue("Accuracy"),
				                        																0f, 1f, .6f, 1f))
				{
					controller.mother.ball.LandedSinceKicked = true;
				}
				controller.LookAt(PassCandidate.ourTransform.position);
				controller.mother.ball.SetPassingTrailActive(true);
				controller.mother.teamManager.teams[controller.ourTeam].Passes++;
				// The receiver is held near where it stands and switched to ReceiveBall, and each
				// opponent is told to scramble after its team's BallInterceptionDelay.
				PassCandidate.aiControl.SetDesiredPosition(PassCandidate.ourTransform.position, 2f, 2f);
				PassCandidate.aiControl.SuggestState(new ReceiveBall(PassCandidate.ourTransform.position));
				foreach(ObjectController opponent in controller.theTeamManager.teams[controller.enemyTeam].players)
				{
					opponent.aiControl.SuggestState(new ScrambleForBall(opponent.aiControl.teamProfile.GetAIValue("BallInterceptionDelay")));
				}
				break;
			}

			case PassType.Local:
			{
				Vector3 targetPos = PassCandidate.ourTransform.position;

				controller.LookAt(PassCandidate.ourTransform.position);

				float Distance = Vector3.Distance(controller.ourTransform.position,
				                                  targetPos);

				Vector2 moveVector = controller.aiControl.
					GetMoveVector(controller.mother.ball.ourTransform.position, 
				              				targetPos);

				controller.ballManager.DoKick(moveVector, maxKickStrength * 1.6f, 
				                              0f, true, false);

				// In training, the receiver and the opponents keep their current states.
				if (!controller.mother.IsTraining())
				{
					PassCandidate.aiControl.SuggestState(new ReceiveBall(PassCandidate.ourTransform.position));
					PassCandidate.aiControl.SetDesiredPosition(PassCandidate.ourTransform.position, 2f, 2f);
					foreach(ObjectController opponent in controller.theTeamManager.teams[controller.enemyTeam].players)
					{
						opponent.aiControl.SuggestState(new ScrambleForBall(opponent.aiControl.teamProfile.GetAIValue("BallInterceptionDelay")));
					}
				}
				
				break;
			}

			case PassType.None:
			{
				// With no teammate to aim at, the ball goes along the move direction at 0.8 × max;
				// with no movement input the angle is 0, straight along 2D up.
				controller.ballManager.DoKick(controller.MoveVector.normalized, 
				                              maxKickStrength * .8f, 
				                              0f, true, false);
				break;
			}
		}
	}
}
