/*
 * Shows the end-of-match scorecard. Show reveals the panel, runs the league simulation in Career,
 * reads team stats through GetStats and starts the Scores coroutine. GetStats copies both teams'
 * numbers into fields and, in Career, adds them to lifetime totals in the save file; Update
 * redraws the comparison sliders from those fields every frame while visible. Scores counts the
 * result up and, in Daily Challenge, chains into DoFever. Once Scores has waited a second, the
 * Kick button calls EndThisMatch, which picks the next scene and cutscene type from the result and
 * saved career progress.
 */
using System.Collections; using UnityEngine; using TMPro; using System.Collections.Generic; using UnityEngine.SceneManagement;

public class FinalScorecard : MonoBehaviour {

    public Mother mother;
    public TextMeshProUGUI theScores;
    public TextMeshProUGUI theFever;
    public TextMeshProUGUI theFunds;
    public TextMeshProUGUI WLDinfo;
    public bool isVisible;
    public CanvasGroup ourCanvasGroup;
    public CanvasGroup ScoresGroup;
    public CanvasGroup FeverGroup;
    public CanvasGroup FundsGroup;
    int Score1counter;
    int Score2counter;
    int FeverCounter;
    int FundsCounter;
    public List<ResultSlider> rightSliders;
    public List<ResultSlider> leftSliders;
    private bool playerWon;
    public bool DEBUG_PlayerAlwaysWins;
    private bool canUseControllerToContinue;

    int BigKicks1;
    int BigKicks2;
    int Passes1;
    int Passes2;
    int Penalties1;
    int Penalties2;
    int Possession1;
    int Possession2;
    int Tackles1;
    int Tackles2;

    int Score1 = 8;
    int Score2 = 14;
    int Fever = 568;
    int Funds = 568;
    /// <summary>
    /// Each funds unit shown in DoFunds is multiplied by this, so Funds of 1138 finally reads
    /// $1138000.
    /// </summary>
    int fundsMultiplier = 1000;

	// Use this for initialization
	void Start () {
        ScoresGroup.alpha = 0f;
        FeverGroup.alpha = 0f;
        FundsGroup.alpha = 0f;
    }

    void GetStats() {
        Score1 = mother.teamManager.teams[0].score;
        Score2 = mother.teamManager.teams[1].score;
        // Only a strict win counts; a draw leaves playerWon false and, below, leaves WLDinfo with
        // whatever text it already had.
        if (Score1 > Score2) { playerWon = true; AchievementManager.UnlockAchievement("ComeOnLads"); }
        // Fever is a fixed value rather than read from a team, and Funds copies it.
        Fever = 1138;
        Funds = Fever;
        BigKicks1 = mother.teamManager.teams[0].BigKicks;
        BigKicks2 = mother.teamManager.teams[1].BigKicks;
        Passes1 = mother.teamManager.teams[0].Passes;
        Passes2 = mother.teamManager.teams[1].Passes;
        Penalties1 = mother.teamManager.teams[0].Penalties;
        Penalties2 = mother.teamManager.teams[1].Penalties;
        Tackles1 = mother.teamManager.teams[0].Tackles;
        Tackles2 = mother.teamManager.teams[1].Tackles;
        float totalPoss = mother.teamManager.teams[0].Possession + mother.teamManager.teams[1].Possession;
        // Shares are truncated to whole percents only when someone had the ball; possession 2 and
        // 1 give 66 and 33, which Update shows as 66% and 34%.
        if (totalPoss != 0) {
            Possession1 = (int)((mother.teamManager.teams[0].Possession / totalPoss) * 100);
            Possession2 = (int)((mother.teamManager.teams[1].Possession / totalPoss) * 100);
        }
        if (Score1 > Score2) {
            WLDinfo.text = "YOU HAVE WON THE SPORT, THIS TIME.";
        }
        if (Score1 < Score2) {
            WLDinfo.text = "THE ENEMY WON THE SPORT.";
        }

        //Save some data off :D
        if (mother.GetGameMode() == GameMode.Career){
            int currentGoals = 0;
            // This match's banked fever is added to the saved spendable total, which starts from
            // zero if no entry exists yet.
            if (ES2.Exists("TeamProfiles.txt?tag=GoalsToSpend")) { currentGoals = ES2.Load<int>("TeamProfiles.txt?tag=GoalsToSpend"); }
            currentGoals += mother.XPmgr.BankedFever;
            ES2.Save<int>(currentGoals, "TeamProfiles.txt?tag=GoalsToSpend");
        }

        if (mother.GetGameMode() == GameMode.Career) {
            SaveOutData(Score1, "LifetimeGoals");
            SaveOutData(Score2, "LifetimeGoalsAgainst");
            SaveOutData(Possession1, "LifetimePossession");
            SaveOutData(Possession2, "LifetimePossessionAgainst");
            SaveOutData(Penalties1, "LifetimePenalties");
            SaveOutData(Penalties2, "LifetimePenaltiesAgainst");
        }
    }

    /// <summary>
    /// Adds data to a running total stored under the given tag in TeamProfiles.txt; on first use
    /// the total becomes data itself.
    /// </summary>
    void SaveOutData(int data, string saveName) {
        int lifetimeTotal = 0;
        string totalsPath = "TeamProfiles.txt?tag=" + saveName;
        if (ES2.Exists(totalsPath)) {
            lifetimeTotal = ES2.Load<int>(totalsPath);
        }
        lifetimeTotal += data;
        ES2.Save<int>(lifetimeTotal, totalsPath);
    }

    // Update is called once per frame
    void Update () {

        if (!isVisible) return;

        // Each row splits its bar by share of the combined value; a row whose two values are both
        // zero is skipped, leaving its sliders as they were, since the fraction would be 0/0. With
        // scores 2 and 1 the left slider gets 0.667 and the right 0.333.
        if (Score1 + Score2 != 0) {
            leftSliders[0].SetTo((float)Score1 / (float)(Score1 + Score2), Score1.ToString());
            rightSliders[0].SetTo((float)Score2 / (float)(Score1 + Score2), Score2.ToString());
        }
        if (BigKicks1 + BigKicks2 != 0) {
            leftSliders[1].SetTo((float)BigKicks1 / (float)(BigKicks1 + BigKicks2), BigKicks1.ToString());
            rightSliders[1].SetTo((float)BigKicks2 / (float)(BigKicks1 + BigKicks2), BigKicks2.ToString());
        }
        if (Passes1 + Passes2 != 0) {
            leftSliders[2].SetTo((float)Passes1 / (float)(Passes1 + Passes2), Passes1.ToString());
            rightSliders[2].SetTo((float)Passes2 / (float)(Passes1 + Passes2), Passes2.ToString());
        }
        if (Penalties1 + Penalties2 != 0) {
            leftSliders[3].SetTo((float)Penalties1 / (float)(Penalties1 + Penalties2), Penalties1.ToString());
            rightSliders[3].SetTo((float)Penalties2 / (float)(Penalties1 + Penalties2), Penalties2.ToString());
        }
        if (Possession1 + Possession2 != 0) {
            leftSliders[4].SetTo((float)Possession1 / (float)(Possession1 + Possession2), Possession1.ToString()+"%");
            // The right label is 100 minus the left rather than Possession2, so the two labels add
            // to 100 despite truncation.
            rightSliders[4].SetTo((float)Possession2 / (float)(Possession1 + Possession2), (100 - Possession1).ToString() + "%");
        }
        if (Tackles1 + Tackles2 != 0) {
            leftSliders[5].SetTo((float)Tackles1 / (float)(Tackles1 + Tackles2), Tackles1.ToString());
            rightSliders[5].SetTo((float)Tackles2 / (float)(Tackles1 + Tackles2), Tackles2.ToString());
        }

        // canUseControllerToContinue is set one second into Scores, so an earlier press of Kick
        // does not end the match.
        if (canUseControllerToContinue && mother.inputManager.thisRewiredPlayer.GetButtonDown("Kick")) {
            EndThisMatch();
        }


	}

    public void Show(bool on) {
        // A second Show(true) while visible returns here, so the simulation and Career saves run
        // once per showing; a hide call passes this guard and runs them as well.
        if (on && isVisible) { return; }
        isVisible = on;
        ourCanvasGroup.alpha = (on) ? 1 : 0;
        ourCanvasGroup.interactable = (on) ? true : false;
        ourCanvasGroup.blocksRaycasts = (on) ? true : false;
        if (mother.GetGameMode() == GameMode.Career) { mother.theLeagues.EveryoneElsePretendToPlayFootball(); } 
        GetStats();
        if (on) {
            StartCoroutine("Scores");
        }
    }

    public void EndThisMatch() {
        if (mother.GetGameMode() == GameMode.Career) {
            // Written first, so Career falls back to no cutscene unless a later branch overwrites
            // it.
            ES2.Save<string>("NO_CUTSCENE", "SaveData.txt?tag=NextCutsceneTypeToPlay");
        }

        string theScene = "Cutscenes";
        if (mother.skinMgr.ourSkinMode==SkinMode.DeathBall) {
            theScene = "CutscenesDB";
        }

        bool win = (Score1 > Score2) ? true : false;
        if (DEBUG_PlayerAlwaysWins) { win = true; }

        bool playCutscene = false;
        if (mother.GetGameMode() == GameMode.Career) {
            int bestPos = ES2.Load<int>("SaveData.txt?tag=BestPosInLeague");
            int currentPos = mother.teamManager.teams[0].ourTeamProfile.currentPosInLeague;
            int cutsceneEndPoint = 18;

            int nextCutScene =ES2.Load<int>("SaveData.txt?tag=NextCutscene");

            // The saved NextCutscene value, with 0, 18, total team count minus 2 and 2, goes
            // through Maths.GetFloatAsBetween and is truncated, giving the position the player
            // must reach or beat for a cutscene.
            int top3pos = (int)(Maths.GetFloatAsBetween(nextCutScene, 0f, cutsceneEndPoint, (mother.theLeagues.teamsPerLeague * mother.theLeagues.numberOfLeagues)-2, 2));

            if (currentPos <= top3pos) {
                if (win) {

                    playCutscene = true;
                }
            }

            bool gotBetterPos = false;

            // Lower positions are better. A new best is saved here, before the win check further
            // down, so a loss still records it; only an improvement keeps a cutscene eligible.
            if (currentPos < bestPos) {
                gotBetterPos = true;
                ES2.Save<int>(currentPos, "SaveData.txt?tag=BestPosInLeague");
            }

            if (!gotBetterPos) {
                playCutscene = false;
            }

            bool neverDoPlot = ES2.Load<bool>("SaveData.txt?tag=NeverDoPlot");
            if (neverDoPlot) {
                playCutscene = false;
            }
        }


        // Routing order: non-Career games and losses return to Scene_01, first place goes to the
        // ending, then the skill-upgrade scene while skills remain locked, else a story cutscene
        // or straight back to Scene_01.
        if (mother.GetGameMode() != GameMode.Career){
            SceneManager.LoadScene("Scene_01");
            return;
        }



        if (!win) {
            SceneManager.LoadScene("Scene_01");
            return;
        }
        // Position 0 is first in the league; the ending sequence takes precedence over skill and
        // story scenes.
        if (mother.teamManager.teams[0].ourTeamProfile.currentPosInLeague == 0) {
            ES2.Save<string>("EndingSequence", "SaveData.txt?tag=NextCutsceneTypeToPlay");
            SceneManager.LoadScene(theScene);
            return;
        }

        if (!mother.skillsManager.AllSkillsUnlocked()) {
            if (playCutscene) {
                ES2.Save<string>("SkillUpgradeScene_withStory", "SaveData.txt?tag=NextCutsceneTypeToPlay");
                SceneManager.LoadScene(theScene);
            } else {
                ES2.Save<string>("SkillUpgradeScene_noStory", "SaveData.txt?tag=NextCutsceneTypeToPlay");
                SceneManager.LoadScene(theScene);
            }
        } else {
            if (!playCutscene) {
                ES2.Save<string>("NO_CUTSCENE", "SaveData.txt?tag=NextCutsceneTypeToPlay");
                SceneManager.LoadScene("Scene_01");
            } else {
                ES2.Save<string>("StoryCutscene", "SaveData.txt?tag=NextCutsceneTypeToPlay");
                SceneManager.LoadScene(theScene);
            }
        }

    }

    IEnumerator Scores() {
        theScores.text = mother.teamManager.teams[0].ourTeamProfile.TinyTeamName + " <size=+20>" + Score1counter + " - " + Score2counter + "</size> " + mother.teamManager.teams[1].ourTeamProfile.TinyTeamName;
        yield return new WaitForSeconds(1f);
        canUseControllerToContinue = true;
        // Lerp moves 7% of the remaining gap per frame, so alpha nears 1 only asymptotically; the
        // loop stops at 0.95 and the next line snaps it.
        while (ScoresGroup.alpha < 0.95f) {
            ScoresGroup.alpha = Mathf.Lerp(ScoresGroup.alpha, 1f, 0.07f);
            yield return null;
        }
        ScoresGroup.alpha = 1f;
        // Both counters tick together every 0.2 s until each reaches its score, so 2-5 takes five
        // ticks, the last three raising only the second.
        while (Score1counter < Score1 || Score2counter < Score2) {
            if (Score1counter < Score1) {
                Score1counter ++;
            }
            if (Score2counter < Score2) {
                Score2counter ++;
            }
            theScores.text = mother.teamManager.teams[0].ourTeamProfile.TinyTeamName + " <size=+20>" + Score1counter + " - " + Score2counter + "</size> " + mother.teamManager.teams[1].ourTeamProfile.TinyTeamName;
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(1f);

        if (mother.GetGameMode() == GameMode.DailyChallenge) {
            StartCoroutine("DoFever");
        }
    }

    IEnumerator DoFever() {
        theFever.text = "FEVER : 0";
        while (FeverGroup.alpha < 0.95f) {
            FeverGroup.alpha = Mathf.Lerp(FeverGroup.alpha, 1f, 0.07f);
            yield return null;
        }
        FeverGroup.alpha = 1f;
        float time = 0.1f;
        int increaseAmount = 1;
        // The step grows by one each tick, so the counter runs 1, 3, 6, 10, and so on; for 1138 it
        // passes the target on the 48th tick at 1176, which is why the text is reset to the exact
        // value afterwards.
        while (FeverCounter < Fever) {
            FeverCounter += increaseAmount;
            increaseAmount++;
            theFever.text = "FEVER : " + FeverCounter.ToString();
            // Each delay keeps 40% of the previous one plus a tiny floor, so 0.1 s falls to about
            // 0.04 s, then 0.016 s, and the count speeds up.
            time = Mathf.Lerp(time, 0.0001f, 0.6f);
            yield return new WaitForSeconds(time);
        }
        theFever.text = "FEVER : " + Fever.ToString();
        yield return new WaitForSeconds(1f);
    }

    IEnumerator DoFunds() {
        theFunds.text = "FUNDS : $0";
        while (FundsGroup.alpha < 0.95f) {
            FundsGroup.alpha = Mathf.Lerp(FundsGroup.alpha, 1f, 0.07f);
            yield return null;
        }
        FundsGroup.alpha = 1f;
        float time = 0.1f;
        int increaseAmount = 1;
        while (FundsCounter < Funds) {
            FundsCounter += increaseAmount;
            increaseAmount++;
            // Same accelerating count as DoFever, but the displayed value is scaled by
            // fundsMultiplier.
            theFunds.text = "FUNDS : $" + (FundsCounter * fundsMultiplier).ToString();
            time = Mathf.Lerp(time, 0.0001f, 0.6f);
            yield return new WaitForSeconds(time);
        }
        theFunds.text = "FUNDS : $" + (Funds * fundsMultiplier).ToString();
        yield return new WaitForSeconds(1f);
    }
}
