using UnityEngine;

/// <summary>
/// Gives the ball carrier a sideways dash with short tackle immunity.
/// </summary>
public class ObjectDash : MonoBehaviour {

	public ObjectController controller;

	//two second cooldown
	float dashCooldown = 0f;

	public bool canDash = true;

	float dashImmunity = 0f;
	public bool hasDashImmunity = false;

	public ParticleSystem dodgeFX;
	public ParticleSystem dodgefxDB;
	public ParticleSystem shieldFX;

	// Use this for initialization
	void Start () {
		hasDashImmunity = false;
	}
	
	// Update is called once per frame
	void Update () {

		// The velocity decays by 5 * deltaTime per frame. From 55 it drops under 30 after about
		// 0.12 s, which ends the dash.
		if(controller.GetObjectState() == ObjectState.Dashing){
			controller.ourRigidbody.velocity = Vector3.Lerp(controller.ourRigidbody.velocity,Vector3.zero,Time.deltaTime*5);
			if(controller.ourRigidbody.velocity.magnitude <= 30f){
				controller.SetObjectState(ObjectState.Idle);
			}
		}

		// The dash is re-armed only after the ball is released.
		if(!canDash && controller.ballManager.ourBall == null){
			canDash = true;
		}

		//only when we have the ball
		if(controller.ballManager.ourBall == null){
			return;
		}

		//maintain dash immunity
		if(dashImmunity > 0f){
			// Immunity counts down in seconds, and only while the ball is held.
			dashImmunity -= 1f * Time.deltaTime;
			hasDashImmunity = true;
		} else {
			hasDashImmunity = false;
		}

		if(controller.UnderInputControl){
			if(controller.mother.skillsManager.DashUnlocked()){
				if(controller.mother.inputManager.thisRewiredPlayer.GetButtonDown("DashLeft")){
					Dash(ObjectDir.Left);
				}
				if(controller.mother.inputManager.thisRewiredPlayer.GetButtonDown("DashRight")){
					Dash(ObjectDir.Right);
				}
			}
		}
	}

	public void Dash(ObjectDir d){
		if(!canDash){
			return;
		}

		if(controller.GetObjectState() == ObjectState.Dashing){
			return;
		}
		if(controller.ballManager.kicking){
			return;
		}

		//unity is nice to you if -x is left, +x is right so we just do it here
		float dashVelocity = 55;
		//the dash velocity we keep linear
		float testedDashVelocity = ((d == ObjectDir.Left)?-dashVelocity:dashVelocity);

		// Replaces the velocity outright, dropping any forward motion.
		controller.ourRigidbody.velocity = new Vector3(testedDashVelocity,0f,0f);
		dashCooldown = 2f;
		canDash = false;

		//tackle possession evade 0.3 - 0.8
		dashImmunity = (controller.mother.GetGameMode() != GameMode.Single)?1f:Maths.GetFloatAsBetween(controller.aiControl.teamProfile.GetAIValue("TacklePossessionEvade"),0f,1f,0.3f,0.8f);

		// The shield particles last as long as the immunity.
		shieldFX.startLifetime = dashImmunity;
		shieldFX.Emit(3);

		Instantiate((controller.mother.skinMgr.ourSkinMode == SkinMode.Action)?dodgefxDB:dodgeFX,controller.ourTransform.position,Quaternion.identity);
		AudioController.Play("Whoosh");
		controller.mother.XPmgr.AddXP(controller,15,controller.ourTransform.position);
		controller.SetObjectState(ObjectState.Dashing);
	}
}
