/*
 * Spawns and wires up every team's players and goalies, plus an optional referee. Each frame it
 * picks which of the human team's players takes input, flags each team's player nearest the ball,
 * parks sent-off players and refreshes the score text. Update does nothing until SetupTeams sets
 * SetupIsComplete, because the control logic walks the per-team lists that setup fills.
 * RedCardPlayer and PromoteDefenderToStrikerIfNeeded change the players, strikers and defenders
 * lists, and AreThereAnyPlayersLeft reads them. DoSwapGoals rewrites the goal references held by
 * teams, coaches and players. Team is the serialisable per-team record behind these lists.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TeamManager : MonoBehaviour
{
    public ObjectController playerPrefab;
    public TrackObject playerShadowPrefab;
    public Transform PitchCentre;

    public List<ObjectController> AllPlayers;
    public List<ObjectController> RedCardedPlayers;
    public List<Team> teams;

    /// <summary>
    /// Also sets the split: indices below playersPerTeam / 2 become strikers and the rest
    /// defenders, and the last index is then made the goalie.
    /// </summary>
    public int playersPerTeam = 3;

    /// <summary>
    /// Index into teams of the side that takes human input; control selection only scans this team.
    /// </summary>
    public int playerTeam = 0;

    public bool aiActive = true;

    public float OverallGameSpeed = 1f;

    public bool SpawnReferee = false;
    public ObjectController theRef;
    public Mother mother;
    public KickBar kickBar;
    public KickBar tackleBar;

    /// <summary>
    /// Set by SetupTeams to a random team index.
    /// </summary>
    public int TeamPossession;

    public ObjectController currentControlledPlayer;
    public ObjectController prevControlledPlayer;
    public ObjectController lastGoalScorer;

    public bool SetupIsComplete = false;

    public TextMeshProUGUI ScoreText;



    public Color minSkinTone;
    public Color maxSkinTone;


    public List<Color> skinTones;

    public List<Color> hairColours;

    public int lastGoalScoredAgainstTeam;

    public void SetupTeams()
    {
        // Training returns before any list is cleared or player spawned, so SetupIsComplete stays
        // false.
        if (mother.GetGameMode() == GameMode.Training)
        {
            aiActive = false;
            return;
        }

        AllPlayers.Clear();

        //Clear down the teams before we start
        foreach (Team team in teams)
        {
            team.players.Clear();
            team.strikers.Clear();
            team.defenders.Clear();
            team.score = 0;
            team.ourPlayerHighlighter = null;
        }

        if (mother.GetGameMode() == GameMode.Normal)
        {
            teams[playerTeam].JerseyColour = mother.theLeagues.PlayerTeamColour;
            teams[playerTeam].ourTeamProfile.teamColour = mother.theLeagues.PlayerTeamColour;
        }


        for (int team = 0; team < teams.Count; team++)
        {
            for (int player = 0; player < playersPerTeam; player++)
            {
                // Team 0 spawns 30 units to the negative-z side of PlayersSpawn and every other
                // team 30 units to the positive side. x is jittered by an integer from -30 to 29,
                // because the integer Random.Range excludes its maximum.
                ObjectController p = Instantiate(playerPrefab, mother.pitchManager.PlayersSpawn.position 
                    + new Vector3(Random.Range(-30, 30), 0, (team == 0) ? -30 : 30), Quaternion.identity);

                PlayerType type = PlayerType.Defender;

                // With 3 per team, 3 / 2 = 1, so only index 0 starts as a striker and indices 1
                // and 2 as defenders.
                if (player < playersPerTeam / 2)
                    type = PlayerType.Striker;

                Color skinCol = skinTones[Random.Range(0, skinTones.Count)];
                Color hairCol = hairColours[Random.Range(0, hairColours.Count)];

                if (mother.skinMgr.ourSkinMode == SkinMode.DeathBall)
                    hairCol = DBHelmetCols[team];

                // The first player of each team always gets the first listed skin tone.
                if (player == 0)
                    skinCol = skinTones[0];

                p.Setup(mother, kickBar, tackleBar, team, teams[team].ourTeamProfile.teamColour, type, this, skinCol, hairCol);
                p.bodyHolder.SetNumber(player + 1);

                if (p.ourPlayerType == PlayerType.Striker)
                    teams[team].strikers.Add(p);
                else
                    teams[team].defenders.Add(p);

                teams[team].players.Add(p);

                TrackObject shadow = Instantiate(playerShadowPrefab, PitchCentre.position, Quaternion.Euler(new Vector3(90, 0, 0)));
                shadow.toTrack = p.ourTransform;
                if (shadow.ourMeshRenderer != null)
                    p.ourShadow = shadow.ourMeshRenderer;

                p.ourGoal = teams[team].ourGoal;
                p.ourGoal.ourTeam = team;
                p.opponentGoal = teams[team].opponentGoal;

                p.aiControl.ourGoal = teams[team].ourGoal;
                p.aiControl.opponentGoal = teams[team].opponentGoal;
                p.aiControl.isDisabled = false;
                
                p.ourNumber = player + 1;

                // The coach comes from a scene object named Team0, Team1 and so on, and its Setup
                // runs once for every player spawned.
                GameObject teamObject = GameObject.Find("Team" + team);
                p.aiControl.teamProfile = teams[team].ourTeamProfile;
                p.aiControl.coach = teamObject.GetComponent<TeamCoach>();
                p.aiControl.coach.Setup();

                p.name = "PLAYER_" + p.ourTeam + "_" + p.ourPlayerType + "_" + player;

                AllPlayers.Add(p);
            }

            teams[team].score = 0;

            // The last spawned player becomes goalie. With 3 per team that is index 2, one of the
            // defenders, leaving one striker and one defender.
            teams[team].ourGoalie = teams[team].players[playersPerTeam - 1];
            teams[team].ourGoalie.aiControl.SwitchState(new GoalieState());
            teams[team].ourGoalie.name = "GOALIE_" + teams[team].ourGoalie.ourTeam;
            // The goalie's ball-finding collider is sized from the profile's
            // GoalieBallFinderSkill, with height three times the radius.
            teams[team].ourGoalie.ballManager.ourBallFinder.ourCollider.radius =
                        teams[team].ourTeamProfile.GetAIValue("GoalieBallFinderSkill");
            teams[team].ourGoalie.ballManager.ourBallFinder.ourCollider.height = 3 *
                        teams[team].ourTeamProfile.GetAIValue("GoalieBallFinderSkill");

            // Each player's teamProfile was set to the team's shared profile above, so this flag
            // lands on the team's profile.
            teams[team].ourGoalie.aiControl.teamProfile.nominatedGoalie = true;

            teams[team].ourGoalie.ourPlayerType = PlayerType.Goalie;

            Color goalieHairCol = hairColours[Random.Range(0, hairColours.Count)];

            if (mother.skinMgr.ourSkinMode == SkinMode.DeathBall)
                goalieHairCol = DBHelmetCols[team];

            teams[team].ourGoalie.bodyHolder.SetColours(Color.yellow, minSkinTone, goalieHairCol);
            foreach (SkeletonAnimation spine in teams[team].ourGoalie.bodyHolder.allAnims)
            {
                spine.state.SetAnimation(10, "SetAsGoalie", false);
            }

            // Keeps strikers and defenders to outfield players only, which AreThereAnyPlayersLeft
            // and the promotion logic rely on.
            if (teams[team].defenders.Contains(teams[team].ourGoalie))
                teams[team].defenders.Remove(teams[team].ourGoalie);

            if (teams[team].strikers.Contains(teams[team].ourGoalie))
                teams[team].strikers.Remove(teams[team].ourGoalie);

            teams[team].ourCoach.ourGoal = teams[team].ourGoal;
            teams[team].ourCoach.enemyGoal = teams[team].opponentGoal;
            teams[team].ourGoalie.ourTeam = team;

            if (teams[team].ourPlayerHighlighter != null)
                teams[team].ourPlayerHighlighter.Setup(teams[team]);
        }
        if (SpawnReferee)
        {
            // The referee uses team -1, cannot own the ball, has its ObjectAwareness removed and
            // moves to layer 12. It is typed as Goalie, so control selection skips it.
            ObjectController p = Instantiate(playerPrefab, mother.pitchManager.PlayersSpawn.position, Quaternion.identity);
            Color skinCol = Color.Lerp(minSkinTone, maxSkinTone, Random.value);

            p.Setup(mother, kickBar, tackleBar, -1, Color.black, PlayerType.Defender, this, skinCol, new Color(0,0,0,0));
            p.bodyHolder.HideNumber();
            p.bodyHolder.SetHairType("none");
            TrackObject shadow = Instantiate(playerShadowPrefab, PitchCentre.position, Quaternion.Euler(new Vector3(90, 0, 0)));
            shadow.toTrack = p.ourTransform;
            p.aiControl.isDisabled = false;
            p.aiControl.SwitchState(new RefereeBehaviour());
            p.ourPlayerType = PlayerType.Goalie;
            p.ballManager.CanOwnBall = false;
            p.ballManager.ourBallFinder.enabled = false;
            Destroy(p.gameObject.GetComponent<ObjectAwareness>());
            p.name = "Referee";
            p.gameObject.layer = 12;

            theRef = p;
            p.GetComponentInChildren<GoalieSlider>().NotAGoalie();
        }

        TeamPossession = Random.Range(0, teams.Count);

        for (int i = 0; i < teams.Count; i++)
        {
            for (int j = 0; j < playersPerTeam; j++)
            {
                // Only goalies keep their GoalieSlider behaviour.
                if (teams[i].players[j].ourPlayerType != PlayerType.Goalie)
                {
                    teams[i].players[j].GetComponentInChildren<GoalieSlider>().NotAGoalie();
                }
            }
        }

        // With AI off, the human side's middle player gets input control up front.
        if (!aiActive)
        {
            AIState.UseMikeAI = false;

            SetMiddlePlayerAsControlled();
        }

        // StartGame runs before SetupIsComplete is raised, so Update only starts driving control
        // on a later frame.
        mother.gameStateMgr.StartGame();
        SetupIsComplete = true;
    }

    public void SetMiddlePlayerAsControlled()
    {
        // Always uses team 0, not playerTeam; with 3 per team this picks index 1.
        teams[0].players[playersPerTeam / 2].UnderInputControl = true;
    }

    public void SetMiddleStrikerAsControlled()
    {
        // With no strikers left, the half is ended rather than indexing an empty list.
        if (teams[0].strikers.Count == 0)
        {
            mother.gameStateMgr.SetHalfState(HalfState.EndHalf);
            return;
        }

        teams[0].strikers[teams[0].strikers.Count / 2].UnderInputControl = true;
    }

    public void PromoteDefenderToStrikerIfNeeded(int team)
    {
        // Acts only when a team has no strikers but at least one defender; the first defender in
        // the list is moved across.
        if (teams[team].strikers.Count > 0)
            return;
        else if (teams[team].defenders.Count == 0)
            return;

        ObjectController c = teams[team].defenders[0];
        teams[team].defenders.RemoveAt(0);
        teams[team].strikers.Add(c);
        c.ourPlayerType = PlayerType.Striker;
    }

    public bool AreThereAnyPlayersLeft(int team)
    {
        // The goalie is never in either list, so a team left with only its goalie counts as having
        // no players.
        if (teams[team].defenders.Count == 0 && teams[team].strikers.Count == 0)
        {
            return false;
        }
        return true;
    }

    public void DoSwapGoals()
    {
        foreach (Team team in teams)
        {
            // Swaps each team's own and opponent goals, then pushes the new pair to its coach and
            // to every player and player AI.
            Goal temp = team.opponentGoal;

            team.opponentGoal = team.ourGoal;
            team.ourGoal = temp;

            team.ourCoach.ourGoal = team.ourGoal;
            team.ourCoach.enemyGoal = team.opponentGoal;

            foreach (ObjectController c in team.players)
            {
                c.ourGoal = team.ourGoal;
                c.opponentGoal = team.opponentGoal;
                c.aiControl.ourGoal = c.ourGoal;
                c.aiControl.opponentGoal = c.opponentGoal;
            }
        }
    }

    void Update()
    {
        if (mother.gameStateMgr.currentGameState == GameState.Menu)
            return;

        if (mother.IsTraining())
            return;

        if (!SetupIsComplete)
            return;

        // Control runs before the closest-player flags are refreshed, so SetPlayerControl works
        // from its own distance scan.
        SetPlayerControl();
        DetermineClosestPlayerToBall();

        HandleSentOffPlayers();

        ScoreText.text = "" + teams[0].score + " - " + teams[1].score;
    }

    public void EnhanceOpponents(float amount)
    {
        mother.teamManager.teams[1].ourTeamProfile.Enhance(amount);
    }


    public void LateUpdate()
    {
        // When control moves to a different player, the newly controlled player's sprint ability
        // is reset. prevControlledPlayer is then updated every frame.
        if (currentControlledPlayer != null && prevControlledPlayer != null &&
            prevControlledPlayer != currentControlledPlayer)
        {
            currentControlledPlayer.objectSprint.ResetSprintAbility();
        }

        prevControlledPlayer = currentControlledPlayer;
    }

    public void EndGame()
    {
        Application.LoadLevel("Scene_01");//This is the main menu
    }

    //Handles the setting of the closest player to control 
    //when we're waiting for a KO.
    void WaitingForKOControl()
    {
        // Every player's input flag is cleared and none is set back. Only currentControlledPlayer
        // is recorded, and the goalie may be picked.
        ObjectController closest = teams[playerTeam].players[0];

        foreach (ObjectController c in teams[playerTeam].players)
        {
            c.UnderInputControl = false;

            if (Vector3.Distance(mother.ball.ourTransform.position, c.ourTransform.position) <
                Vector3.Distance(mother.ball.ourTransform.position, closest.ourTransform.position))
                closest = c;
        }

        currentControlledPlayer = closest;
    }
	
	//Determins which player is controllable at any given time
	void SetPlayerControl()
	{
        //If we're waiting for a kick off we, need to establish early who the "currentControlledPlayer" is.
        if (mother.gameStateMgr.PosWaitForKO)
        {
            // The kick-off pick runs every frame of the wait, including the first gameplay frame,
            // before the flag below is cleared.
            WaitingForKOControl();
        }

        if (mother.gameStateMgr.currentGameState == GameState.Gameplay &&
            mother.gameStateMgr.PosWaitForKO == true)
        {//as soon as we get into gameplay aftyer a KO wait:
            mother.gameStateMgr.PosWaitForKO = false;
        }
        
        if (mother.gameStateMgr.currentGameState != GameState.Gameplay)//Don't set control anywhere if we're not in gameplay.
            return;

        // Control is not moved while the current player charges a tackle. It is also held while
        // the player tackles or sprints, unless our own team has the ball.
        if (currentControlledPlayer != null && currentControlledPlayer.tackleController.chargingTackle)
            return;

		if (currentControlledPlayer != null)
		{
			if (currentControlledPlayer.GetObjectState() == ObjectState.Tackling ||
				currentControlledPlayer.GetObjectState() == ObjectState.ImpotentTackling)
			{
				if (!mother.ball.GetIsOwned())
					return;

				if (mother.ball.GetIsOwned () && mother.ball.ourOwner.ourTeam != currentControlledPlayer.ourTeam)
					return;
			}
		}

        if (currentControlledPlayer != null && currentControlledPlayer.objectSprint.isSprinting)
        {
            if (!mother.ball.GetIsOwned())
                return;

            if (mother.ball.GetIsOwned() && mother.ball.ourOwner.ourTeam != currentControlledPlayer.ourTeam)
                return;
        }

        //We don't want to set the same controlled player if a player from the same team owns it already:
        if (mother.ball.ourOwner != null && mother.ball.ourOwner.ourTeam == playerTeam)
        {
            // A teammate other than the goalie who gains the ball takes over input from the
            // current player.
            if (!mother.ball.ourOwner.UnderInputControl &&
                mother.ball.ourOwner.ourPlayerType != PlayerType.Goalie)
            {
                currentControlledPlayer.UnderInputControl = false;
                mother.ball.ourOwner.UnderInputControl = true;
                currentControlledPlayer = mother.ball.ourOwner;
            }

            return;
        }
        else
        {
            // The current player is found again from the input flags; if several are set, the last
            // one in the list wins.
            foreach (ObjectController p in teams[playerTeam].players)
            {
                if (p.UnderInputControl)
                {
                    currentControlledPlayer = p;
                }
            }

            if (playerLockedIn)
            {
                // A lock started by a switch holds control until it expires or the current player
                // is 16 or more units from the ball.
                if (currentControlledPlayer != null
                    && Vector3.Distance(currentControlledPlayer.ourTransform.position, mother.ball.ourTransform.position) >= 16)
                    playerLockedIn = false;
                else
                {
                    return;
                }
            }

            // The scan starts from players[0] even if that player would be skipped below, so it
            // wins unless someone eligible is nearer.
            ObjectController closest = teams[playerTeam].players[0];
            
            foreach (ObjectController c in teams[playerTeam].players)
            {
                c.UnderInputControl = false;
                
                if (c.ourHealth.healthState == HealthState.Damaged)
                    continue;

                if (c.confusion.confusionState == ConfusionState.Confused)
                    continue;

                if (c.ourPlayerType == PlayerType.Goalie)
                    continue;

                //don't set as closest player to ball if they're the last person the ball was passed to
                if (mother.ball.lastPassedTo != null && mother.ball.lastPassedTo == c)
                {
                    continue;
                }

                if (c.GetObjectState() == ObjectState.Tackling)
                {
                    // Tacklers moving faster than 5 units per second are passed over; slower
                    // tacklers still count.
                    Vector3 cPlayerSpeed = c.ourRigidbody.velocity;

                    if (cPlayerSpeed.magnitude > 5)
                    {
                        continue;
                    }
                }

                if (Vector3.Distance(mother.ball.ourTransform.position, c.ourTransform.position) <
                    Vector3.Distance(mother.ball.ourTransform.position, closest.ourTransform.position))
                    closest = c;
            }

            if (currentControlledPlayer == closest)
            {
                currentControlledPlayer.UnderInputControl = true;
                return;
            }

            // On a fresh touch the current player keeps control, even if someone else is nearer.
            if (mother.ball.isFreshTouch)
            {
                currentControlledPlayer.UnderInputControl = true;
                return;
            }

            // Hysteresis: with the closest at 10 and the current player at 12, the gap of 2 keeps
            // control. At 14 the gap of 4 switches control and starts the lock-in.
            float minDifference = 3f;

            float closestDist = (Vector3.Distance(closest.ourTransform.position, mother.ball.ourTransform.position));
            float currentDist = (Vector3.Distance(currentControlledPlayer.ourTransform.position, mother.ball.ourTransform.position));

            if (Mathf.Abs(closestDist - currentDist) > minDifference)
            {
                closest.UnderInputControl = true;
                currentControlledPlayer = closest;
                StartCoroutine("RemoveLockedInPlayer");
            }
            else currentControlledPlayer.UnderInputControl = true;
 
            prevClosest = closest;
        }
    }

    IEnumerator RemoveLockedInPlayer()
    {
        // Holds the lock for LockInPlayerTime seconds after a switch so control does not flicker
        // straight back.
        playerLockedIn = true;
        yield return new WaitForSeconds(LockInPlayerTime);
        playerLockedIn = false;
    }

    void DetermineClosestPlayerToBall()
    {
        // A later player replaces the running pick when nearer than the pick's distance plus
        // distanceAllowanceWiggle and in Normal health. Picks at 10 then 13 end on 13, since 13 <
        // 14, so list order breaks near-ties. players[0] starts as the pick whatever its health.
        for (int i = 0; i < teams.Count; i++)
        {
            if (teams[i].players.Count == 0) continue;

            ObjectController closest = teams[i].players[0];

            foreach (ObjectController c in teams[i].players)
            {
                c.isClosestToBall = false;

                if (Vector3.Distance(mother.ball.ourTransform.position, c.ourTransform.position) <
                    (Vector3.Distance(mother.ball.ourTransform.position, closest.ourTransform.position) + distanceAllowanceWiggle)
                    && c.ourHealth.healthState == HealthState.Normal)
                    closest = c;
            }

            closest.isClosestToBall = true;
        }
    }

    /// <summary>
    /// Tolerance in units that lets later players in the list take the closest-to-ball flag.
    /// </summary>
    private float distanceAllowanceWiggle = 4f;

    /// <summary>
    /// Lock-in length in seconds, used by RemoveLockedInPlayer.
    /// </summary>
    private float LockInPlayerTime = 0.6f;
    private bool playerLockedIn = false;


    private ObjectController prevClosest;

    /// <summary>
    /// Helmet colours indexed by team number, used as hair colour in DeathBall skin mode.
    /// </summary>
    public List<Color> DBHelmetCols;

    #region DealingWithPlayersGettingSentOff
    public void RedCardPlayer(ObjectController c)
    {
        // Removes the player from every team list, so it drops out of control selection, the
        // closest-to-ball flags and the remaining-player count.
        foreach (Team team in teams)
        {
            if (team.strikers.Contains(c))
                team.strikers.Remove(c);

            if (team.defenders.Contains(c))
                team.defenders.Remove(c);

            if (team.players.Contains(c))
                team.players.Remove(c);
        }

        AllPlayers.Remove(c);

        RedCardedPlayers.Add(c);

        HandleSentOffPlayers();
    }

    void HandleSentOffPlayers()
    {
        // Runs every frame from Update. Sent-off players line up from SentOffPlayersPos, 5 units
        // apart in x by list order and offset 5 in z per team number. The third sent-off player on
        // team 1 aims at +(10, 0, 5).
        for (int i = 0; i < RedCardedPlayers.Count; i++)
        {
            RedCardedPlayers[i].aiControl.SetDesiredPosition(mother.pitchManager.SentOffPlayersPos.position + new Vector3(i * 5, 0, RedCardedPlayers[i].ourTeam * 5), 999999, 999999);
            RedCardedPlayers[i].LookAt(mother.ball.ourTransform.position);
        }
    }

    #endregion
}

/// <summary>
/// Per-team record of the player lists, goals, coach, score and match tallies that TeamManager
/// fills and updates.
/// </summary>
[System.Serializable]
public class Team
{
    /// <summary>
    /// All spawned players including the goalie; strikers and defenders hold only outfield players.
    /// </summary>
    public List<ObjectController> players;
    public List<ObjectController> strikers;
    public List<ObjectController> defenders;

    public Goal ourGoal;
    public Goal opponentGoal;
    public int score;

    public ObjectController ourGoalie;
    public TeamCoach ourCoach;

    public CurrentPlayerOffscreen ourPlayerHighlighter;

    public int XP;

    public Color JerseyColour = Color.red;

    public int BigKicks;
    public int Penalties;
    public int penaltyStrikes;
    public int Passes;
    
    public float Possession;
    public int Tackles;

    /// <summary>
    /// SetupTeams hands this one instance to every player's AI on the team, so changes such as
    /// Enhance reach all of them.
    /// </summary>
    public TeamProfile ourTeamProfile = new TeamProfile();
}
