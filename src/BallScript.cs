/*
 * Drives the match ball each frame. While a player owns it, the ball is kinematic and is pulled
 * toward a spot at that player's feet. While loose, it is a physics body that wind, player
 * aftertouch and AI aftertouch can push. Update runs possession counting, wind, the out-of-bounds
 * reset, owned movement, trail and spin visuals, both aftertouch handlers and the closest-player
 * pick, in that order. Kick sets the flight and goal value and can block collection for a while. A
 * fast collision marks the ball as landed, which ends aftertouch. SetAsOwned hands the ball over
 * and awards touch and pass XP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PigeonCoopToolkit.Effects.Trails;

public class Ball : MonoBehaviour
{
	public Rigidbody ourRigidbody;
	public ObjectController ourOwner;
	public Collider ourCollider;
	public float maxHeight = 5;
	public int GoalValue = 2;

	public SpriteRenderer ourSpriteRenderer;
	public MeshRenderer ourMeshRenderer;
	public Transform ourTransform;

	public SmoothTrail ourTrail;
	public SmoothTrail passingTrail;
	public SmoothTrail aftertouchTrail;
	public Material trailNormal;
	public Material trailPassed;

	bool Ownable = true;

	public Mother mother;
	
	public MeshRenderer ourShadowRenderer;
	
	public Transform ourBody;
	public SkeletonAnimation ourAnim;
	
	public float timeToBounceHeight = 0.1f;

	/// <summary>
	/// False after a kick with tempPreventCollection. It is set true again by ReturnCollectible
	/// after 1.3 s, or by Update once the ball is more than 8 units from KickedFrom. Bounce effects
	/// in OnCollisionEnter only play while it is true.
	/// </summary>
	public bool IsCollectible = true;
	/// <summary>
	/// The first SetAsOwned after ResetFreshTouch awards 15 XP and clears this, so repeated touches
	/// give nothing until it is reset.
	/// </summary>
	public bool isFreshTouch = true;
	
	public ParticleSystem ballImpact;
	public ParticleSystem ballImpactDB;
	public ParticleSystem ballFloorImpact;
	public ParticleSystem BallGoAway;
	public ParticleSystem WallImpact;
	public ParticleSystem CurveExplode;
	
	bool inAir;
	
	Vector3 initialLocalPos;
	
	public float height;
	public float nextHeight;
	float apexCount;
	public float maxBallHeight = 7;
	public int BounceDir;
	float bounceCount;

	public ParticleSystem GoalScoredFX;
	public ParticleSystem GoalScoredFXDB;
	
	public PitchManager thePitch;
	
	/// <summary>
	/// The kick origin given to Kick, used as the base of Update's 8-unit collectible check.
	/// </summary>
	public Vector3 KickedFrom;
	public ObjectController lastOwner;
	/// <summary>
	/// The cleared value cancels the pass XP in SetAsOwned; a wall hit or a paid-out pass clears
	/// it.
	/// </summary>
	public ObjectController lastPassedTo;
	
	/// <summary>
	/// The nearer of the two teams' flagged closest players, refreshed each gameplay frame outside
	/// training.
	/// </summary>
	public ObjectController closestPlayer;
	
	/// <summary>
	/// Cleared by Kick and set by any collision faster than 1 unit/s. While false, both aftertouch
	/// modes may act.
	/// </summary>
	public bool LandedSinceKicked;
	
	public List<ParticleSystem> afterTouchParticles;
	
	/// <summary>
	/// The last flattened (y = 0) position found inside the allowed radius.
	/// </summary>
	public Vector3 LastSafePos;
	
	public bool isInAftertouch;
	/// <summary>
	/// Curve input from the previous frame. A non-zero value here on a frame with no curve is the
	/// release edge that ends bullet time and the trail.
	/// </summary>
	float prevAftertouch;
	float prevAIAftertouch;
	
	bool aiIsAftertouching;
	Vector3 aiAftertouchTarget;
	/// <summary>
	/// The owner when the AI target was set. If lastOwner later differs, HandleAIAftertouch drops
	/// the AI curve.
	/// </summary>
	ObjectController lastToucher;
	
	/// <summary>
	/// Prevents a second RemoveAftertouchTrail coroutine from starting while one is still waiting.
	/// </summary>
	bool removingAftertouchTrail;
	
	// Use this for initialization
	void Start () 
	{
		initialLocalPos = ourSpriteRenderer.transform.localPosition;
	}

	public void SetBallType(int t)
	{
		// Loops the clip named by the type number on animation track 2, so it plays alongside
		// other tracks.
		ourAnim.state.SetAnimation(2, "BallType_" + t, true);
	}

	public void SetToPosition(Vector3 v, bool Kinematic)
	{
		// Any zone currently flagged as holding the ball drops the ball's collider from its
		// sensor, so zone membership does not stay at the old spot after the jump.
		foreach (PitchZone z in mother.pitchManager.pitchZones)
		{
			if (z.ContainsBall)
			{
				z.ourSensor.RemoveFromList(mother.ball.ourCollider);
			}
		}


		ourTransform.position = v;
		// Velocity is zeroed so the moved ball does not keep its old momentum.
		ourRigidbody.velocity = Vector3.zero;
		ourRigidbody.isKinematic = Kinematic;
	}

	public void SetPassingTrailActive(bool on)
	{
		passingTrail.Emit = on;
	}
	
	public void SetAftertouchTrailActive(bool on)
	{
		if (on)
		{
			// The burst, sound and 10 XP fire only on the off-to-on edge, because HandleAftertouch
			// calls this every frame the curve is held.
			if (!aftertouchTrail.Emit)
			{
				Instantiate(CurveExplode, transform.position, Quaternion.identity);
				AudioController.Play("CurveFlame");
				mother.XPmgr.AddXP(lastOwner, 10, ourTransform.position);
			}
		}
		
		aftertouchTrail.Emit = on;

		foreach (ParticleSystem ps in afterTouchParticles)
		{
			ps.enableEmission = on;
		}

		isInAftertouch = on;
	}

	// Update is called once per frame
	void Update () 
	{	
		if (mother.GetGameMode() != GameMode.Training)
		{
			// With no teams, or no players in the first team, the whole frame is skipped,
			// including movement and visuals.
			if (mother.teamManager.teams.Count == 0) { return; }
			if (mother.teamManager.teams[0].players.Count == 0) { return; }
	
			if (lastOwner != null)
			{
				// The last owner's team gains 0.1 possession per frame, whether or not the ball is
				// currently held.
				mother.teamManager.teams[lastOwner.ourTeam].Possession += 0.1f;
			}
		}

	

		Wind();
		MaintainSafePos();

		HandleOwnedMovement();

		if (mother.gameStateMgr.currentGameState == GameState.Gameplay)
		{
			if (!IsCollectible)
			{
				// This can make the ball collectible before ReturnCollectible's 1.3 s timer ends,
				// once it has travelled far enough.
				if (Vector3.Distance(ourTransform.position, KickedFrom) > 8)
				{
					IsCollectible = true;
				}
			}
		}

		if (GetIsOwned())
		{
			ourTrail.Emit = false;
		}
		else
		{
			ourTrail.Emit = true;
		}

		if (!GetIsOwned())
		{
			if (ourRigidbody.velocity.magnitude > 0)
			{
				Vector3 flatVelocity = new Vector3(ourRigidbody.velocity.x, 0, ourRigidbody.velocity.z);
				
				Vector3 dir = flatVelocity.normalized;
				
				// Heading in degrees with +x as 0. For example, moving along +z gives dir (0,0,1),
				// angle 90 and a z rotation of 0.
				float angle = Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg;
				
				ourBody.localRotation = Quaternion.Euler(new Vector3(90, 0, angle-90));

				ourAnim.state.TimeScale = Maths.GetFloatAsBetween(flatVelocity.magnitude,0, 30, 0, 5);
			}
		}

		if (!GetIsOwned())
		{
			// A loose ball slowing below 1 unit/s ends the passing trail.
			if (ourRigidbody.velocity.magnitude < 1)
			{
				if (passingTrail.Emit)
				{
					SetPassingTrailActive(false);
				}
			}
		}

		if (GetIsOwned())
		{
			ourBody.localRotation = Quaternion.Euler(new Vector3(90, 0, ourOwner.Angle - 90));
			
			ourAnim.state.TimeScale = Maths.GetFloatAsBetween(ourOwner.ourRigidbody.velocity.magnitude,0, 30, 0, 5);

			// Refreshed every owned frame, so after a kick it still names the kicker, which
			// aftertouch and XP rely on.
			lastOwner = ourOwner;

			if (passingTrail.Emit)
			{
				SetPassingTrailActive(false);
			}
		}

		HandleAftertouch();
		HandleAIAftertouch();

		if (mother.gameStateMgr.currentGameState == GameState.Gameplay && mother.GetGameMode() != GameMode.Training)
		{
			// Each team starts from its first player as a default. That is replaced by any player
			// flagged isClosestToBall, and if several are flagged, the highest index wins.
			ObjectController teamOneFirst = mother.teamManager.teams[0].players[0];
			ObjectController teamTwoFirst = mother.teamManager.teams[1].players[0];
	
			for (int i = 0; i < mother.teamManager.playersPerTeam; i++)
			{
				if (i < mother.teamManager.teams[0].players.Count && mother.teamManager.teams[0].players[i].isClosestToBall)
				{
					teamOneFirst = mother.teamManager.teams[0].players[i];
				}
				if (i < mother.teamManager.teams[1].players.Count && mother.teamManager.teams[1].players[i].isClosestToBall)
				{
					teamTwoFirst = mother.teamManager.teams[1].players[i];
				}
			}
	
			if (Vector3.Distance(teamOneFirst.ourTransform.position, ourTransform.position) < Vector3.Distance(teamTwoFirst.ourTransform.position, ourTransform.position))
			{
				 closestPlayer = teamOneFirst;
			}
			else
			{
				closestPlayer = teamTwoFirst;
			}
		}
	}

	void Wind()
	{
		// Wind only acts in gameplay, on a non-kinematic (so unowned) ball that is above the
		// ground.
		if (!mother.weatherManager.wind.activeSelf)
		{
			return;
		}
		
		if (ourTransform.position.y <= 0)
		{
			return;
		}
		
		if (ourRigidbody.isKinematic == true)
		{
			return;
		}
		
		if (mother.gameStateMgr.currentGameState != GameState.Gameplay)
		{
			return;
		}
		
		// The 2D wind direction maps x to world x (×10) and y to world z (×9).
		ourRigidbody.AddForce(new Vector3(mother.weatherManager.windDir.x * 10, 0, mother.weatherManager.windDir.y * 9), ForceMode.Force);
	}

	void MaintainSafePos()
	{
		if (mother.gameStateMgr.currentGameState != GameState.Gameplay)
		{
			return;
		}

		Vector3 thisPos = ourTransform.position;
		thisPos.y = 0;
		
		Vector3 centrePos = mother.pitchManager.CentrePoint.position;
		centrePos.y = 0;
		
		// The radius reaches 8 units past the pitch edge. For example, a diameter of 100 gives 58.
		float maxDist = (mother.pitchManager.PitchDiameter + 16)/2;


		if (Vector3.Distance(thisPos, centrePos) < maxDist)
		{
			LastSafePos = thisPos;
		}
		else
		{
			Debug.Log("RESETTING BALL dist was " + Vector3.Distance(thisPos, centrePos) + " and MaxDist is " + maxDist);

			// The ball is moved 10% of the way back toward the centre point, not to LastSafePos.
			// For example, with the centre at x 0 and the ball at x 60, it lands at x 54, inside
			// 58. Height is lerped too.
			Vector3 retPos = Vector3.Lerp(mother.pitchManager.CentrePoint.position, ourTransform.position, 0.9f);

			SetToPosition(retPos, false);
		}
	}

	void HandleAftertouch()
	{
		if (!mother.skillsManager.AftertouchUnlocked())
		{
			return;
		}

		float curve = mother.inputManager.GetRSHorizontalValue();
		float dive = mother.inputManager.GetRSVerticalValue();

		// With mouse controls, holding Kick makes the movement axes steer aftertouch instead of
		// the right stick.
		if (InputManager.I.usingMouseControls && mother.inputManager.thisRewiredPlayer.GetButton("Kick"))
		{
			curve = mother.inputManager.GetHorizontalValueRaw();
			dive = mother.inputManager.GetVerticalValueRaw();
		}


		// Applies only to a loose, unlanded ball last owned by the human player's team.
		if (!LandedSinceKicked && lastOwner != null && lastOwner.ourTeam == mother.teamManager.playerTeam && ourOwner == null)
		{
			if (ourTransform.position.y < maxBallHeight)
			{
				// Dive only adds to the current vertical motion: it lifts a rising ball or drops a
				// falling one, and needs the input at exactly ±1.
				if ( (ourRigidbody.velocity.y > 0 && dive == 1) || (ourRigidbody.velocity.y < 0 && dive == -1)   )
				{
					ourRigidbody.AddRelativeForce(new Vector3(0, dive * 10, 0), ForceMode.Acceleration);
				}
			}
			
			if (curve != 0)
			{
				// Curve is turned from sideways input into the ball's travel frame, so positive
				// input pushes to the right of the heading. It is scaled by the team's Aftertouch
				// value.
				var inputLookRotation = Quaternion.LookRotation(ourRigidbody.velocity.normalized);
				
				var localRotatedCurve = inputLookRotation * new Vector3(curve, 0, 0);
				
				float multiplier = mother.teamManager.teams[lastOwner.ourTeam].ourTeamProfile.GetAIValue("Aftertouch");
				
				ourRigidbody.AddRelativeForce(localRotatedCurve * multiplier, ForceMode.Acceleration);
				
				// Requested on every frame the curve is held.
				mother.bulletTimeManager.StartBulletTime(0.65f, "aftertouch");
				SetAftertouchTrailActive(true);
			}
			else
			{
				// The release edge asks to end bullet time and fades the trail 2 s later.
				if (prevAftertouch != 0)
				{
					mother.bulletTimeManager.TryEndBulletTime(lastOwner,"aftertouch");

					if (!removingAftertouchTrail)
					{
						StartCoroutine("RemoveAftertouchTrail");
					}
				}
			}
		}
		else
		{
			// Outside the allowed conditions, the trail is cut at once. A pending removal
			// coroutine will still switch it off again later.
			if (prevAftertouch != 0)
			{
				mother.bulletTimeManager.TryEndBulletTime(lastOwner,"aftertouch");
				
				if (!removingAftertouchTrail)
				{
					StartCoroutine("RemoveAftertouchTrail");
				}

				SetAftertouchTrailActive(false);
			}
		}

		// Stored for next frame's release-edge check.
		prevAftertouch = curve;
	}

	public void SetAIAftertouchTarget(Vector3 vec)
	{
		aiAftertouchTarget = vec;
		aiIsAftertouching = true;
		// Remembering the owner ties this target to the current kick; a change of possession
		// cancels it.
		lastToucher = lastOwner;
	}
	
	void ClearAIAftertouch()
	{
		aiIsAftertouching = false;
		aiAftertouchTarget = Vector3.zero;
	}
	
	void HandleAIAftertouch()
	{
		if (lastToucher != lastOwner)
		{
			ClearAIAftertouch();
			return;
		}

		if (!aiIsAftertouching)
		{
			ClearAIAftertouch();
			return;
		}
		
		if (LandedSinceKicked)
		{
			ClearAIAftertouch();
			return;
		}
		
		float curve = 0f;
		
		if (!LandedSinceKicked)
		{
			if (aiAftertouchTarget != Vector3.zero)
			{
				Vector3 normVel = ourRigidbody.velocity.normalized;

				// In Unity's axes, Cross(+z, +x) has y = 1, so y > 0 means the target is right of
				// the heading. Positive curve then bends the ball right, toward the target.
				Vector3 shootDirCross = Vector3.Cross(normVel, aiAftertouchTarget - ourTransform.position);
				if (shootDirCross.y > 0)
				{
					curve = mother.teamManager.teams[lastOwner.ourTeam].ourTeamProfile.GetAIValue("Aftertouch");
				}
				else
				{
					curve = mother.teamManager.teams[lastOwner.ourTeam].ourTeamProfile.GetAIValue("Aftertouch") * -1;
				}
				
				var inputLookRotation = Quaternion.LookRotation(ourRigidbody.velocity.normalized);
						
				var localRotatedCurve = inputLookRotation * new Vector3(curve, 0, 0);
						
				// The AI push is the team value times 5, unlike the player path's multiplier
				// alone.
				ourRigidbody.AddRelativeForce(localRotatedCurve * 5, ForceMode.Acceleration);
			}
			
		}
		
		prevAIAftertouch = curve;
	}

	IEnumerator RemoveAftertouchTrail()
	{
		removingAftertouchTrail = true;

		// The trail lingers for 2 s before SetAftertouchTrailActive turns it off.
		yield return new WaitForSeconds(2.0f);

		SetAftertouchTrailActive(false);
		removingAftertouchTrail = false;
	}

	void LateUpdate ()
	{
		if (!GetIsOwned())
		{
			if (ourTransform.position.y > 0)
			{
				// While the ball is loose and above the ground, its mesh sorts at order 100.
				ourMeshRenderer.sortingOrder = 100;
			}
		}
	}

	public void Kick(Vector2 v, float kickHeight, Vector3 kickOrigin, bool tempPreventCollection)
	{

		// The planar kick vector maps v.x to world x and v.y to world z. kickHeight becomes the
		// vertical speed.
		ourRigidbody.velocity = new Vector3(v.x, kickHeight, v.y);
		KickedFrom = kickOrigin;

		// The goal value comes from the zone the ball is in at the moment it is kicked.
		DetermineGoalValue();

		LandedSinceKicked = false;
		
		if (tempPreventCollection)
		{
			IsCollectible = false;
			// Stopping first restarts the 1.3 s timer on a repeated kick instead of running two
			// timers.
			StopCoroutine("ReturnCollectible");
			StartCoroutine("ReturnCollectible");
		}
		else
		{
			IsCollectible = true;
		}
	}

	void DetermineGoalValue()
	{
		// The default is 2 when no zone holds the ball. If several zones do, the last one in the
		// list wins.
		GoalValue = 2;

		foreach (PitchZone z in mother.pitchManager.pitchZones)
		{
			if (z.ContainsBall)
			{
				GoalValue = z.GoalValueFromHere;
			}
		}
	}

	IEnumerator ReturnCollectible()
	{
		yield return new WaitForSeconds(1.3f);

		// Outside gameplay the flag stays false, and a later Kick has to restore it.
		if (mother.gameStateMgr.currentGameState == GameState.Gameplay)
		{
			IsCollectible = true;
		}
	}

	public void OnCollisionEnter(Collision other)
	{
		// Effects, landing and AI aftertouch clearing only happen above 1 unit/s. Slow contacts
		// still reach the wall handling below.
		if (ourRigidbody.velocity.magnitude > 1)
		{
			if (other.collider.gameObject.name.StartsWith("PitchWalls"))
			{
				mother.ShakeCam(2);
				
				if (mother.ball.lastOwner != null && mother.ball.lastOwner.ourTeam == mother.teamManager.playerTeam)
				{
					// A hard wall hit costs the human team's last owner 20 XP.
					mother.XPmgr.AddXP(mother.ball.lastOwner, -20, mother.ball.ourTransform.position);
				}
			}
			else
			{
				mother.ShakeCam(1);
			}
			
			if (IsCollectible)
			{
				if (other.gameObject.layer == LayerMask.NameToLayer("Default"))
				{
					if (mother.skinMgr.ourSkinMode == SkinMode.Robot)
					{
						AudioController.Play("MetalImpact");
					}
					else
					{
						AudioController.Play("BallBounce");
					}
					
					ParticleSystem impact = Instantiate(mother.skinMgr.ourSkinMode == SkinMode.Robot ? ballImpactDB : ballImpact, other.contacts[0].point, Quaternion.Euler(new Vector3(-90, 0, 0)));
					impact.startSpeed = Maths.GetFloatAsBetween(ourRigidbody.velocity.magnitude, 0, 20, 20, 50);
					impact.Emit((int)Maths.GetFloatAsBetween(ourRigidbody.velocity.magnitude, 0, 20, 5, 12));
	
					if (other.gameObject.name.StartsWith("Pitch"))
					{
						Instantiate(ballFloorImpact, transform.position, Quaternion.Euler(-90, 0, 0));
					}
				}
			}

			// Any fast contact counts as landing, including players and walls. This ends both
			// aftertouch modes.
			LandedSinceKicked = true;
		
			ClearAIAftertouch();
		}

		if (other.gameObject.name.StartsWith("PitchWalls"))
		{
			ParticleSystem sys = Instantiate(WallImpact, other.contacts[0].point, Quaternion.LookRotation(other.contacts[0].normal));
			AudioController.Play("BallHitWall");
			
			// Clearing this cancels any pending pass XP.
			lastPassedTo = null;
		}
	}

	public void Show(bool on)
	{
		ourTrail.Emit = on;
		ourTrail.enabled = on;
		ourSpriteRenderer.enabled = on;
		ourShadowRenderer.enabled = on;
	}
	
	public void ResetFreshTouch()
	{
		isFreshTouch = true;
	}

	public void SetAsOwned(ObjectController owner)
	{
		if (isFreshTouch)
		{
			mother.XPmgr.AddXP(owner, 15, owner.ourTransform.position);
			isFreshTouch = false;
		}

		// Pass XP is dist/10, truncated, paid only past 2 units and only when it comes to at least
		// 1. For example, 25 units gives 2 XP; 8 units gives 0 and keeps lastPassedTo set.
		if (lastPassedTo != null && owner == lastPassedTo)
		{
			float dist = Vector3.Distance(lastOwner.ourTransform.position, owner.ourTransform.position);
			
			if (dist > 2)
			{
				int xpAmount = (int)(dist/10);
				
				if (xpAmount >= 1)
				{
					mother.XPmgr.AddXP(owner, xpAmount, owner.ourTransform.position);
					lastPassedTo = null;
				}
			}
		}

		ourOwner = owner;

		// A null owner releases the ball back to physics.
		if (owner == null)
		{
			ourRigidbody.isKinematic = false;
		}
		else
		{
			// A held ball is kinematic with zero velocity so HandleOwnedMovement alone places it.
			// The owner's kick bar follows the owner.
			ourRigidbody.velocity = Vector3.zero;
			ourRigidbody.isKinematic = true;
			
			ourOwner.kickBar.TrackingInfo.toTrack = ourOwner.ourTransform;
		}
	}

	void HandleRetardation()
	{
		if (inAir)
		{
			ourRigidbody.drag = 0.1f;
		}
		else
		{
			ourRigidbody.drag = 0.7f;
		}
	}

	public void Bounce()
	{
		BounceDir = 1;
		apexCount = 0;

		if (nextHeight > 0)
		{
			nextHeight -= 1;
		}
	}
	
	void HandleOwnedMovement()
	{
		if (ourOwner == null)
		{
			return;
		}
		
		// Each frame the ball moves half the remaining way to its target. For example, a gap of 4
		// becomes 2, then 1. Facing up or to the sides, the target is 2 units out; facing down, it
		// is 1 unit behind.
		float ballDistFromFeet = 2;
		float movePerc = 0.5f;

		switch (ourOwner.ourDir)
		{
			case ObjectDir.Left:
				this.ourTransform.position = Vector3.Lerp(ourTransform.position, (ourOwner.ourTransform.position + new Vector3(-ballDistFromFeet,0,0.5f)), movePerc);
				break;
			case ObjectDir.Right:
				this.ourTransform.position = Vector3.Lerp(ourTransform.position, (ourOwner.ourTransform.position + new Vector3(ballDistFromFeet,0,0.5f)), movePerc);
				break;
			case ObjectDir.Up:
				this.ourTransform.position = Vector3.Lerp(ourTransform.position, (ourOwner.ourTransform.position + new Vector3(0,0,ballDistFromFeet)), movePerc);
				break;
			case ObjectDir.Down:
				this.ourTransform.position = Vector3.Lerp(ourTransform.position, (ourOwner.ourTransform.position + new Vector3(0,0,-ballDistFromFeet/2)), movePerc);
				break;
			case ObjectDir.DownLeft:
				this.ourTransform.position = Vector3.Lerp(ourTransform.position, (ourOwner.ourTransform.position + new Vector3(-1,0,-ballDistFromFeet/2)), movePerc);
				break;
			case ObjectDir.DownRight:
				this.ourTransform.position = Vector3.Lerp(ourTransform.position, (ourOwner.ourTransform.position + new Vector3(1,0,-ballDistFromFeet/2)), movePerc);
				break;
			case ObjectDir.UpLeft:
				this.ourTransform.position = Vector3.Lerp(ourTransform.position, (ourOwner.ourTransform.position + new Vector3(-1,0,ballDistFromFeet)), movePerc);
				break;
			case ObjectDir.UpRight:
				this.ourTransform.position = Vector3.Lerp(ourTransform.position, (ourOwner.ourTransform.position + new Vector3(1,0,ballDistFromFeet)), movePerc);
				break;
		}
	}
	
	public bool GetIsOwned()
	{
		if (this.ourOwner == null)
		{
			return false;
		}
		
		return true;
	}
}
