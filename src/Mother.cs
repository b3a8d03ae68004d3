/*
 * Holds references to the scene's managers and camera components so other scripts can reach them
 * through one object. Awake reads the next game mode from saved data. The rest of the class wraps
 * the camera's cinematics, shake and target list in simple calls.
 */
using UnityEngine;

public class Mother : MonoBehaviour {

	public GameDataManager gameDataManager;
	public InputManager inputManager;
	public GameStateManager gameStateMgr;
	public TeamManager teamManager;
	public UIManager uiManager;
	public PitchManager pitchManager;
	public PostProcessManager postProcessMgr;
	public LeagueGameplayManager leagueGameplayManager;
	public QuickPlayMenu qpMenu;
	public XPManager XPmgr;
	public TheLeagues theLeagues;
	public CameraStateManager camStateMgr;
	public WeatherManager weatherManager;
	public TheTimer theTimer;
	public PauseManager pauseManager;
	public TrainingManager trainingManager;
	public SkillsManager skillsManager;
	public SkinManager skinMgr;
	public Com.LuisPedroFonseca.ProCamera2D.ProCamera2DCinematics cinematics;
	public Com.LuisPedroFonseca.ProCamera2D.ProCamera2D proCam;
	public Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake camShake;
	public Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX transitions;
	public Ball ball;
	public BulletTimeManager bulletTimeManager;
	public PlayerHighlight playerHighlight;
	public PassingData passingDataUI;
	public TackleGrabIdentifier tackleGrabIdentifier;
	public Colorful.Blend healthOverlay;

	Transform prevCamTarget;

	GameMode gameMode = GameMode.Training;

	void Awake(){
		// If nothing is saved, the mode is LeaguePlay. An unrecognised string matches no case and
		// leaves the Training default from the field.
		string whatGameMode = "LeaguePlay";
		if (ES2.Exists("SaveData.txt?tag=NextGameMode")) {
			whatGameMode = ES2.Load <string> ("SaveData.txt?tag=NextGameMode");
		}
		switch (whatGameMode) {
		case "QuickPlay":
			gameMode = GameMode.QuickPlay;
			break;
		case "Tutorial":
			gameMode = GameMode.Training;
			break;
		case "LeaguePlay":
			gameMode = GameMode.LeaguePlay;
			break;
		case "DailyChallenge":
			gameMode = GameMode.DailyChallenge;
			break;
		}
	}

	void Start () {
		transitions.TransitionEnter ();
	}

	void Update () {
		// The overlay fades by 1% of what is left on each frame, for example 1 to 0.99 to 0.9801.
		// The fade speed therefore depends on frame rate.
		healthOverlay.Amount =Mathf.Lerp (healthOverlay.Amount, 0f, 0.01f);
	}

	public bool IsTraining(){
		return gameMode == GameMode.Training;
	}

	public GameMode GetGameMode(){
		return gameMode;
	}

	public void ShakeCam(int preset){
		camShake.Shake (preset);
	}

	public void ShakeStop(){
		camShake.StopShaking ();
	}

	public void DoCinematicFocus(Transform Target, float EaseInDur, float holdDur, float zoom = 1f){
		// Stopping and clearing first means the new target is the only one in the cinematic.
		cinematics.Stop ();
		cinematics.CinematicTargets.Clear ();
		cinematics.AddCinematicTarget(Target, EaseInDur, holdDur, zoom);
		cinematics.Play ();
	}

	public void EndCinematicFocus(){
		cinematics.Stop ();
	}

	public void SetNewCameraTarget(Transform newTarget){
		// This needs at least one camera target, and only the first one is remembered.
		prevCamTarget = proCam.CameraTargets [0].TargetTransform;
		proCam.CameraTargets.Clear ();
		proCam.AddCameraTarget (newTarget);
	}

	public void ReturnToPrevCamTarget(){
		if (prevCamTarget == null) {
			return;
		}
		// prevCamTarget is not cleared, so repeated calls keep going back to the same target.
		proCam.CameraTargets.Clear ();
		proCam.AddCameraTarget (prevCamTarget);
	}

}
