/*
 * Builds and runs the campaign league table. At start it loads saved settings and funds, has
 * TeamGenerator produce the teams, then lays out a separator and teamsPerLeague row banners per
 * league, and opens promotion, World Cup or demotion windows according to how the player's
 * position moved. Every frame Update re-sorts all profiles by position, renumbers them, binds them
 * to the banners in order and picks the player's next opponent, handing both to the team manager.
 * PlayNextMatch sets pitch and ball and starts gameplay, EveryoneElsePretendToPlayFootball
 * simulates the other pairs, and RegisterAResult and RegisterADraw record a given result.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TMPro;

public class TheLeagues : MonoBehaviour {

	public Mother mother;

	public LeagueSeparator leagueSeparator;
	public TeamInfo teamInfo;

	public GridLayoutGroup theGrid;
	public RectTransform theContent;
	public ScrollRect theScrollRect;

	/// <summary>
	/// Set from the Leagues enum count in DoStartProcedure; it stays 0 until then.
	/// </summary>
	public int numberOfLeagues = 0;

	public float difficulty = 0;

	public CanvasGroup theCanvasGroup;

	public TextMeshProUGUI nextMatchText;

	public Button NextMatchButton;

	public CanvasGroup NextMatchCanvasGroup;
	public CanvasGroup TeamDataCanvasGroup;

	public DrillDownInfo drillDownInfo;

    public Canvas myCanvas;

    public TeamGenerator teamGenerator;

    public List<TeamInfo> allTeamBanners;

    public TeamInfo playerTeamInfo;
    public TeamInfo nextEnemyTeamInfo;

    public Color PlayerTeamColour;

    public TeamProfileDataDisplay TeamProfileDisplayPrefab;
    public List<TeamProfileDataDisplay> TeamProfileDisplays;
    public Transform TeamProfileDataHolder;

    public TextMeshProUGUI totalFundsText;
    public TextMeshProUGUI clubFundsDisplay;

    public TeamProfileDataDisplay hoverTeamProfile;

    public Vector3 hoverTPoffset;
    public Color hoverTPbgcol;

    public CanvasGroup nextMatchGroup;

    public TextMeshProUGUI nextMatchTopTeam;
    public TextMeshProUGUI nextMatchBottomTeam;

    public TransferWindow transferWindow;
    public WorldCupPreamble wcPreamble;
    public DemotedWindow demotedWindow;

    private bool generatedBestPlayerTeam;

    public int teamsPerLeague = 5;
    public float timerSpeed = 15f;

    void Start()
    {
        // Outside Campaign the table is hidden and non-interactive; Update still re-sorts profiles
        // but stops before the opponent and hover work because alpha is 0.
        if (mother.GetGameMode() == GameMode.Campaign)
        {
            StartCoroutine("DoStartProcedure");
        }
        else
        {
            theCanvasGroup.alpha = 0;
            theCanvasGroup.interactable = false;
            theCanvasGroup.blocksRaycasts = false;
        }
        
    }

    /// <summary>
    /// Reads the player's colour, teams per league, timer speed and difficulty from SaveData.txt;
    /// with no file the inspector values remain.
    /// </summary>
    public void DoLoadPlayerData()
    {
        if (ES2.Exists("SaveData.txt"))
        {
            using (ES2Reader reader = ES2Reader.Create("SaveData.txt"))
            {
                PlayerTeamColour = reader.Read<Color>("PlayerTeamColour");
                teamsPerLeague = reader.Read<int>("TeamsPerLeague");
                timerSpeed = reader.Read<float>("TimerSpeed");
                difficulty = reader.Read<float>("Difficulty");
            }
        }
    }

    IEnumerator DoStartProcedure()
    {
        theCanvasGroup.alpha = 1;
        theCanvasGroup.interactable = true;
        theCanvasGroup.blocksRaycasts = true;

        DoLoadPlayerData();

        

        // The "#,##" format groups thousands (12345 becomes "£12,345") but renders 0 as an empty
        // string, which is why zero gets its own "£0.00" text.
        if (ES2.Exists("TeamProfiles.txt?tag=GoalsToSpend"))
        {
            int totalFundsTemp = ES2.Load<int>("TeamProfiles.txt?tag=GoalsToSpend");
            if (totalFundsTemp != 0)
            {
                clubFundsDisplay.text = "£" + totalFundsTemp.ToString("#,##");
            }
            else
            {
                clubFundsDisplay.text = "£0.00";
            }
        }
        else
        {
            clubFundsDisplay.text = "£0.00";
        }

        
        //TEAM GEN HERE
        teamGenerator.GetTeams();

        nextMatchText.text = string.Empty;
        yield return null;

        // With instant true every wait in this coroutine is zero seconds, so the table builds over
        // successive frames rather than being paced by waitTimer.
        bool instant = true;

        int waitTime;

        if (instant == true) { waitTime = 0;  } else { waitTime = 1; }

        yield return new WaitForSeconds(waitTime);

       // The hover panel sits under this object and starts invisible; it ignores input and
       // raycasts so pointer events reach the banners beneath it. Update moves it to the mouse and
       // fades it by hover state.
       hoverTeamProfile = Instantiate(TeamProfileDisplayPrefab, transform.position, Quaternion.identity) ;
       hoverTeamProfile.transform.SetParent(transform);
       hoverTeamProfile.transform.localPosition = Vector3.zero;
       hoverTeamProfile.transform.localRotation = Quaternion.Euler(Vector3.zero);
       hoverTeamProfile.transform.localScale = Vector3.one;

        hoverTeamProfile.mother = mother;

        hoverTeamProfile.ourCanvasGroup.interactable = false;
        hoverTeamProfile.ourCanvasGroup.blocksRaycasts = false;

        hoverTeamProfile.ourBg.color = hoverTPbgcol;

        hoverTeamProfile.ourCanvasGroup.alpha = 0;

        

        int TeamRunningCount = 1;
        int AllChildrenCount = 0;

        var waitTimer = 1f;

        var leagues = Enum.GetValues(typeof(Leagues));

        numberOfLeagues = leagues.Length;

        // Iterates the Leagues enum from its last value to its first, emitting one separator and
        // then teamsPerLeague empty banners per league; banners get profiles by index in Update,
        // so the first banner created shows position 0.
        for (int i = leagues.Length - 1; i >= 0;  i--)
        {
            LeagueSeparator separator = Instantiate(leagueSeparator, transform.position, Quaternion.identity);

            // GetHumanReadableLeagueNames matches the enum name; a value it doesn't know yields
            // just the "   > " prefix.
            separator.theText.text = "   > " + GetHumanReadableLeagueNames(leagues.GetValue(i).ToString());

            separator.transform.SetParent(theGrid.transform);
            separator.transform.localPosition = Vector3.zero;
            separator.transform.localRotation = Quaternion.Euler(0, 0, 0);
            separator.transform.localScale = Vector3.one;

            theScrollRect.verticalNormalizedPosition = 0;

            AllChildrenCount++;

            yield return new WaitForSeconds(instant ? 0 : waitTimer);

            

            for (int k = 0; k < teamsPerLeague; k++)
            {
                theGrid.CalculateLayoutInputHorizontal();
                theGrid.CalculateLayoutInputVertical();


                TeamInfo t = Instantiate(teamInfo, transform.position, Quaternion.identity);

                t.transform.SetParent(theGrid.transform);
                t.transform.localRotation = Quaternion.Euler(0, 0, 0);

                // Must precede the banner's first Update, which needs mother for its colours.
                t.Setup(this);

                t.transform.localPosition = Vector3.zero;
                t.transform.localScale = Vector3.one;

                
                allTeamBanners.Add(t);

                TeamRunningCount++;
                AllChildrenCount++;

                // Content height grows 12 units per child, separators included: 5 leagues of 5
                // teams give 30 children and a height of 360.
                theContent.sizeDelta = new Vector2(theContent.sizeDelta.x, (AllChildrenCount * 12));

                theScrollRect.verticalNormalizedPosition = 0.08f;

                //ADD A LEAGUE
                yield return new WaitForSeconds(instant ? 0 : waitTimer / 10);
            }

            //SEPARATOR
            yield return new WaitForSeconds(instant ? 0 : waitTimer);
        }

        NextMatchCanvasGroup.alpha = 1;

        // playerTeamInfo and nextEnemyTeamInfo are set by Update, which has run during the frames
        // yielded while the banners were built.
        nextMatchText.text = "NEXT FIXTURE:\n" + playerTeamInfo.ourTeamProfile.TeamName.ToUpper() + " vs. " + nextEnemyTeamInfo.ourTeamProfile.TeamName.ToUpper();
        NextMatchButton.interactable = true;


        
        //CHECK FOR TRANSFERS IN/OUT
        int slotsActual = teamsPerLeague * numberOfLeagues - 1;

        bool showingTW = false;

        for (int i = 1; i < numberOfLeagues; i++)
        {
            int slot = slotsActual - (teamsPerLeague * i);

            if (playerTeamInfo.ourTeamProfile.currentPosInLeague == slot && playerTeamInfo.ourTeamProfile.prevPosInLeague == slot + 1)
            {
                transferWindow.SetInfoAndOpen(i);
                showingTW = true;
            }
        }

        if (!showingTW) { transferWindow.Open(false); }

        //check for WC PREAMBLE
        bool showingWCpreamble = false;

        // Moving from 2 to 1 puts the player directly beneath the top team, which Update picks as
        // the opponent and for which PlayNextMatch sets pitch 9 in Campaign.
        if (playerTeamInfo.ourTeamProfile.currentPosInLeague == 1 && playerTeamInfo.ourTeamProfile.prevPosInLeague == 2)
        {
            wcPreamble.Open(true);
            showingWCpreamble = true;
        }

        if (showingWCpreamble == false) { wcPreamble.Open(false); }

        //check for DEMOTED
        bool showingDemoted = false;

        // Fires on any move down the table, e.g. from 7 to 8, whether or not it crosses a league
        // boundary.
        if (playerTeamInfo.ourTeamProfile.currentPosInLeague > playerTeamInfo.ourTeamProfile.prevPosInLeague)
        {
            demotedWindow.Open(true);
            showingDemoted = true;
        }

        if (showingDemoted == false) { demotedWindow.Open(false); }



        //create a sep
        yield return new WaitForSeconds(instant ? 0 : waitTimer);

        //setup new drilldown info

        for (int i = 0; i < 2; i++)
        {
            TeamProfileDataDisplay t = Instantiate(TeamProfileDisplayPrefab, transform.position, Quaternion.identity);

            t.transform.SetParent(TeamProfileDataHolder);

            // x is -72.7 for i = 0 and 72.7 for i = 1; Update fills the left display with the
            // player's profile and the right with the opponent's.
            t.transform.localPosition = new Vector3( -72.7f + 72.7f * (i * 2), -20, 0);
            t.transform.localRotation = Quaternion.Euler(Vector3.zero);
            t.transform.localScale = Vector3.one;

            t.mother = mother;

            t.drillDownInfo = drillDownInfo;

            TeamProfileDisplays.Add(t);
        }

        // A small non-zero alpha starts the fade-in in Update, which only eases alpha toward 1
        // once it is above 0.
        TeamDataCanvasGroup.alpha = 0.01f;

        yield return new WaitForSeconds(instant ? 0 : waitTimer);
        
        
    }

	void Update ()
    {
        // Eases 10% of the remaining gap per frame, so 0.01 reaches about 0.65 after ten frames;
        // an alpha of exactly 0 stays 0.
        TeamDataCanvasGroup.alpha = (TeamDataCanvasGroup.alpha > 0) ? Mathf.Lerp(TeamDataCanvasGroup.alpha, 1, 0.1f) : 0;

        //ORDER IN LIST ACCORDING TO POS
        List<TeamProfile> allTeamProfilesOrdered = teamGenerator.allTeamProfiles.OrderBy(o => o.currentPosInLeague).ToList();

        // Renumbering turns RegisterAResult's ±1 nudges into a compact 0..n-1 ranking: a winner at
        // 0 pushed to -1 sorts first and becomes 0 again. OrderBy is stable, so tied positions
        // keep their list order.
        for (int i = 0; i < allTeamProfilesOrdered.Count; i++)
        {
            allTeamProfilesOrdered[i].currentPosInLeague = i;
        }
        
        for (int i = 0; i < allTeamBanners.Count; i++)
        {
            // Banner i shows the team at position i, so there must be no more banners than
            // profiles.
            allTeamBanners[i].ourTeamProfile = allTeamProfilesOrdered[i];

            //GET PLAYER TEAM INFO, EQUIP
            if (allTeamBanners[i].ourTeamProfile.isPlayerTeam == true)
            {
                playerTeamInfo = allTeamBanners[i];
                // The saved player colour is reapplied every frame to whichever profile is the
                // player's.
                playerTeamInfo.ourTeamProfile.teamColour = PlayerTeamColour;
            }
        }

        // Sorting and binding above still run while the table is hidden; the opponent, display and
        // hover work is skipped.
        if (theCanvasGroup.alpha == 0) { return; }

        if (playerTeamInfo != null)
        {
            //THE TEAM ABOVE, OR THE TEAM BELOW WHEN ON TOP
            nextEnemyTeamInfo = allTeamBanners[(playerTeamInfo.ourTeamProfile.currentPosInLeague > 0) ? playerTeamInfo.ourTeamProfile.currentPosInLeague - 1 : Mathf.Min(1, allTeamBanners.Count - 1)];

            // Slot 0 is the player's side and slot 1 the opponent's; PlayNextMatch and
            // EveryoneElsePretendToPlayFootball read them back from here.
            mother.teamManager.teams[0].ourTeamProfile = playerTeamInfo.ourTeamProfile;
            mother.teamManager.teams[1].ourTeamProfile = nextEnemyTeamInfo.ourTeamProfile;

        }

        

        // The displays are created as a pair in DoStartProcedure, so a non-zero count means both
        // indexes exist.
        if (TeamProfileDisplays.Count > 0)
        {
            TeamProfileDisplays[0].currentTeamProfile = playerTeamInfo.ourTeamProfile;
            TeamProfileDisplays[1].currentTeamProfile = nextEnemyTeamInfo.ourTeamProfile;
        }

        //HOVER TP
        if (hoverTeamProfile != null)
        {
            Vector2 pos;
            // Converts the mouse's screen point into canvas-local space and back to world space,
            // so the panel follows the pointer, shifted by hoverTPoffset.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform, Input.mousePosition, myCanvas.worldCamera, out pos);
            hoverTeamProfile.transform.position = myCanvas.transform.TransformPoint(pos) + hoverTPoffset;

            if (hoverTeamProfile.currentTeamProfile == null)
            {
                // Eases 20% of the way per frame, so the fade speed follows frame rate.
                hoverTeamProfile.ourCanvasGroup.alpha = Mathf.Lerp(hoverTeamProfile.ourCanvasGroup.alpha, 0, 0.2f);
            }
            else
            {
                hoverTeamProfile.ourCanvasGroup.alpha = Mathf.Lerp(hoverTeamProfile.ourCanvasGroup.alpha, 1, 0.2f);
            }
            
        }

    }

    public void PlayNextMatch()
    {
        Debug.Log("GO GO GO, play the game!");

        var leagues = Enum.GetValues(typeof(Leagues));

        // Converts the zero-based position to 1-based and clamps it to 0..total slots (25 for 5
        // leagues of 5). That value, the slot range, the league count and 0 are passed to
        // Maths.GetFloatAsBetween, whose result is truncated to an int pitch value.
        int position = playerTeamInfo.ourTeamProfile.currentPosInLeague + 1;

        if (position < 0) { position = 0; }
        if (position > teamsPerLeague * leagues.Length) { position = teamsPerLeague * leagues.Length; }

        int pitchToGiveIfNotCampaign = (int)Maths.GetFloatAsBetween(position, 0, (teamsPerLeague * leagues.Length), leagues.Length, 0);

        mother.pitchManager.SetPitchValue(pitchToGiveIfNotCampaign);

        //if WC SET 9th
        if (mother.GetGameMode() == GameMode.Campaign)
        {
            // In Campaign, facing the team at position 0 overrides that value with pitch 9.
            if (mother.teamManager.teams[1].ourTeamProfile.currentPosInLeague == 0)
            {
                mother.pitchManager.SetPitchValue(9);
            }
        }

        //SET BALL ON DB MODE
        mother.ball.SetBallType(mother.skinMgr.ourSkinMode != SkinMode.Basic ? 6 : 0);

        theCanvasGroup.interactable = false;
        theCanvasGroup.alpha = 0;

        // The opponent's name goes on top and the player's below; LoseNextMatchDetails then fades
        // this banner out.
        nextMatchTopTeam.text = mother.teamManager.teams[1].ourTeamProfile.TeamName;
        nextMatchBottomTeam.text = mother.teamManager.teams[0].ourTeamProfile.TeamName;

        nextMatchGroup.alpha = 1;

        StartCoroutine("LoseNextMatchDetails");

        //ENTER GAME
        mother.transitions.TransitionEnter();

        //START GAMEPLAY!!!!
        mother.gameStateMgr.currentGameState = GameState.Gameplay;
    }

    /// <summary>
    /// Holds the banner fully visible for 2 seconds, then eases it out by 15% per frame (1, 0.85,
    /// 0.72, ...) until it is at most 0.01, then snaps it to 0.
    /// </summary>
    IEnumerator LoseNextMatchDetails()
    {
        yield return new WaitForSeconds(2);

        while (nextMatchGroup.alpha > 0.01f)
        {
            nextMatchGroup.alpha = Mathf.Lerp(nextMatchGroup.alpha, 0, 0.15f);
            yield return null;
        }

        nextMatchGroup.alpha = 0;
    }

    public List<TeamInfo> TeamPlaylist;

    /// <summary>
    /// Collects every banner except the player's and the opponent's, then plays consecutive pairs,
    /// which are table neighbours because banners are bound in position order. With 25 banners, 23
    /// remain, giving 11 matches and one team left unplayed.
    /// </summary>
    public void EveryoneElsePretendToPlayFootball()
    {
        TeamPlaylist.Clear();

        //LOOP THROUGH TEAM LIST  
        //MAKE SURE TO DO IT EVERY 2

        foreach (TeamInfo t in allTeamBanners)
        {
            if ((t == playerTeamInfo) || (t.ourTeamProfile == mother.teamManager.teams[1].ourTeamProfile)) { continue; }

            TeamPlaylist.Add(t);
        }

        // The bound Length - 1 with a step of 2 keeps i + 1 inside the list; an odd last entry is
        // skipped.
        for (int i = 0; i < TeamPlaylist.ToArray().Length - 1; i += 2)
        {
            DoAMatch(TeamPlaylist[i], TeamPlaylist[i+1]);
        }

        if (mother.GetGameMode() == GameMode.Campaign)
        {
            // Results are persisted only in Campaign.
            teamGenerator.SaveTeams();
        }
    }

    /// <summary>
    /// Only the tallies and LastMatchWinState change here; currentPosInLeague is untouched, so
    /// simulated results don't reorder the table.
    /// </summary>
    void DoAMatch(TeamInfo teamA, TeamInfo teamB)
    {
        Debug.Log("Doing a match between " + teamA.ourTeamProfile.TeamName + " and " + teamB.ourTeamProfile.TeamName);

        // The top-placed non-player team wins outright and, unlike the random path, keeps its
        // previous LastMatchWinState.
        if (teamA.ourTeamProfile.currentPosInLeague == 0 && teamA != playerTeamInfo) //IN THIS CASE, IT'S TEAM A
        {
            teamA.ourTeamProfile.Won++;
            teamB.ourTeamProfile.Lost++;
            return;
        }

        float randResult = UnityEngine.Random.value;

        float drawChance = 0.01f;

        if (randResult < drawChance)
        {
            Debug.Log(teamA.ourTeamProfile.TinyTeamName + "v" + teamB.ourTeamProfile.TinyTeamName + ": DRAW");
            teamA.ourTeamProfile.Drawn++;
            teamB.ourTeamProfile.Drawn++;
            teamA.ourTeamProfile.LastMatchWinState = "Drew";
            teamB.ourTeamProfile.LastMatchWinState = "Drew";
            return;
        }

        // Random.value lies in [0, 1]: below 0.01 is a draw, below 0.51 teamA wins and the rest
        // goes to teamB, so teamA wins about 50% and teamB about 49%. A roll of 0.3 gives teamA
        // the win.
        if (randResult < 0.5f + drawChance)
        {
            Debug.Log(teamA.ourTeamProfile.TinyTeamName + "v" + teamB.ourTeamProfile.TinyTeamName + ": " + teamA.ourTeamProfile.TinyTeamName + " WON");
            teamA.ourTeamProfile.Won++;
            teamA.ourTeamProfile.LastMatchWinState = "Won";
            teamB.ourTeamProfile.Lost++;
            teamB.ourTeamProfile.LastMatchWinState = "Lost";
        }
        else
        {
            Debug.Log(teamA.ourTeamProfile.TinyTeamName + "v" + teamB.ourTeamProfile.TinyTeamName + ": " + teamB.ourTeamProfile.TinyTeamName + " WON");
            teamA.ourTeamProfile.Lost++;
            teamA.ourTeamProfile.LastMatchWinState = "Lost";
            teamB.ourTeamProfile.Won++;
            teamB.ourTeamProfile.LastMatchWinState = "Won";
        }
    }

    public void RegisterAResult(TeamProfile winningTeam, TeamProfile losingTeam)
    {
        // Old positions are snapshotted first so DoStartProcedure's promotion, World Cup and
        // demotion checks can compare them later.
        winningTeam.prevPosInLeague = winningTeam.currentPosInLeague;
        losingTeam.prevPosInLeague = losingTeam.currentPosInLeague;

        winningTeam.Won++;
        // The winner moves up one place and the loser down one, and Update renumbers them next
        // frame; for neighbours at 3 and 2 where 3 wins, the pair simply swaps.
        winningTeam.currentPosInLeague--;

        losingTeam.Lost++;
        losingTeam.currentPosInLeague++;
    }

    public void RegisterADraw(TeamProfile teamA, TeamProfile teamB)
    {
        // A draw changes no positions and leaves prevPosInLeague and LastMatchWinState as they
        // were.
        teamA.Drawn++;
        teamB.Drawn++;
    }

    public void SetPrevPositionsAsCurrent()
    {
        // Resets the movement baseline, so none of the promotion, World Cup or demotion checks
        // fire until positions change again.
        foreach (TeamInfo t in allTeamBanners)
        {
            t.ourTeamProfile.prevPosInLeague = t.ourTeamProfile.currentPosInLeague;
        }
    }

    public string GetHumanReadableLeagueNames(string theLeague)
    {
        // Basic skin gets the standard names and any other skin mode the alternative set; an
        // unmatched enum name returns an empty string.
        switch (theLeague)
        {
            case "ChampionLeague":
                return (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? "CHAMPION LEAGUE" : "INFINITY LEAGUE";
            case "LeagueOne":
                return (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? "LEAGUE ONE" : "DEATH LEAGUE";
            case "LeagueTwo":
                return (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? "LEAGUE TWO" : "MIDDLE LEAGUE";
            case "LeagueThree":
                return (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? "LEAGUE THREE" : "ULTRA LEAGUE";
            case "Premiere":
                return (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? "PREMIERE LEAGUE" : "BRUTAL LEAGUE";
            default:
                return string.Empty;
        }
    }

    }
