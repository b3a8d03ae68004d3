/*
 * Handles the ball entering this goal's trigger and runs the goal sequence. OnTriggerEnter acts
 * only during Gameplay and starts the DoGoal coroutine, which stops new sequences from starting
 * until it ends. DoGoal switches the game state, bullet time, camera, audio and effects, then
 * works out the score and credits it to the other team. Each frame, Update also sets how strongly
 * the camera trigger pulls toward this goal, and refreshes league visuals through the shared
 * Mother references.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Com.LuisPedroFonseca.ProCamera2D;

public class Goal : MonoBehaviour {

	public int Points;
	public Mother mother;
	public Transform ourTransform;
	public int ourTeam;

	public float Height = 30f;
	public float Width = 27f;
	public SkinnedMeshRenderer net;
	public Transform PenaltyCinematicFocus;

	public int netSortingOrder = 1;

	public float GoalWidthActual;
	public Transform TopBarCollider;

	public Transform LeftPost;
	public Transform RightPost;
	public Transform LeftPostgfx;
	public Transform RightPostgfx;

	public Transform clothNet;
	public Cloth cloth;
	public SkinnedMeshRenderer clothRenderer;

	public float prevWidth;
	public Transform LeftPostActualPos;
	public Transform RightPostActualPos;

	public tk2dSprite topBar;
	public tk2dSlicedSprite shadow;
	public tk2dSprite leftPostSprite;
	public tk2dSprite rightPostSprite;

	public Renderer topBarRenderer;
	public Renderer netHolderRenderer;
	public Renderer ShadowRenderer;

	public tk2dSprite scoringZone;

	public PitchZone ourPitchZone;

	public ProCamera2DTriggerInfluence ourTriggerInfluence;

	public Transform GoalieRestPos;

	float prevBallDist;

	// Use this for initialization
	void Start () {
		if (mother == null) {
			mother = FindObjectOfType<Mother> ();
		}
		net.sortingOrder = netSortingOrder;
		UpdateVisuals ();
	}

	void Update(){
		// With the default Width of 27 this gives 5. It is recomputed every frame, so changes to
		// Width take effect straight away.
		GoalWidthActual = Width - 22f;
		// Nothing here updates prevLeague, so UpdateVisuals runs on every frame while the two
		// values differ.
		if (mother.leagueGameplayManager.theLeague != mother.leagueGameplayManager.prevLeague) {
			UpdateVisuals ();
		}

		// The pull is 0.25 only when our team does not own the ball and the ball is no farther
		// away than on the last frame. prevBallDist starts at 0, so the first frame always gives
		// 0.
		if (mother.ball.GetIsOwned () && mother.ball.ourOwner.ourTeam == ourTeam) {
			ourTriggerInfluence.ExclusiveInfluencePercentage = 0f;
		} else if (Vector3.Distance (ourTransform.position, mother.ball.transform.position) > prevBallDist) {
			ourTriggerInfluence.ExclusiveInfluencePercentage = 0f;
		} else {
			ourTriggerInfluence.ExclusiveInfluencePercentage = 0.25f;
		}
		prevBallDist = Vector3.Distance (ourTransform.position, mother.ball.transform.position);
	}

	public void UpdateVisuals(){
		switch (mother.leagueGameplayManager.theLeague) {
		case Leagues.Premiere:
			clothRenderer.enabled = false;
			ShadowRenderer.enabled = false;
			scoringZone.SetSprite ("ScoringZones_2");
			break;
		case Leagues.LeagueOne:
			clothRenderer.enabled = false;
			ShadowRenderer.enabled = false;
			scoringZone.SetSprite ("ScoringZones_2");
			break;
		case Leagues.LeagueTwo:
			clothRenderer.enabled = false;
			ShadowRenderer.enabled = true;
			scoringZone.SetSprite ("ScoringZones_2");
			break;
		case Leagues.LeagueThree:
			clothRenderer.enabled = true;
			ShadowRenderer.enabled = true;;
			scoringZone.SetSprite ("ScoringZones_2");
			break;
		case Leagues.ChampionLeague:
			clothRenderer.enabled = true;
			ShadowRenderer.enabled = true;
			scoringZone.SetSprite ("ScoringZones_2");
			break;
		}
	}



	void OnTriggerEnter(Collider other){

		if (mother.gameStateMgr.currentGameState != GameState.Gameplay) {
			return;
		}



		if (other.gameObject.layer == LayerMask.NameToLayer ("Ball")) {

			Ball ourBall = other.GetComponent<Ball> ();

			if (ourBall != null) {
				Debug.Log ("SCORED A GOAL! BALL HEIGHT WAS " + ourBall.ourTransform.position.y);
				// The flag stops a second overlapping sequence while the ball is still inside the
				// trigger or enters it again.
				if (!inGoalProcedure) {
					StartCoroutine (DoGoal (ourBall));
				}
			}
		}
	}

	bool inGoalProcedure;

	IEnumerator DoGoal(Ball b){
		inGoalProcedure = true;

		mother.teamManager.lastGoalScoredAgainstTeam = ourTeam;

		mother.teamManager.lastGoalScorer = b.lastOwner;
		mother.gameStateMgr.SetGameState (GameState.GoalScored);
		mother.bulletTimeManager.StartBulletTime (0.3f, "GoalScored");
		mother.DoCinematicFocus (ourTransform, 0.2f, 4f, 1.4f);

		AudioController.Play ("GoalHit");

		bool ballWasOwnedAtImpact = false;

		// Ownership is checked before disowning, because the score rule below needs to know
		// whether a player still held the ball.
		if (b.GetIsOwned ()) {

			ballWasOwnedAtImpact = true;

			b.ourOwner.ballManager.DisownBall ();
		}

		AudioController.Play("GoalScored_happy");




		// Fever points are reset only when the last touch came from a team other than the player's
		// team.
		if (b.lastOwner.ourTeam != mother.teamManager.playerTeam) {
			mother.XPmgr.ResetFeverPoints (mother.teamManager.playerTeam);
		}

		mother.ShakeCam (4);
		mother.postProcessMgr.SetBrightness (100f);
		Instantiate (mother.skinMgr.ourSkinMode==SkinMode.Normal ? b.GoalScoredFX : b.GoalScoredFXDB, new Vector3 (b.ourTransform.position.x, 0f, b.ourTransform.position.z), Quaternion.Euler (new Vector3 (-90f, 0f, 0f)));
		b.IsCollectible = false;
		int score = b.GoalValue;

		// A kick from the other half of the pitch scores 3. For example, with the goal at z=40,
		// the centre at z=0 and the kick at z=-5, the score becomes 3.
		if ((ourTransform.position.z > mother.pitchManager.CentrePoint.position.z && b.KickedFrom.z < mother.pitchManager.CentrePoint.position.z) || (ourTransform.position.z < mother.pitchManager.CentrePoint.position.z && b.KickedFrom.z > mother.pitchManager.CentrePoint.position.z)) {
			score = 3;
		}

		// This is checked last, so a ball still held when it went in always scores 1, even after a
		// long-range kick.
		if (ballWasOwnedAtImpact) {
			score = 1;
		}

		mother.uiManager.DoGoal (ourTeam, score, mother.ball.lastOwner.ourTeam);

		HandleScore (score);
		mother.XPmgr.Bank(ourTeam, score);
		mother.XPmgr.feverMultiplier = 1f;
		// The flag clears only after both one-second waits, so any goal during these two seconds
		// is ignored.
		yield return new WaitForSeconds (1f);
		mother.bulletTimeManager.EndBulletTime ();
		AudioController.Play ("ShortWhistle");
		yield return new WaitForSeconds (1f);
		inGoalProcedure = false;
	}

	void HandleScore(int score){
		// The score goes to the opposing team. An ourTeam of 0 credits team 1, and any other value
		// credits team 0.
		mother.teamManager.teams [ourTeam == 0 ? 1 : 0].score += score;
	}

}
