using UnityEngine;
using System.Collections;

/// <summary>
/// This is just the sprint boosting and animations - nothing to do with actual tucking/shooting in trails or actually tackles (happens elsewhere)
/// </summary>

public class ObjectSprint : MonoBehaviour
{
    public ObjectController controller;

    //Boosting variables
    public float sprintSpeedMax = 1.5f;
    /// <summary>
    /// Sprint gauge, kept between 0 and sprintSpeedMax. It starts full.
    /// </summary>
    private float sprintSpeedBooster;

    //Tracking
    public bool isSprinting;
    public bool canStartSprint = true;
    private float stamina = 1;
    //Visuals
    public ParticleSystem sprintFX;
	public ParticleSystem sprintSparkles;
	public PigeonCoopToolkit.Effects.Trails.SmoothTrail sprintTrail;
	public Material DBSprintMat;

    #region Unity stuff

    // Use this for initialization
    private void Start()
    {
        sprintSpeedBooster = sprintSpeedMax;
        sprintFX.enableEmission = false;
		sprintSparkles.enableEmission = false;
        sprintTrail.TrailData.Lifetime = 0;
		if(controller.mother.skinMgr.ourSkinMode == SkinMode.DeathBall)
			sprintTrail.TrailData.TrailMaterial = DBSprintMat;

        // Clamping the team index to 0 lets a negative ourTeam read team 0's profile.
        stamina = Maths.GetFloatAsBetween(controller.mother.teamManager.teams[Mathf.Max(controller.ourTeam, 0)].ourTeamProfile.Speed,0,1,.5f,1);
    }

    // Update is called once per frame
    private void Update()
    {
        //if sprint disabled, no reason to go on
        if (!controller.mother.skillsManager.SprintUnlocked())
        {
            return;
        }

        //If we're under our own control!
        if (controller.UnderInputControl)
        {
            //Start sprint?
            if (controller.mother.inputManager.thisRewiredPlayer.GetAxis("Sprint") == 1)
            {
                // A held button starts a sprint only when the gauge is full, or after a release
                // that re-armed it.
                if (sprintSpeedBooster == sprintSpeedMax)
                    canStartSprint = true;
                

                if (!isSprinting && canStartSprint)
                {
                    DoSprint();
                    canStartSprint = false;

                }
                else if (isSprinting)
                    DoSprint();
            }
            else//if button not held, then definitely can't be sprinting...
            {
                EndSprint();
                // Releasing with at least 40% left re-arms the sprint, which is 0.6 at the default
                // max of 1.5. Below that the gauge must refill to full.
                if (sprintSpeedBooster >= (sprintSpeedMax * .4f))
                {
                    canStartSprint = true;
                }
            }
            
        }
        //otherwise if its not under my own control but i'm a member of teamm
        else if (controller.ourTeam == controller.mother.teamManager.playerTeam)
        {
            canStartSprint = false;
        }

        //if let go and not under control and in normal mode, stop sprinting
        if (!controller.UnderInputControl && isSprinting && controller.ourTeam == 0)
        {
            EndSprint();
        }

        //Empty check
        if (sprintSpeedBooster <= 0)
        {
            EndSprint();
        }

        if(!isSprinting)
        {
            // The refill rate is 0.1 × stamina per second. At stamina 1 an empty gauge takes 15s
            // to reach 1.5.
            sprintSpeedBooster += .1f * Time.deltaTime*stamina;
            if(sprintSpeedBooster > sprintSpeedMax)
            {
                sprintSpeedBooster = sprintSpeedMax;
            }
			sprintFX.enableEmission = false;
			sprintSparkles.enableEmission = false;
            sprintTrail.TrailData.Lifetime = 0;
        }
        else
        {
            sprintFX.enableEmission = true;
            sprintSparkles.enableEmission = true;
            sprintTrail.TrailData.Lifetime = .7f;
        }
    }
    #endregion

    #region Control

    /// <summary>
    /// Stops sprinting and blocks a new sprint after something has occurred (going for ball, shooting)
    /// </summary>
    public void ResetSprintAbility()
    {
        EndSprint();
        canStartSprint = false;
    }

    //presssed down, start sprinting, key pressed
    public void DoSprint()
    {
        if (sprintSpeedBooster > 0)
        {
            // The drain rate is (1.5 - stamina) per second, 3s from full at stamina 1. It can
            // overshoot below 0 for a frame, which the next call resets to 0.
            sprintSpeedBooster -= 1 * Time.deltaTime*(1.5f-stamina);
        }
        else
        {
            sprintSpeedBooster = 0;
        }
        isSprinting = true;

    }

    //let go, either run out of ammo, or button up
    public void EndSprint()
    {
        isSprinting = false;

    }

    public float GetSprintBoostAmount()
    {
        return Maths.GetFloatAsBetween(sprintSpeedBooster, 0, sprintSpeedMax, 1, sprintSpeedMax);
    }

    #endregion

    //if going between points, sprint more, if need to sprint early on but don't have it, don't
    public void AIStartSprint()
    {
        // The AI starts a sprint only with more than 0.7 in the gauge.
        if (sprintSpeedBooster > .7f)
        {
            StartCoroutine("AIsprintActual");
        }
    }

    private IEnumerator AIsprintActual()
    {
        // DoSprint sets isSprinting again every frame, so an AI sprint lasts until the gauge
        // empties.
        while(sprintSpeedBooster > 0)
        {
            DoSprint();
            yield return null;
        }
    }

}
