/*
 * Runs a football match as a state machine. SetGameState records the previous state, stores the
 * new one, raises shouldSetNewPosition, and starts or stops theTimer. On the next frame, Update
 * consumes that flag and either calls a positioning method or starts a coroutine named after the
 * new state. The public entry points StartGame, DoPenalty, DoThrowin, DoRedCard and SetHalfState
 * change the state, and the coroutines then stage players, ball, camera and UI panels before
 * handing back to Gameplay. Fields such as penaltyKicker, mostRecentPenaltyOffender, throwiner and
 * lastRedCardedPlayer carry data from an entry point to the coroutine that Update starts
 * afterwards.
 */
using Rewired;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class GameStateManager : MonoBehaviour {

    public TeamManager teamManager;
    public Mother mother;
    public KickOffUI kickOffUI;

    [Header("GameState")]
    public GameState currentGameState;
    /// <summary>
    /// Overwritten by every SetGameState call. Update compares it with NotInGame to spot the first
    /// frame after leaving that state.
    /// </summary>
    public GameState prevGameState;
    /// <summary>
    /// When true, StartGame skips the staged DoStart kick-off and drops straight into Gameplay.
    /// </summary>
    public bool QuickStart = false;
    public bool PlayBestAI = false;

    [Header("HalfTime")]
    public HalfState halfState;
    public TheTimer theTimer;
    public EMOpenCloseMotion halfTimeOpenClose;
    public TextMeshProUGUI HalfTimeText;
    public TextMeshProUGUI HalfTimeUpperText;

    [Header("Penalty")]
    public TextMeshProUGUI PenaltyOffenceText;
    public TextMeshProUGUI PenaltyStrikesText;
    public CanvasGroup PenaltyCanvasGroup;

    [Header("RedCard")]
    public CanvasGroup RedCardCanvasGroup;
    public TextMeshProUGUI RedCardInfoText;
    public EMOpenCloseMotion PenaltyOpenClose;
    public EMOpenCloseMotion RedCardOpenClose;
    public EMOpenCloseMotion MatchCancelledOpenClose;
    public EMOpenCloseMotion ThrowingOpenClose;

    [Header("CustomFX")]
    public ParticleSystem RefKissFX;

    [Header("FinalScorecard")]
    public FinalScorecard finalScorecard;

    [Header("Music")]
    public MusicManager musicManager;

    [Header("BloomStuff")]
    public SENaturalBloomAndDirtyLens lensDirt;

    /// <summary>
    /// Filled in by DoPenalty and read by the Penalty coroutine, so DoPenalty must run before that
    /// coroutine starts.
    /// </summary>
    ObjectController penaltyKicker;
    ObjectController mostRecentPenaltyOffender;
    string penaltyOffence;
    /// <summary>
    /// Stops a second ShowScorecard coroutine from starting while one is pending or shown.
    /// StartGame clears it.
    /// </summary>
    bool showingScorecard = false;

    /// <summary>
    /// Set to true each time Position_waitingForKickOff runs. Nothing in this class sets it back to
    /// false.
    /// </summary>
    public bool PosWaitForKO;

    /// <summary>
    /// Starts true, so the first Update dispatches on whatever currentGameState holds at load.
    /// </summary>
    bool shouldSetNewPosition = true;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces any inspector value. It may still be null, which is why every use below checks
        // it first.
        musicManager = FindObjectOfType<MusicManager>();
    }

    public void StartGame() {

        // A training session leaves the state and crowd loops untouched.
        if (mother.IsTraining()) return;

        showingScorecard = false;
        // These loops are started by string name, so they can be stopped by the same name.
        // Stopping them first keeps a restart from running two copies.
        StopCoroutine("IncidentalShouting");
        StopCoroutine("CollectiveCrowd");
        if (musicManager != null) {
            musicManager.EndCurrentTrack(0.01f);
            musicManager.PreloadTrack();
        }
        // Quick start: scatter everyone within the integer range -30..29 on x and z around the
        // pitch centre. Setting desiredPosition to the new spot stops the AI from walking back to
        // an old target.
        if (QuickStart) {
            foreach (Team t in teamManager.teams) {
                foreach (ObjectController p in t.players) {
                    p.ourTransform.position = teamManager.PitchCentre.position + new Vector3(UnityEngine.Random.Range(-30, 30), 0, UnityEngine.Random.Range(-30, 30));
                    p.aiControl.desiredPosition = p.ourTransform.position;
                }
            }
            mother.pitchManager.SetPitchWallCollision(true);
            SetGameState(GameState.Gameplay);
            // Unlike the staged start, control goes to the first player of team 0 rather than the
            // middle striker.
            teamManager.currentControlledPlayer = teamManager.teams[0].players[0];
            mother.ball.ourRigidbody.isKinematic = false;
            AudioController.Play("AmbientCrowd", 0.65f);
            StartCoroutine("IncidentalShouting");
            StartCoroutine("CollectiveCrowd");
        }
        else {
            StartCoroutine("DoStart");
        }
    }

    /// <summary>
    /// Waits 0–4 s at first, then 7–39 s between shouts; the int Random.Range excludes its maximum.
    /// It only plays during unpaused Gameplay and loops until StartGame stops it by name.
    /// </summary>
    IEnumerator IncidentalShouting() {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 5));
        while (true) {
            if (currentGameState == GameState.Gameplay && !mother.pauseManager.GetIsPaused()) {
                AudioController.Play("IncidentalShouting");
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(7, 40));
        }
    }

    /// <summary>
    /// Unlike IncidentalShouting, this plays in any state as long as the game is not paused, every
    /// 13–20 s after an initial 5–9 s.
    /// </summary>
    IEnumerator CollectiveCrowd() {
        yield return new WaitForSeconds(UnityEngine.Random.Range(5, 10));
        while (true) {
            if (!mother.pauseManager.GetIsPaused()) {
                AudioController.Play("CollectiveCrowd");
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(13, 21));
        }
    }

    /// <summary>
    /// Staged kick-off timeline: walls off and players lined up for 6 s, then WaitingForKickOff,
    /// then 1 s, then the kick-off banner for 4 s, then walls on and Gameplay. That is about 11 s
    /// in total.
    /// </summary>
    IEnumerator DoStart() {
        mother.pitchManager.SetPitchWallCollision(false);
        halfState = HalfState.FirstHalf;
        mother.DoCinematicFocus(mother.teamManager.PitchCentre, 5, 50);
        AudioController.Play("AmbientCrowd");
        StartCoroutine("IncidentalShouting");
        StartCoroutine("CollectiveCrowd");
        if (teamManager.currentControlledPlayer != null) teamManager.currentControlledPlayer.UnderInputControl = false;
        prevGameState = GameState.AllLinedUp;
        SetGameState(GameState.AllLinedUp);
        mother.ball.ourRigidbody.isKinematic = false;
        // Gives players time to walk to the line-up targets that Update sets on the next frame.
        yield return new WaitForSeconds(6);
        SetGameState(GameState.WaitingForKickOff);
        GoaliesToGoal();
        EveryoneLookAt(mother.ball.ourTransform.position);
        yield return new WaitForSeconds(1f);
        mother.EndCinematicFocus();
        // Index Count / 2 picks the middle striker: 3 strikers give index 1, 4 give index 2. It
        // throws if team 0 has no strikers.
        teamManager.SetMiddleStrikerAsControlled();
        teamManager.currentControlledPlayer = teamManager.teams[0].strikers[teamManager.teams[0].strikers.Count / 2];
        kickOffUI.DoKickOff();
        mother.camStateMgr.DisplayElement("KickOff", 4);
        yield return new WaitForSeconds(4f);
        // Pitch walls stay off while players walk on from outside and are enabled only once play
        // begins.
        mother.pitchManager.SetPitchWallCollision(true);
        SetGameState(GameState.Gameplay);
        if (musicManager != null) {
            musicManager.SetMusicType(MusicType.InGame);
            // Plays the track that StartGame asked MusicManager to preload.
            musicManager.PlayTrack("PRELOADED");
        }
    }

    /// <summary>
    /// Each team's goalie is sent to its own goal's position. Callers use this after a general
    /// positioning pass so goalies are not left at line-up spots.
    /// </summary>
    void GoaliesToGoal() {
        foreach (Team t in teamManager.teams) {
            t.ourGoalie.aiControl.nextPositionUpdate = 0f;
            t.ourGoalie.aiControl.SetDesiredPosition(t.ourGoal.ourTransform.position, 0, 0);
        }
    }

    /// <summary>
    /// The referee turns to the target as well as every player.
    /// </summary>
    void EveryoneLookAt(Vector3 target) {
        foreach (Team t in teamManager.teams) {
            foreach (ObjectController player in t.players) {
                player.LookAt(target);
            }
        }
        teamManager.theRef.LookAt(target);
    }

    // Update is called once per frame
    void Update()
    {

        // The cursor shows out of a match or when time is frozen, and hides during play.
        if (currentGameState == GameState.NotInGame || Time.timeScale == 0) Cursor.visible = true;
        else Cursor.visible = false;

        // The first frame after leaving NotInGame, teams are set up if that has not happened yet.
        if (currentGameState != GameState.NotInGame && prevGameState == GameState.NotInGame) {
            if (!teamManager.SetupIsComplete) teamManager.SetupTeams();
        }

        // The flag is consumed once, so each state change stages its positions or starts its
        // coroutine exactly once. Gameplay and NotInGame need no staging. The coroutines are
        // started by string name and must match the method names below.
        if (shouldSetNewPosition) {
            shouldSetNewPosition = false;
            switch (currentGameState) {
                case GameState.Gameplay:
                    break;
                case GameState.WaitingForKickOff:
                    Position_waitingForKickOff();
                    break;
                case GameState.GoalScored:
                    StartCoroutine("Position_goalScored");
                    break;
                case GameState.FuckOffThePitch:
                    Position_fuckOffThePitch();
                    break;
                case GameState.HalfTime:
                    StartCoroutine("HalfTime");
                    break;
                case GameState.AllLinedUp:
                    Position_lineUpAllPlayers();
                    break;
                case GameState.Penalty:
                    StartCoroutine("Penalty");
                    break;
                case GameState.RedCard:
                    StartCoroutine("RedCard");
                    break;
                case GameState.AllPlayersRedCarded:
                    Position_allPlayersSentOff();
                    break;
                case GameState.Throwin:
                    StartCoroutine("Throwin");
                    break;
            }
        }
        
        // A factor of 0.001 per frame moves 0.1% of the remaining gap each frame. For example,
        // going from 0.2 toward 0.62 adds about 0.00042 on the first frame, so the fade is slow
        // and depends on frame rate.
        if (currentGameState == GameState.NotInGame) {
            lensDirt.lensDirtIntensity = Mathf.Lerp(lensDirt.lensDirtIntensity, 0.2f, 0.001f);
        }
        else {
            lensDirt.lensDirtIntensity = Mathf.Lerp(lensDirt.lensDirtIntensity, 0.62f, 0.001f);
        }
    }

    public void DoThrowin() {
        // Ignored outside Gameplay, so repeated triggers during a stoppage do nothing.
        if (currentGameState != GameState.Gameplay) return;
        if (mother.ball.ourOwner != null) mother.ball.ourOwner.ballManager.DisownBall();
        // The ball stays uncollectible until the Throwin coroutine sets it back.
        mother.ball.IsCollectible = false;
        SetGameState(GameState.Throwin);
    }


    /// <summary>
    /// Records a foul and switches to the Penalty state. It is ignored outside Gameplay, so a
    /// second foul during the stoppage is not counted.
    /// </summary>
    public void DoPenalty(ObjectController offender, ObjectController offendee, string reason) {
        if (currentGameState != GameState.Gameplay) return;
        if (mother.ball.ourOwner != null) mother.ball.ourOwner.ballManager.DisownBall();
        // Fever points reset only when the human player's team committed the foul.
        if (offender.ourTeam == mother.teamManager.playerTeam) mother.XPmgr.ResetFeverPoints(mother.teamManager.playerTeam);
        mother.ball.IsCollectible = false;
        // The fouled player takes the kick, unless that player is a goalie, in which case the
        // first player of the fouled team takes it.
        if (offendee.ourPlayerType != PlayerType.Goalie) penaltyKicker = offendee;
        else penaltyKicker = mother.teamManager.teams[offendee.ourTeam].players[0];
        mostRecentPenaltyOffender = offender;
        penaltyOffence = reason;
        // Strikes count per offending team. The Penalty coroutine sends off a player when the
        // count is exactly 3 and then resets it to 0.
        mother.teamManager.teams[offender.ourTeam].penaltyStrikes++;
        PenaltyCanvasGroup.alpha = 1f;
        string teamName = mother.teamManager.teams[offender.ourTeam].ourTeamProfile.TinyTeamName;
        // Only counts 1 to 3 have text. Any other count leaves the previous text in place.
        switch (mother.teamManager.teams[offender.ourTeam].penaltyStrikes) {
            case 1:
                PenaltyStrikesText.text = teamName + ", STRIKE I";
                break;
            case 2:
                PenaltyStrikesText.text = teamName + ", STRIKE II";
                break;
            case 3:
                PenaltyStrikesText.text = teamName + ", STRIKE III";
                break;
        }
        SetGameState(GameState.Penalty);
    }

    /// <summary>
    /// Always raises shouldSetNewPosition, even when s equals the current state, so setting the
    /// same state again re-runs its staging. The timer runs only while the state is Gameplay.
    /// </summary>
    public void SetGameState(GameState s) {
        // SetupTeams runs whenever the state leaves NotInGame, before prevGameState is
        // overwritten.
        if (currentGameState == GameState.NotInGame) {
            teamManager.SetupTeams();
        }
        prevGameState = currentGameState;
        currentGameState = s;
        shouldSetNewPosition = true;
        if (s == GameState.Gameplay) {
            theTimer.StartTimer();
        }
        else {
            theTimer.StopTimer();
        }
    }

    public void SetHalfState(HalfState h) {
        halfState = h;
        // Restores normal speed in case time was frozen or slowed when the half ended.
        Time.timeScale = 1f;
        switch (h) {
            // SecondHalf flips each goal's ourTeam between 0 and 1. The HalfTime coroutine that
            // Update starts then calls DoSwapGoals.
            case HalfState.SecondHalf:
                SetGameState(GameState.HalfTime);
                mother.camStateMgr.DisplayElement("HALFTIME", 3);
                foreach(Team t in mother.teamManager.teams) {
                    t.ourGoal.ourTeam = t.ourGoal.ourTeam == 0 ? 1 : 0;
                }
                AudioController.Play(mother.skinMgr.ourSkinMode == SkinMode.Pixel ? "InfractionWhistle" : "DBBigWhistle");
                break;

            // EndHalf finishes the match through the FuckOffThePitch staging and queues the
            // scorecard once.
            case HalfState.EndHalf:
                if (mother.ball.ourOwner != null) mother.ball.ourOwner.ballManager.DisownBall();
                mother.DoCinematicFocus(mother.teamManager.PitchCentre, 5f, 5f);
                SetGameState(GameState.FuckOffThePitch);
                AudioController.Play(mother.skinMgr.ourSkinMode == SkinMode.Pixel ? "EndWhistle" : "DBBigWhistle");
                if (!showingScorecard) StartCoroutine("ShowScorecard");
                break;
            // EarlyEnd goes to AllPlayersRedCarded instead. Any other HalfState only stores the
            // value and resets timeScale.
            case HalfState.EarlyEnd:
                if (mother.ball.ourOwner != null) mother.ball.ourOwner.ballManager.DisownBall();
                mother.DoCinematicFocus(mother.teamManager.PitchCentre, 5f, 5f);
                SetGameState(GameState.AllPlayersRedCarded);
                AudioController.Play("EndWhistle");
                if (!showingScorecard) StartCoroutine("ShowScorecard");
                break;
        }
    }

    public IEnumerator ShowScorecard() {
        // The flag is set before the 4 s wait, so calls made during the delay do not start another
        // copy.
        showingScorecard = true;
        yield return new WaitForSeconds(4);
        finalScorecard.Show(true);
    }


    public void Position_lineUpAllPlayers() {
        foreach (Team t in teamManager.teams) {
            for (int i = 0; i < t.players.Count; i++) {
                // Spreads players 5 units apart around x = 0. The subtracted term uses integer
                // division: 5 players give 20/2 = 10, so x is -10, -5, 0, 5, 10. 4 players give
                // 15/2 = 7, so x is -7, -2, 3, 8.
                float x = (i * 5) - (((t.players.Count - 1) * 5) / 2);
                // Puts each team 12 units from the centre on the side of its own goal.
                float y = 12 * OurGoalFloatMultiplier(t.players[i].ourGoal);
                t.players[i].aiControl.SetDesiredPosition(mother.pitchManager.CentrePoint.position + new Vector3(x, 0, y), 0, 0);
            }
        }
        // The referee stands 30 units along x from the centre with up to 2 units of random z.
        teamManager.theRef.aiControl.SetDesiredPosition(mother.pitchManager.CentrePoint.position + new Vector3(30, 0, UnityEngine.Random.Range(-2f, 2f)), 0, 0);
    }

    public void Position_lineUpInFrontOfGoal() {
        foreach (Team t in teamManager.teams) {
            for (int i = 0; i < t.players.Count; i++) {
                float x = (i * 5) - (((t.players.Count - 1) * 5) / 2);
                // The sign is reversed from the centre line-up, so each row sits 12 units in front
                // of its own goal toward the centre. The same integer-division spread is used for
                // x.
                float y = -12 * OurGoalFloatMultiplier(t.players[i].ourGoal);
                t.players[i].aiControl.SetDesiredPosition(t.players[i].ourGoal.transform.position + new Vector3(x, 0, y), 0, 0);
            }
        }
    }

    /// <summary>
    /// Kick-off formation: each player gets the team profile offset for its index, mirrored to its
    /// own half.
    /// </summary>
    public void Position_waitingForKickOff() {
        PosWaitForKO = true;
        SetEveryoneIdle();

        teamManager.theRef.aiControl.SetDesiredPosition(mother.pitchManager.CentrePoint.position + new Vector3(20, 0, 0), 0, 0);

        foreach (Team t in teamManager.teams) {
            // The loop stops before the last player of each list, who keeps its current target.
            // PlayerPosOffsets needs at least Count - 1 entries.
            for (int i = 0; i < t.players.Count - 1; i++) {
                Vector3 posToAimFor = t.ourTeamProfile.PlayerPosOffsets[i];
                // Integer ranges: the x jitter is -5..4. Random.Range(-5, 0) returns -5..-1, so
                // subtracting it adds 1..5 to z. For example, an offset z of 10 with a draw of -3
                // becomes 13, then -13 if the goal lies below the centre.
                posToAimFor.x += UnityEngine.Random.Range(-5, 5);
                posToAimFor.z -= UnityEngine.Random.Range(-5, 0);
                posToAimFor.z *= OurGoalFloatMultiplier(t.players[i].ourGoal);
                posToAimFor += mother.pitchManager.CentrePoint.position;
                t.players[i].aiControl.SetDesiredPosition(posToAimFor, 0, 0);
                t.players[i].aiControl.nextPositionUpdate = 0f;
            }
        }
    }

    /// <summary>
    /// Ends a full match. The ball is reset, players walk off to PlayersSpawn, the league records
    /// the result, and the state becomes NotInGame.
    /// </summary>
    public void Position_fuckOffThePitch() {
        mother.pitchManager.SetPitchWallCollision(false);
        mother.ball.SetToPosition(mother.pitchManager.CentrePoint.position, true);
        mother.DoCinematicFocus(mother.teamManager.PitchCentre, 6f, 6f, 0.45f);
        // Unlike the other staging methods, this does not check for a null controlled player.
        teamManager.currentControlledPlayer.UnderInputControl = false;
        HalfTimeText.text = "HOME TIME!";
        HalfTimeUpperText.text = "THE SECOND DIVISION";
        mother.camStateMgr.DisplayElement("HALFTIME", 3);
        foreach (Team t in teamManager.teams) {
            for (int i = 0; i < t.players.Count; i++) {
                float x = (i * 5) - (((t.players.Count - 1) * 5) / 2);
                float y = 12 * OurGoalFloatMultiplier(t.players[i].ourGoal);
                t.players[i].aiControl.SetDesiredPosition(mother.pitchManager.PlayersSpawn.position + new Vector3(x, 0, y), 0, 0);
            }
        }
        // RegisterAResult is given the higher-scoring team first. The debug flag always records
        // team 0 as that team.
        if (finalScorecard.DEBUG_PlayerAlwaysWins) {
            mother.theLeagues.RegisterAResult(teamManager.teams[0].ourTeamProfile, teamManager.teams[1].ourTeamProfile);
        } else if (teamManager.teams[0].score == teamManager.teams[1].score) {
            mother.theLeagues.RegisterADraw(teamManager.teams[0].ourTeamProfile, teamManager.teams[1].ourTeamProfile);
        } else if (teamManager.teams[0].score > teamManager.teams[1].score) {
            mother.theLeagues.RegisterAResult(teamManager.teams[0].ourTeamProfile, teamManager.teams[1].ourTeamProfile);
        } else if (teamManager.teams[0].score < teamManager.teams[1].score) {
            mother.theLeagues.RegisterAResult(teamManager.teams[1].ourTeamProfile, teamManager.teams[0].ourTeamProfile);
        }
        if (mother.GetGameMode() == GameMode.Story) {
            mother.theLeagues.teamGenerator.SaveTeams();
        }
        // Called from Update, so this raises the flag again, but NotInGame has no case in Update's
        // switch.
        SetGameState(GameState.NotInGame);
    }

    /// <summary>
    /// Waits 5 s, then asks TeamManager to end the game.
    /// </summary>
    IEnumerator DoEndGame() {
        yield return new WaitForSeconds(5f);
        teamManager.EndGame();
    }

    /// <summary>
    /// Same walk-off as a full-time finish, but it shows the match-cancelled panel, records no
    /// league result and leaves the state unchanged.
    /// </summary>
    public void Position_allPlayersSentOff() {
        mother.pitchManager.SetPitchWallCollision(false);
        mother.ball.SetToPosition(mother.pitchManager.CentrePoint.position, true);
        mother.DoCinematicFocus(mother.teamManager.PitchCentre, 6f, 6f, 0.45f);
        if (teamManager.currentControlledPlayer != null) teamManager.currentControlledPlayer.UnderInputControl = false;
        MatchCancelledOpenClose.OpenClose(true);
        foreach (Team t in teamManager.teams) {
            for (int i = 0; i < t.players.Count; i++) {
                float x = (i * 5) - (((t.players.Count - 1) * 5) / 2);
                float y = 12 * OurGoalFloatMultiplier(t.players[i].ourGoal);
                t.players[i].aiControl.SetDesiredPosition(mother.pitchManager.PlayersSpawn.position + new Vector3(x, 0, y), 0, 0);
            }
        }
    }

    public void Position_Throwin() {
        foreach (Team t in teamManager.teams) {
            for (int i = 0; i < t.players.Count; i++) {
                // Throw-in crowding below; each player's target is built from the ball's position.
                float dist = UnityEngine.Random.Range(10f, mother.pitchManager.PitchDiameter / 2);
                float amt = UnityEngine.Random.Range(0.5f, 0.8f);
                // Each target lies 50–80% of the way from the centre to the ball, then gets -10..9
                // x and -20..19 z of integer jitter. Goalies get a target too, but callers then
                // send them back with GoaliesToGoal.
                Vector3 pos = Vector3.Lerp(mother.pitchManager.CentrePoint.position, mother.ball.ourTransform.position, amt);
                int randX = 10;
                int randY = 20;
                pos.x += UnityEngine.Random.Range(-randX, randX);
                pos.z += UnityEngine.Random.Range(-randY, randY);
                t.players[i].aiControl.SetDesiredPosition(pos, 0, 0);
            }
        }
    }

    public void SetEveryoneIdle() {
        foreach (Team t in teamManager.teams) {
            foreach (ObjectController player in t.players) {
                player.SetObjectState(ObjectState.Idle);
            }
        }
    }

    /// <summary>
    /// Goal celebration and restart. All players and the referee freeze, then the referee walks to
    /// the scorer, the kiss plays, and the ball is lifted above the centre. Kick-off positions are
    /// set, the trailing side may be strengthened, and play resumes after about 12 s plus the
    /// referee's walk.
    /// </summary>
    public IEnumerator Position_goalScored() {
        teamManager.lastGoalScorer.aiControl.StopWhereYouAre(999, 999);
        teamManager.theRef.aiControl.StopWhereYouAre(50, 50);
        teamManager.lastGoalScorer.SetObjectDirection(new Vector3(0, -1, 0));
        teamManager.currentControlledPlayer.UnderInputControl = false;
        foreach (Team t in teamManager.teams) {
            foreach (ObjectController player in t.players) {
                player.aiControl.StopWhereYouAre(50, 50);
                player.ForceObjectDirDirectAndInstant(ObjectDir.Down);
                player.MoveVector = Vector2.zero;
                player.ourRigidbody.velocity = Vector3.zero;
                player.UnderInputControl = false;
                // The side the goal went against looks dejected and everyone else celebrates.
                if (teamManager.lastGoalScoredAgainstTeam == player.ourTeam) {
                    player.SetObjectState(ObjectState.Dejected);
                }
                else {
                    player.SetObjectState(ObjectState.Celebrating);
                }
            }
        }
        yield return new WaitForSeconds(1f);
        teamManager.theRef.SetObjectState(ObjectState.Idle);
        Vector3 refPos = teamManager.theRef.ourTransform.position;
        // The referee's target is 2 units beside the scorer on the side the referee is already on,
        // so the referee does not cross over the scorer.
        Vector3 refDesPos = new Vector3(refPos.x > teamManager.lastGoalScorer.ourTransform.position.x ? 2 : -2, 0, 0) + teamManager.lastGoalScorer.ourTransform.position;
        teamManager.theRef.aiControl.SetDesiredPosition(refDesPos, 20, 20);
        mother.DoCinematicFocus(teamManager.lastGoalScorer.ourTransform, 0.5f, 50f, 1.4f);
        // This wait has no timeout. If the referee never gets within 1 unit of the target, the
        // restart never happens.
        while (Vector3.Distance(refDesPos, teamManager.theRef.ourTransform.position) > 1f) {
            yield return null;
        }
        teamManager.theRef.aiControl.StopWhereYouAre(10, 10);
        teamManager.lastGoalScorer.SetObjectState(ObjectState.Idle);
        {
            float x = 10;
            // Turns the referee 10 units toward the scorer along x: negative when the scorer is at
            // smaller x.
            if (teamManager.lastGoalScorer.ourTransform.position.x < teamManager.theRef.ourTransform.position.x) x *= -1;
            teamManager.theRef.LookAt(teamManager.theRef.ourTransform.position + new Vector3(x, 0, 0));
            yield return new WaitForSeconds(0.2f);
        }
        teamManager.theRef.SetObjectState(ObjectState.Kissing);
        {
            // The effect spawns halfway between the referee and the scorer, raised 3 units on z.
            Vector3 kissPos = Vector3.Lerp(teamManager.theRef.ourTransform.position, teamManager.lastGoalScorer.ourTransform.position, 0.5f) + new Vector3(0, 0, 3);
            Instantiate(RefKissFX, kissPos, Quaternion.Euler(new Vector3(-90, 0, 0)));
            AudioController.Play("Kiss");
            yield return new WaitForSeconds(5f);
        }
        Instantiate(mother.ball.BallGoAway, mother.ball.ourTransform.position, Quaternion.Euler(new Vector3(-90, 0, 0)));
        yield return new WaitForSeconds(0.1f);
        // The ball is parked 50 units above the centre, first with true and later, after the
        // players are placed, with false.
        mother.ball.SetToPosition(new Vector3(mother.pitchManager.CentrePoint.position.x, 50f, mother.pitchManager.CentrePoint.position.z), true);
        yield return new WaitForSeconds(1f);
        mother.EndCinematicFocus();
        Position_waitingForKickOff();
        GoaliesToGoal();
        teamManager.theRef.SetObjectState(ObjectState.Idle);
        mother.ball.SetToPosition(new Vector3(mother.pitchManager.CentrePoint.position.x, 50f, mother.pitchManager.CentrePoint.position.z), false);
        mother.ball.IsCollectible = true;
        mother.ball.ResetFreshTouch();
        yield return new WaitForSeconds(1.5f);
        EveryoneLookAt(mother.ball.ourTransform.position);
        kickOffUI.DoKickOff();
        mother.camStateMgr.DisplayElement("KickOff", 4);
        int t0Score = mother.teamManager.teams[0].score;
        int t1Score = mother.teamManager.teams[1].score;
        // Team 0 leading by 3 or more strengthens the opponents by a random 0.2–0.4. For example,
        // 4–1 gives diff 3 and triggers it. In Story mode this is skipped when the opponents lead
        // the league (position 0).
        int diff = t0Score - t1Score;
        if (diff > 2) {
            if (diff > 2) {
                if (mother.GetGameMode() != GameMode.Story || mother.GetGameMode() == GameMode.Story && mother.teamManager.teams[1].ourTeamProfile.currentPosInLeague != 0) {
                    mother.teamManager.EnhanceOpponents(UnityEngine.Random.Range(0.2f, 0.4f));
                }
            }
        }
        yield return new WaitForSeconds(3f);
        teamManager.SetMiddleStrikerAsControlled();
        yield return new WaitForSeconds(1f);
        SetGameState(GameState.Gameplay);
    }

    /// <summary>
    /// Half-time restart: swaps goals, stages kick-off positions with the ball held above the
    /// centre for 5 s, shows the kick-off banner, and returns to Gameplay after another 4 s.
    /// </summary>
    public IEnumerator HalfTime() {
        teamManager.DoSwapGoals();
        mother.DoCinematicFocus(mother.teamManager.PitchCentre, 5, 5);
        Position_waitingForKickOff();
        GoaliesToGoal();
        teamManager.currentControlledPlayer.UnderInputControl = false;
        if (mother.ball.ourOwner != null) mother.ball.ourOwner.ballManager.DisownBall();
        mother.ball.SetToPosition(new Vector3(mother.pitchManager.CentrePoint.position.x, 50f, mother.pitchManager.CentrePoint.position.z), true);
        yield return new WaitForSeconds(5f);
        mother.ball.SetToPosition(new Vector3(mother.pitchManager.CentrePoint.position.x, 50f, mother.pitchManager.CentrePoint.position.z), false);
        mother.ball.IsCollectible = true;
        mother.EndCinematicFocus();
        kickOffUI.DoKickOff();
        mother.camStateMgr.DisplayElement("KickOff", 5f);
        teamManager.SetMiddleStrikerAsControlled();
        yield return new WaitForSeconds(4f);
        SetGameState(GameState.Gameplay);
    }

    /// <summary>
    /// Penalty sequence. It announces the foul, and a third strike red-cards the offender first.
    /// The ball is stopped and, inside a pitch zone, moved to that zone's spot. It then waits for
    /// the kicker to reach the run-up point, for the kick to start and for the ball to leave the
    /// kicker.
    /// </summary>
    public IEnumerator Penalty() {
        Debug.Log("DOING PENALTY");
        AudioController.Play(mother.skinMgr.ourSkinMode == SkinMode.Pixel ? "InfractionWhistle" : "DBBigWhistle");
        PenaltyOffenceText.text = penaltyOffence;
        mother.camStateMgr.DisplayElement("PENALTY", 3);
        bool redCard = false;
        // Exactly 3 strikes triggers a send-off. DoPenalty has already incremented the count.
        if (mother.teamManager.teams[mostRecentPenaltyOffender.ourTeam].penaltyStrikes == 3) {
            mother.SetNewCameraTarget(mostRecentPenaltyOffender.ourTransform);
            redCard = true;
        }
        if (mother.ball.ourOwner != null) mother.ball.ourOwner.ballManager.DisownBall();
        mother.ball.IsCollectible = false;
        Position_lineUpInFrontOfGoal();
        GoaliesToGoal();

        if (teamManager.currentControlledPlayer != null) teamManager.currentControlledPlayer.UnderInputControl = false;
        // Each frame halves the horizontal velocity and keeps y. A horizontal speed of 8 falls
        // below 0.1 after 7 frames: 8, 4, 2, 1, 0.5, 0.25, 0.125, 0.0625.
        while (mother.ball.ourRigidbody.velocity.magnitude > 0.1f) {
            mother.ball.ourRigidbody.velocity = Vector3.Lerp(mother.ball.ourRigidbody.velocity, new Vector3(0f, mother.ball.ourRigidbody.velocity.y, 0f), 0.5f);
            yield return null;
        }
        mother.ball.ourRigidbody.velocity = new Vector3(0f, mother.ball.ourRigidbody.velocity.y, 0f);
        yield return new WaitForSeconds(2f);

        bool MoveBallToPenaltySpot = false;
        Vector3 resetPos = mother.pitchManager.CentrePoint.position;
        // If several zones report the ball, the last one checked decides. The ball's collider is
        // removed from that zone's sensor list before the ball is moved. If no zone contains the
        // ball, it stays where it stopped.
        foreach (PitchZone pz in mother.pitchManager.pitchZones) {
            if (pz.ContainsBall) {
                resetPos = pz.OurPenaltySpot.position;
                pz.ourSensor.RemoveFromList(mother.ball.ourCollider);
                MoveBallToPenaltySpot = true;
            }
        }
        if (MoveBallToPenaltySpot) {
            mother.ball.SetToPosition(new Vector3(resetPos.x, 30, resetPos.z), false);
            yield return new WaitForSeconds(1);
        }

        // The kicker is on layer 12 until it owns the ball again, then goes back to layer 9.
        penaltyKicker.gameObject.layer = 12;
        // The run-up point is 10 units from the ball along z, toward the kicker's own goal, so the
        // kicker faces the opponents.
        Vector3 kickPos = new Vector3(mother.ball.ourTransform.position.x, 0, mother.ball.ourTransform.position.z) + new Vector3(0, 0, penaltyKicker.ourGoal.ourTransform.position.z < mother.pitchManager.CentrePoint.position.z ? -10f : 10f);
        penaltyKicker.aiControl.SetDesiredPosition(kickPos, 10, 10);

        // Runs at most once: redCard is cleared at the end. If the offending team has nobody left,
        // the coroutine ends without a kick.
        while (redCard) {
            yield return new WaitForSeconds(3);
            PenaltyCanvasGroup.alpha = 0;

            RedCardCanvasGroup.alpha = 1;
            string type = mostRecentPenaltyOffender.ourPlayerType.ToString().ToUpper() + "S";
            string whoseTeam = mostRecentPenaltyOffender.ourTeam == mother.teamManager.playerTeam ? "YOUR " : "THEIR ";
            RedCardInfoText.text = "ONE OF " + whoseTeam + type + " HAS BEEN\nORDERED OUT OF THE ARENA";
            mother.camStateMgr.DisplayElement("RED CARD", 4);
            mostRecentPenaltyOffender.gameObject.layer = 12;
            mother.teamManager.RedCardPlayer(mostRecentPenaltyOffender);
            mostRecentPenaltyOffender.UnderInputControl = false;
            // If the human was controlling the sent-off player, input passes to the first
            // remaining player of the human's team.
            if (teamManager.currentControlledPlayer == mostRecentPenaltyOffender) {
                teamManager.currentControlledPlayer = null;
                if (teamManager.teams[teamManager.playerTeam].players.Count > 0) teamManager.teams[teamManager.playerTeam].players[0].UnderInputControl = true;
            }
            teamManager.PromoteDefenderToStrikerIfNeeded(mostRecentPenaltyOffender.ourTeam);
            // No timeout: this waits until the sent-off player is within 2 units of its exit
            // target.
            while (Vector3.Distance(mostRecentPenaltyOffender.ourTransform.position, mostRecentPenaltyOffender.aiControl.desiredPosition) > 2f) {
                yield return null;
            }
            yield return new WaitForSeconds(2);
            mother.ReturnToPrevCamTarget();
            yield return new WaitForSeconds(3);
            RedCardCanvasGroup.alpha = 0;
            mother.teamManager.teams[mostRecentPenaltyOffender.ourTeam].penaltyStrikes = 0;
            redCard = false;
            if (!teamManager.AreThereAnyPlayersLeft(mostRecentPenaltyOffender.ourTeam)) {
                SetGameState(GameState.AllPlayersRedCarded);
                yield break;
            }
        }
        mother.DoCinematicFocus(mother.ball.ourTransform, 5f, 5f);

        // Waits until the kicker is within 1.5 units of the run-up point.
        while (Vector3.Distance(penaltyKicker.ourTransform.position, kickPos) > 1.5f) {
            yield return null;
        }
        penaltyKicker.aiControl.StopWhereYouAre(1, 1);
        penaltyKicker.MoveVector = Vector2.zero;
        penaltyKicker.LookAt(mother.ball.ourTransform.position);

        // A human kicker takes control directly; an AI kicker gets TakePenalty, told whether the
        // ball was placed on a spot.
        if (penaltyKicker.ourTeam == teamManager.playerTeam) {
            teamManager.currentControlledPlayer = penaltyKicker;
            teamManager.currentControlledPlayer.UnderInputControl = true;
        }
        else {
            penaltyKicker.aiControl.SwitchState(new TakePenalty(MoveBallToPenaltySpot), true);
        }

        SetGameState(GameState.Penalty_waitingForInput);
        // Holds in Penalty_waitingForInput until the kicker's MoveVector reaches 0.3, from human
        // input or the AI state. It logs every frame while waiting.
        while (penaltyKicker.MoveVector.magnitude < 0.3f) {
            Debug.Log("waitin");
            yield return null;
        }
        mother.ball.IsCollectible = true;

        if (teamManager.currentControlledPlayer != null) teamManager.currentControlledPlayer.UnderInputControl = true;
        // The timer restarts here, before the kick, while the coroutine keeps watching the kicker.
        SetGameState(GameState.Gameplay);
        while (penaltyKicker.ballManager.ourBall == null) {
            yield return null;
        }
        penaltyKicker.gameObject.layer = 9;

        // The close cinematic on the opponent goal is used only when the ball was placed on a
        // penalty spot.
        if (MoveBallToPenaltySpot) mother.DoCinematicFocus(penaltyKicker.opponentGoal.PenaltyCinematicFocus, 0.3f, 10, 0.8f);

        if (penaltyKicker.UnderInputControl) {
            penaltyKicker.ballManager.SetInForcedKick(true);
        }
        else {
            penaltyKicker.aiControl.SwitchState(new TakePenalty(false), true);
        }

        // Waits until the ball leaves the kicker, then releases the camera and sets Gameplay
        // again.
        while (penaltyKicker.ballManager.ourBall != null) {
            yield return null;
        }
        mother.EndCinematicFocus();
        SetGameState(GameState.Gameplay);
    }

    /// <summary>
    /// Throw-in sequence: the first player of the team opposing the ball's last owner walks to the
    /// ball, takes it and plays it back in. ball.lastOwner must be set.
    /// </summary>
    IEnumerator Throwin() {
        Debug.Log("DOING THROWIN");
        AudioController.Play(mother.skinMgr.ourSkinMode == SkinMode.Pixel ? "InfractionWhistle" : "DBBigWhistle");
        mother.camStateMgr.DisplayElement("THROWING", 1.5f);
        if (mother.ball.ourOwner != null) mother.ball.ourOwner.ballManager.DisownBall();
        mother.ball.IsCollectible = false;
        Position_Throwin();
        GoaliesToGoal();

        if (teamManager.currentControlledPlayer != null) teamManager.currentControlledPlayer.UnderInputControl = false;
        mother.ball.ourRigidbody.velocity = new Vector3(0f, mother.ball.ourRigidbody.velocity.y, 0f);

        throwiner = mother.teamManager.teams[mother.ball.lastOwner.enemyTeam].players[0];
        throwiner.aiControl.SetDesiredPosition(mother.ball.ourTransform.position, 10, 10);
        // No timeout: this waits until the taker is within 0.5 units of the ball.
        while (Vector3.Distance(throwiner.ourTransform.position, mother.ball.ourTransform.position) > 0.5f) {
            yield return null;
        }
        throwiner.aiControl.StopWhereYouAre(1, 1);
        throwiner.MoveVector = Vector2.zero;
        throwiner.LookAt(mother.pitchManager.CentrePoint.position);

        if (throwiner.ourTeam == teamManager.playerTeam) {
            teamManager.currentControlledPlayer = throwiner;
            teamManager.currentControlledPlayer.UnderInputControl = true;
        }
        else {
            throwiner.aiControl.SwitchState(new TakePenalty(true), true);
        }


        // Unlike Penalty, there is no wait between Penalty_waitingForInput and Gameplay; both are
        // set in the same frame.
        SetGameState(GameState.Penalty_waitingForInput);

        mother.ball.IsCollectible = true;

        // If no player is under human control, the AI taker is switched to TakePenalty(false)
        // straight away.
        if (teamManager.currentControlledPlayer != null) teamManager.currentControlledPlayer.UnderInputControl = true;
        else throwiner.aiControl.SwitchState(new TakePenalty(false), true);
        SetGameState(GameState.Gameplay);
        // Waits until the taker owns the ball, then restores layer 9 and starts the kick.
        while (throwiner.ballManager.ourBall == null) {
            yield return null;
        }
        throwiner.gameObject.layer = 9;

        if (throwiner.UnderInputControl) {
            throwiner.ballManager.SetInForcedKick(true);
        }
        else {
            throwiner.aiControl.SwitchState(new TakePenalty(false), true);
        }

        while (throwiner.ballManager.ourBall != null) {
            yield return null;
        }
        mother.EndCinematicFocus();
        SetGameState(GameState.Gameplay);
    }

    /// <summary>
    /// Unlike DoPenalty, this does not check the current state. Any kick in progress is ended and
    /// the ball released before the RedCard coroutine runs.
    /// </summary>
    public void DoRedCard(ObjectController player) {
        if (player.ballManager.kicking) player.ballManager.EndKicking();
        player.ballManager.DisownBall();
        lastRedCardedPlayer = player;
        SetGameState(GameState.RedCard);
    }

    /// <summary>
    /// Set in Throwin and used only there.
    /// </summary>
    ObjectController throwiner;
    /// <summary>
    /// Set by DoRedCard and read by the RedCard coroutine.
    /// </summary>
    ObjectController lastRedCardedPlayer;

    /// <summary>
    /// Red-card sequence. Everyone stops and the ball is slowed. The player is sent off while the
    /// camera follows, and play resumes as Gameplay, or AllPlayersRedCarded if that team is now
    /// empty.
    /// </summary>
    public IEnumerator RedCard() {
        Debug.Log("DOING RedCard");
        AudioController.Play(mother.skinMgr.ourSkinMode == SkinMode.Pixel ? "InfractionWhistle" : "DBBigWhistle");
        mother.camStateMgr.DisplayElement("RED CARD", 4);
        if (mother.ball.ourOwner != null) mother.ball.ourOwner.ballManager.DisownBall();
        mother.ball.IsCollectible = false;

        foreach (ObjectController player in teamManager.AllPlayers) {
            player.aiControl.StopWhereYouAre(0, 0);
        }

        // Not null-checked, so this needs a controlled player to exist.
        teamManager.currentControlledPlayer.UnderInputControl = false;
        // Each frame moves 10% of the way toward zero horizontal velocity, so it is slower than
        // the Penalty damping. A speed of 8 needs 42 frames to fall below 0.1, since 0.9^42 × 8 ≈
        // 0.095.
        while (mother.ball.ourRigidbody.velocity.magnitude > 0.1f) {
            mother.ball.ourRigidbody.velocity = Vector3.Lerp(mother.ball.ourRigidbody.velocity, new Vector3(0f, mother.ball.ourRigidbody.velocity.y, 0f), 0.1f);
            yield return null;
        }
        mother.ball.ourRigidbody.velocity = new Vector3(0f, mother.ball.ourRigidbody.velocity.y, 0f);
        yield return new WaitForSeconds(2f);
        mother.ball.IsCollectible = false;

        lastRedCardedPlayer.gameObject.layer = 12;
        mother.teamManager.RedCardPlayer(lastRedCardedPlayer);
        lastRedCardedPlayer.UnderInputControl = false;

        // The achievement unlocks only when the sent-off player was the one the human controlled.
        // Control then passes to the first player left on the human's team.
        if (teamManager.currentControlledPlayer == lastRedCardedPlayer) {
            teamManager.currentControlledPlayer = null;
            if (teamManager.teams[teamManager.playerTeam].players.Count > 0) teamManager.teams[teamManager.playerTeam].players[0].UnderInputControl = true;
            AchievementManager.UnlockAchievement("SeeingRed");
        }

        teamManager.PromoteDefenderToStrikerIfNeeded(lastRedCardedPlayer.ourTeam);
        mother.SetNewCameraTarget(lastRedCardedPlayer.ourTransform);
        // No timeout: this waits until the sent-off player is within 2 units of its exit target.
        while (Vector3.Distance(lastRedCardedPlayer.ourTransform.position, lastRedCardedPlayer.aiControl.desiredPosition) > 2f) {
            yield return null;
        }
        yield return new WaitForSeconds(2);

        mother.ReturnToPrevCamTarget();
        yield return new WaitForSeconds(3);
        mother.ball.IsCollectible = true;

        if (teamManager.AreThereAnyPlayersLeft(lastRedCardedPlayer.ourTeam)) {
            SetGameState(GameState.Gameplay);
        } else {
            SetGameState(GameState.AllPlayersRedCarded);
        }
    }

    /// <summary>
    /// Returns 1 when the goal lies at greater z than the pitch centre, otherwise -1, including
    /// when they are equal. Callers multiply z offsets by it to mirror formations for each half.
    /// </summary>
    public float OurGoalFloatMultiplier(Goal g) {
        Vector3 pos = g.ourTransform.position;
        if (pos.z > mother.pitchManager.CentrePoint.position.z) return 1f;
        return -1f;
    }
}
